// Stand-in for Unity's engine: behaviours, their life calls, coroutines and Invoke (see Object.cs; the frame loop is Host.Frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>A component that can be switched on and off.</summary>
    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && Alive(mb)) mb.Refresh();
            }
        }
    }

    /// <summary>
    /// A script. Its message methods (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) are found by name, private and
    /// inherited ones too, and called as the object's state changes and by Host.Frame.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, live, started;

        /// <summary>Awake once the object is active in the scene, then OnEnable/OnDisable as "active and enabled" changes.</summary>
        internal void Refresh()
        {
            if (destroyed) return;
            if (!gameObject.activeInHierarchy || !gameObject.InScene)
            {
                if (live) { live = false; Host.Send(this, "OnDisable"); }
                StopAllCoroutines();
                return;
            }
            if (!awoken)
            {
                awoken = true;
                Host.Send(this, "Awake");
                if (destroyed || !gameObject.activeInHierarchy) return;
            }
            if (enabled != live)
            {
                live = enabled;
                Host.Send(this, live ? "OnEnable" : "OnDisable");
            }
        }

        internal override void DoDestroy()
        {
            if (live) { live = false; Host.Send(this, "OnDisable"); }
            if (awoken) Host.Send(this, "OnDestroy");
            StopAllCoroutines();
            Host.invokes.RemoveAll(i => ReferenceEquals(i.owner, this));
            base.DoDestroy();
        }

        /// <summary>Runs the routine at once up to its first yield, then on later frames (see Host.Frame).</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Host.coroutines.Add(c);
            Host.Step(c);
            return c;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Host.FindMethod(GetType(), methodName, 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Host.coroutines)
                if (ReferenceEquals(c.owner, this)) c.done = true;
        }

        /// <summary>Calls the named method (private and inherited too) after time seconds of the host clock.</summary>
        public void Invoke(string methodName, float time)
        {
            MethodInfo m = Host.FindMethod(GetType(), methodName, 0);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            Host.invokes.Add(new Host.Invocation { owner = this, name = methodName, method = m, due = Host.clock + Math.Max(0f, time), seq = Host.invokeSeq++ });
        }

        public void CancelInvoke(string methodName)
        {
            Host.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.name == methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Host.invokes.Exists(i => ReferenceEquals(i.owner, this) && i.name == methodName);
        }
    }

    public class YieldInstruction { }

    /// <summary>A running coroutine: a stack of routines (nested ones on top) and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal long readyFrame;
        internal bool done;

        internal Coroutine() { }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>An operation that finishes later; a coroutine that yields it waits until it is done.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
    }

    /// <summary>Yielded from a coroutine, it is waited on as a nested routine that runs while keepWaiting holds.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }
}
