// Stand-in for Unity's engine: GameObject and Component (see Object.cs).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>A node of the scene tree: a list of components (the first is always its Transform) and an active flag.</summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool active = true;
        /// <summary>Set on a tree handed to Host.RegisterResource: a prefab, outside the scene.</summary>
        [NonSerialized] internal bool asset;

        public GameObject(string name) : this(name, false) { Born(this); }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            Attach(rectTransform ? new RectTransform() : new Transform());
        }

        /// <summary>Enters a new tree into the scene and gives its behaviours Awake/OnEnable.</summary>
        internal static void Born(GameObject root)
        {
            foreach (GameObject go in root.Tree()) Host.objects.Add(go);
            root.Refresh();
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); }
        }

        internal bool InScene
        {
            get { Transform t = transform; while (t.parentT != null) t = t.parentT; return !t.gameObject.asset && !destroyed; }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Refresh();
        }

        /// <summary>Brings every behaviour of this tree in line with its active state (Awake, OnEnable, OnDisable).</summary>
        internal void Refresh()
        {
            foreach (GameObject go in Tree())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && Alive(mb)) mb.Refresh();
        }

        /// <summary>This object and all below it, parents before children.</summary>
        internal List<GameObject> Tree()
        {
            var list = new List<GameObject> { this };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform child in list[i].transform.children) list.Add(child.gameObject);
            return list;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            Type type = typeof(T);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!(transform is T) && type == typeof(RectTransform)) transform.BecomeRect();
                return (T)(Component)transform;
            }
            if (typeof(EventSystems.UIBehaviour).IsAssignableFrom(type) && !(transform is RectTransform)) transform.BecomeRect();
            T comp = (T)Activator.CreateInstance(type, true);
            Attach(comp);
            if (comp is MonoBehaviour mb) { Host.behaviours.Add(mb); mb.Refresh(); }
            return comp;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (GameObject go in Tree())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        /// <summary>Finds an active object in the scene by name, or by a path "a/b" of names (a leading '/' means a root).</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Host.objects.ToArray())
            {
                if (!go.activeInHierarchy || !go.InScene || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                int i = parts.Length - 2;
                for (; i >= 0 && t.parentT != null && t.parentT.name == parts[i]; i--) t = t.parentT;
                if (i < 0 && (!name.StartsWith("/") || t.parentT == null)) return go;
            }
            return null;
        }

        /// <summary>Calls the method of that name (private and inherited too, no argument or one) on every script here.</summary>
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour) || !Alive(c)) continue;
                MethodInfo m = Host.FindMethod(c.GetType(), methodName, 1) ?? Host.FindMethod(c.GetType(), methodName, 0);
                if (m == null) continue;
                received = true;
                Host.Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal override void DoDestroy()
        {
            Transform t = transform;
            if (t.parentT != null) t.parentT.children.Remove(t);
            t.parentT = null;
            List<GameObject> tree = Tree();
            foreach (GameObject go in tree) go.dying = true;
            for (int i = tree.Count - 1; i >= 0; i--)
            {
                GameObject go = tree[i];
                foreach (Component c in go.components.ToArray())
                    if (!(c is Transform) && Alive(c) && !c.dying) { c.dying = true; c.DoDestroy(); }
                go.transform.destroyed = true;
                go.destroyed = true;
                Host.objects.Remove(go);
            }
        }

        /// <summary>The copy for Instantiate: objects and components created without any life call, fields copied later.</summary>
        internal GameObject CloneTree(Dictionary<object, object> map)
        {
            var copy = new GameObject(name, transform is RectTransform) { active = active };
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (Component c in components)
            {
                if (c is Transform) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                if (cc is MonoBehaviour mb) Host.behaviours.Add(mb);
                map[c] = cc;
            }
            foreach (Transform child in transform.children)
            {
                Transform ct = child.gameObject.CloneTree(map).transform;
                ct.parentT = copy.transform;
                copy.transform.children.Add(ct);
            }
            return copy;
        }
    }

    /// <summary>A part of a GameObject.</summary>
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }

        public Transform transform { get { return go.transform; } }

        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }

        public T GetComponentInChildren<T>()
        {
            T[] all = go.GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }

        internal override void DoDestroy()
        {
            if (this is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            destroyed = true;
            go.components.Remove(this);
        }
    }
}
