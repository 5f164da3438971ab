// The start's scene: what Unity's scene holds when the app launches (Main, the managers, UIMain and the UI root), built from the real
// classes with every inspector field their code reads, and the frame loop that runs it.
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;

namespace Player
{
    public sealed class Scene : IDisposable
    {
        public const float FrameTime = 1f / 30f;

        /// <summary>The game server stand-in, when the scene started one (no server setting).</summary>
        public GameServer.Server Server { get; private set; }
        /// <summary>The prefabs registered with the host.</summary>
        public System.Collections.Generic.List<string> Registered { get; private set; }
        /// <summary>Frames keep to about 30 a second of real time; off, they run as fast as they can.</summary>
        public bool RealTime { get; set; }
        public UIMain UIMain { get; private set; }

        static Scene()
        {
            // The iPhone's native side ("__Internal" in AppStore) is the stand-in's library.
            NativeLibrary.SetDllImportResolver(typeof(AppStore).Assembly, (name, assembly, path) => name == "__Internal" ? IPhoneDevice.Load() : IntPtr.Zero);
        }

        /// <summary>
        /// Starts the app as the player does: the server address (or a game server stand-in on
        /// 127.0.0.1 at a free port) goes into AppConfig.HttpRequestUrl and serves WeChat's sign-in requests, the host gets its data folder
        /// and platform, the prefabs are registered and the scene is built. Run frames after it.
        /// </summary>
        public static Scene Start(string serverUrl = null, string dataPath = null, RuntimePlatform platform = RuntimePlatform.Android, bool realTime = false)
        {
            var scene = new Scene { RealTime = realTime };
            if (string.IsNullOrEmpty(serverUrl))
            {
                scene.Server = new GameServer.Server();
                scene.Server.Start();
                serverUrl = scene.Server.Url;
            }
            AppConfig.HttpRequestUrl = serverUrl.TrimEnd('/');
            Host.WeChatApiUrl = serverUrl;
            if (!string.IsNullOrEmpty(dataPath)) Host.PersistentDataPath = dataPath;
            Host.Platform = platform;
            Host.Reset();
            scene.Build();
            return scene;
        }

        void Build()
        {
            // A second ImageCloud refuses to be made; the one of an earlier scene in this process is gone.
            typeof(ImageCloud).GetField("_This", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Registered = Player.Prefabs.Register();

            // HttpMgr runs its Start before any other script queues a request (Unity's script
            // execution order puts it first): it gets a frame of its own.
            Part("HttpMgr", typeof(HttpMgr), null);
            Host.Frame(FrameTime);

            Part("WebResources", typeof(UIBase).Assembly.GetType("WebResources"), null);
            Part("UIDataMgr", typeof(UIDataMgr), null);
            Part("ImageCloud", typeof(ImageCloud), null);
            Part("MediaDownloadMgr", typeof(MediaDownloadMgr), null);
            Part("ZipMgr", typeof(ZipMgr), null);
            Part("AssetBundleLoader", typeof(AssetBundleLoader), null);
            Part("ThirdPlatformLoginLibary", typeof(ThirdPlatformLoginLibary), null);
            Part("LocalMediaPlayerLibary", typeof(LocalMediaPlayerLibary), null);
            Part("StoragespaceLibary", typeof(StoragespaceLibary), null);
            var common = (CommonLibary)Part("CommonLibary", typeof(CommonLibary), null);
            Part("FunctionalStaytime", typeof(FunctionalStaytime), null);
            Part("LocalAudioPlayer", typeof(LocalAudioPlayer), null);

            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            var canvas = new GameObject("MainCanvas");
            Player.Prefabs.Rect(canvas);
            canvas.AddComponent<Canvas>();
            Transform ct = canvas.transform;
            var ui = (UIManager)Part("UIManager", typeof(UIManager), ct);
            ui.defaultOpenedUI = "UIMain";
            UIMain = (UIMain)Player.Prefabs.Build("UIMain", ui.Layer1).GetComponent<UIMain>();
            ui.lsPreloadedUIs.Add(UIMain);
            Part("PopUIManager", typeof(PopUIManager), ct);
            Part("FastChargePnl", typeof(FastChargePnl), ct);
            Part("FrameAniPlayer", typeof(FrameAniPlayer), ct);
            Part("ForceUpdateVerBox", typeof(ForceUpdateVerBox), ct);
            Part("MessageBox", typeof(MessageBox), ct);
            ((LoadingPanel)Part("LoadingPanel", typeof(LoadingPanel), ct)).IsRotate = true;
            ((LoadingPanelEx)Part("LoadingPanelEx", typeof(LoadingPanelEx), ct)).IsRotate = true;
            Part("BlackPanel", typeof(BlackPanel), ct);
            Part("AppQuitPanel", typeof(UIAppQuiter), ct);

            Part("UserInfo", typeof(UserInfo), null);
            var main = new GameObject("Main").AddComponent<Main>();
            main.uiMain = UIMain;
            main.MainCanvas = canvas;
            main.commonLibary = common;
        }

        static Component Part(string name, Type type, Transform parent)
        {
            var go = new GameObject(name);
            if (parent) go.transform.SetParent(parent, false);
            Player.Prefabs.Rect(go);
            Component c = Player.Prefabs.Add(go, type);
            Player.Prefabs.FillPart(c);
            return c;
        }

        readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>
        /// One frame; in real time it lasts a thirtieth of a second. Otherwise it ends at once, or when
        /// the requests in flight are done, but no sooner than real time while they last: the app's
        /// request timeouts run on the frame clock and a busy machine must not make a reply late.
        /// </summary>
        public void Frame()
        {
            long start = clock.ElapsedMilliseconds;
            Host.Frame(FrameTime);
            int left = (int)(FrameTime * 1000 - (clock.ElapsedMilliseconds - start));
            // While a request is in flight a frame waits for it up to a real frame's time, so a busy
            // machine can't run HttpMgr's timeout out before the answer comes.
            if (RealTime && left > 0) Thread.Sleep(left);
            else if (!RealTime)
                while (Host.RequestsInFlight > 0 && clock.ElapsedMilliseconds - start < FrameTime * 1000) Thread.Sleep(1);
        }

        /// <summary>Runs frames for the given seconds of the app's clock.</summary>
        public void Wait(float seconds)
        {
            float end = Host.Time + seconds;
            while (Host.Time < end && !Host.QuitRequested) Frame();
        }

        /// <summary>
        /// Runs frames for at least min seconds, then until no request has been in flight for a few
        /// frames, up to max seconds (past HttpMgr's 20 s timeout).
        /// </summary>
        public void Settle(float min = 0.5f, float max = 25f)
        {
            float start = Host.Time;
            int idle = 0;
            while (Host.Time - start < max && !Host.QuitRequested)
            {
                Frame();
                idle = Host.RequestsInFlight == 0 ? idle + 1 : 0;
                if (idle >= 5 && Host.Time - start >= min) break;
            }
        }

        public void Dispose()
        {
            if (Server != null) Server.Dispose();
            Server = null;
        }
    }
}
