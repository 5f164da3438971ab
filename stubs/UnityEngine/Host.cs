// Stand-in for Unity's engine: the host entry (not a Unity name). The start program and the tests drive the engine
// through it: one Frame call runs one frame; settings stand for the phone (platform, network, screen, data folder).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine.StandIn
{
    public static class Host
    {
        internal sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string name;
            internal MethodInfo method;
            internal double due;
            internal long seq;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static long invokeSeq;
        static readonly List<Action> posted = new List<Action>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static double clock;
        internal static float delta;
        /// <summary>The frame being run, or between frames the next one.</summary>
        internal static long frame;
        static bool inFrame, endPhase;
        static bool backPending;
        internal static bool backDown;
        static bool quit;
        static int inFlight;
        static string dataPath;

        /// <summary>The stand-in clock: the sum of the frames' deltaTime since the start (or the last Reset).</summary>
        public static float Time { get { return (float)clock; } }

        public static bool QuitRequested { get { return quit; } }

        internal static void RequestQuit() { quit = true; }

        /// <summary>http(s) WWW requests not yet done.</summary>
        public static int RequestsInFlight { get { return Volatile.Read(ref inFlight); } }

        internal static void CountRequest(int change) { Interlocked.Add(ref inFlight, change); }

        /// <summary>The Android back key: Input.GetKeyDown(KeyCode.Escape) is true during the next frame only.</summary>
        public static void PressBack() { backPending = true; }

        /// <summary>A tap at a screen point (pixels, origin bottom left): a touch that begins during the next frame and ends during the one after.</summary>
        public static void Tap(float x, float y) { Input.Tap(new Vector2(x, y)); }

        /// <summary>
        /// What Resources.Load(path) answers (path without extension, e.g. "prefabs/UIs/UIMain"). A GameObject handed here
        /// becomes a prefab: it leaves the scene (no Start/Update, not found by GameObject.Find) and is used through Instantiate.
        /// </summary>
        public static void RegisterResource(string path, Object asset)
        {
            resources[path] = asset;
            if (asset is GameObject go)
            {
                go.transform.SetParent(null, false);
                go.asset = true;
                go.Refresh();
            }
        }

        internal static Object Resource(string path)
        {
            Object o;
            return resources.TryGetValue(path, out o) ? o : null;
        }

        /// <summary>Runs the action on the frame loop at the start of a later frame; callable from any thread.</summary>
        public static void Post(Action action)
        {
            lock (posted) posted.Add(action);
        }

        /// <summary>What the native side's UnitySendMessage does: SendMessage(method, text) on the active object of that name.</summary>
        public static void UnitySendMessage(string gameObjectName, string method, string text)
        {
            Post(() =>
            {
                GameObject go = GameObject.Find(gameObjectName);
                if (go == null) Debug.LogWarning("SendMessage: object " + gameObjectName + " not found!");
                else go.SendMessage(method, text);
            });
        }

        /// <summary>Application.persistentDataPath; by default $UNITY_DATA_PATH or ~/.unity-standin/data. Created on first use.</summary>
        public static string PersistentDataPath
        {
            get
            {
                string path = dataPath ?? Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-standin", "data");
                Directory.CreateDirectory(path);
                return path;
            }
            set { dataPath = value; }
        }

        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;

        /// <summary>Where WWW sends requests for WeChat's sign-in service (https://api.weixin.qq.com): its stand-in's base URL. Set by the start.</summary>
        public static string WeChatApiUrl { get; set; } = string.Empty;

        public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static int ScreenWidth = 1920, ScreenHeight = 1080;

        /// <summary>The objects in the scene (prefabs excluded), inactive ones too.</summary>
        public static IEnumerable<GameObject> AllGameObjects { get { return objects.Where(go => go.InScene).ToArray(); } }

        /// <summary>
        /// One frame: the clock advances by deltaTime; then posted actions, Start of new behaviours, Update, coroutines,
        /// due Invokes, and last the coroutines waiting for the end of the frame.
        /// </summary>
        public static void Frame(float deltaTime = 1f / 30f)
        {
            inFrame = true;
            clock += deltaTime;
            delta = deltaTime;
            backDown = backPending;
            backPending = false;
            try
            {
                Action[] actions;
                lock (posted) { actions = posted.ToArray(); posted.Clear(); }
                foreach (Action a in actions)
                {
                    try { a(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                behaviours.RemoveAll(b => b.destroyed);
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (!mb.destroyed && mb.live && !mb.started) { mb.started = true; Send(mb, "Start"); }
                // A behaviour turned active during this pass gets its Update from the next frame on,
                // so one back key closes one screen, not the one it reveals too.
                foreach (MonoBehaviour mb in behaviours.Where(b => b.live && b.started).ToArray())
                    if (!mb.destroyed && mb.live) Send(mb, "Update");
                RunCoroutines();
                foreach (Invocation i in invokes.Where(i => i.due <= clock + 1e-5).OrderBy(i => i.due).ThenBy(i => i.seq).ToArray())
                    if (invokes.Remove(i) && !i.owner.destroyed) Call(i.owner, i.method, null);
                endPhase = true;
                RunCoroutines();
                coroutines.RemoveAll(c => c.done);
            }
            finally
            {
                backDown = false;
                inFrame = endPhase = false;
                frame++;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || frame < c.readyFrame || !c.owner.gameObject.InScene) continue;
                object w = c.wait;
                bool ready = w is WaitForEndOfFrame ? endPhase
                    : endPhase ? false
                    : w is Coroutine co ? co.done
                    : w is AsyncOperation op ? op.done
                    : true;
                if (ready) Step(c);
            }
        }

        /// <summary>Runs a coroutine to its next yield; a yielded IEnumerator (a WWW too) runs nested on top of it.</summary>
        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.readyFrame = y is WaitForEndOfFrame && inFrame && !endPhase ? frame : inFrame ? frame + 1 : frame;
                return;
            }
        }

        /// <summary>A method by name on the type or its bases (private ones too) with that many parameters.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameters) { found = m; break; }
            methods[key] = found;
            return found;
        }

        internal static void Send(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, 0);
            if (m != null) Call(mb, m, null);
        }

        /// <summary>Calls a script method as the engine does: an exception is logged and the frame goes on.</summary>
        internal static void Call(object target, MethodInfo m, object[] args)
        {
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
        }

        /// <summary>
        /// A restart of the app within one process: every object is destroyed; coroutines, Invokes, posted actions, key
        /// presses, resources and the clock are cleared; PlayerPrefs are read again from the data folder.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentT == null) Object.Destroy(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            lock (posted) posted.Clear();
            resources.Clear();
            backPending = backDown = quit = false;
            Input.tapFrame = long.MinValue;
            clock = 0;
            delta = 0;
            frame = 0;
            PlayerPrefs.Reload();
        }
    }
}
