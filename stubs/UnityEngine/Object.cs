// Stand-in for Unity's engine (UnityEngine.dll). Unity is not served by any registry, so the app's scripts in src/
// compile and run against this plain .NET library instead. It holds only the types and members that the scripts use,
// doing the plain work behind them (object tree, behaviour life, coroutines, WWW, PlayerPrefs, JSON, UI state);
// the host drives it frame by frame through UnityEngine.StandIn.Host. Nothing here draws, plays or renders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    /// <summary>Base of every engine object: a name, Unity's "fake null" once destroyed, Instantiate and Destroy.</summary>
    public class Object
    {
        string m_Name = string.Empty;
        [NonSerialized] internal bool destroyed, dying;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            if (!la || !lb) return la == lb;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return Alive(o); }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return this == o;
        }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

        /// <summary>Removes the object at once (Unity waits for the end of the frame): it then equals null.</summary>
        public static void Destroy(Object obj)
        {
            if (!Alive(obj) || obj.dying) return;
            obj.dying = true;
            obj.DoDestroy();
        }

        public static void DestroyImmediate(Object obj) { Destroy(obj); }

        [Obsolete("use Object.Destroy instead.")]
        public static void DestroyObject(Object obj) { Destroy(obj); }

        internal virtual void DoDestroy() { destroyed = true; }

        public static Object Instantiate(Object original) { return Clone(original); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }

        /// <summary>
        /// A GameObject (or a component's GameObject) is copied with its whole tree, its components and their serialized
        /// fields; references into the copied tree point at the copies. Other objects are copied member by member.
        /// </summary>
        static Object Clone(Object original)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original is Component c ? c.gameObject : original as GameObject;
            if ((object)go == null)
            {
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = go.CloneTree(map);
            foreach (var pair in map)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
            root.name = go.name + "(Clone)";
            GameObject.Born(root);
            return (Object)map[original];
        }

        static readonly Assembly engine = typeof(Object).Assembly;

        /// <summary>
        /// Copies the fields Unity serializes: for the scripts' types the public ones and [SerializeField] private ones of
        /// serializable types; for the engine's own types every field not marked [NonSerialized].
        /// </summary>
        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool own = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                    if (!own && (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == engine) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.Assembly.GetName().Name.StartsWith("System");
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (Delegate one in d.GetInvocationList())
                    result = Delegate.Combine(result, one.Target is Object && map.TryGetValue(one.Target, out mapped)
                        ? Delegate.CreateDelegate(one.GetType(), mapped, one.Method) : one);
                return result;
            }
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (depth > 10) return null;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList r = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) r.Add(CopyValue(x, map, depth + 1));
                return r;
            }
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
