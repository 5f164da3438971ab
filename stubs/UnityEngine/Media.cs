// Stand-in for Unity's engine: images, audio, asset bundles, camera, input, physics, animation and screen (see Object.cs).
// For now they hold their state and do the plainest honest thing: nothing is decoded, played, captured or hit.
#pragma warning disable CS0649 // fields the media work fills in later
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width, m_Height;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    /// <summary>An image. Not decoded: it keeps the bytes it came from, and encodes back to them.</summary>
    public class Texture2D : Texture
    {
        internal byte[] source = new byte[0];

        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }

        internal static Texture2D FromBytes(byte[] data) { return new Texture2D(0, 0) { source = data }; }

        public void Apply() { }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        public byte[] EncodeToPNG() { return (byte[])source.Clone(); }

        public byte[] EncodeToJPG() { return (byte[])source.Clone(); }
    }

    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;

        public Texture2D texture { get { return m_Texture; } }
        public Rect textureRect { get { return m_Rect; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { m_Texture = texture, m_Rect = rect }; }
    }

    public sealed class Shader : Object { }

    /// <summary>A sound. Not decoded: its length is 0 seconds.</summary>
    public sealed class AudioClip : Object
    {
        internal byte[] source = new byte[0];
        internal float length;

        internal static AudioClip FromBytes(byte[] data, string url) { return new AudioClip { source = data, name = System.IO.Path.GetFileNameWithoutExtension(url) }; }
    }

    /// <summary>Plays nothing; a clip counts as playing while its length has not passed on the host clock, or for ever when looped.</summary>
    public class AudioSource : Behaviour
    {
        bool m_Playing;
        double m_Started;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;

        public bool isPlaying { get { return m_Playing && clip != null && (loop || Host.clock - m_Started < clip.length); } }

        public void Play() { m_Playing = true; m_Started = Host.clock; }

        public void Stop() { m_Playing = false; }
    }

    /// <summary>A bundle of assets. Not decoded: it holds none.</summary>
    public class AssetBundle : Object
    {
        internal Object[] assets = new Object[0];

        internal static AssetBundle FromBytes(byte[] data) { return new AssetBundle(); }

        public Object[] LoadAllAssets() { return (Object[])assets.Clone(); }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in assets) Destroy(o);
            destroyed = true;
        }
    }

    public struct WebCamDevice
    {
        internal string m_Name;

        public string name { get { return m_Name; } }
    }

    /// <summary>The phone has no camera here: no devices, and Play does not start.</summary>
    public class WebCamTexture : Texture
    {
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS) { }

        public static WebCamDevice[] devices { get { return new WebCamDevice[0]; } }

        public bool isPlaying { get { return false; } }

        public void Play() { Debug.LogError("Cannot start the camera: no camera device"); }

        public void Stop() { }
    }

    public enum UserAuthorization { WebCam = 1 }

    public static partial class Application
    {
        static readonly HashSet<UserAuthorization> granted = new HashSet<UserAuthorization>();

        /// <summary>The user of the stand-in phone grants what is asked.</summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            granted.Add(mode);
            return new AsyncOperation { done = true };
        }

        public static bool HasUserAuthorization(UserAuthorization mode) { return granted.Contains(mode); }
    }

    public struct Ray
    {
        internal Vector3 origin, direction;
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;

        public Collider collider { get { return m_Collider; } }
    }

    public static class Physics
    {
        /// <summary>Nothing is hit: there is no physics world.</summary>
        public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
    }

    /// <summary>Draws nothing; its bounds are an empty box at its position.</summary>
    public class Renderer : Component
    {
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class SkinnedMeshRenderer : Renderer { }

    /// <summary>A camera at its transform with one world unit per screen pixel.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;

        public Ray ScreenPointToRay(Vector3 position) { return new Ray { origin = position, direction = transform.forward }; }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }

        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }

    /// <summary>Has no clips: it plays nothing.</summary>
    public class Animation : Behaviour
    {
        public bool isPlaying { get { return false; } }

        public bool Play() { return false; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { bools[name] = value; }
    }

    public enum KeyCode { Escape = 27 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        internal TouchPhase m_Phase;
        internal Vector2 m_Position;

        public TouchPhase phase { get { return m_Phase; } }
        public Vector2 position { get { return m_Position; } }
    }

    /// <summary>No touches; the only key is the back key (Escape) that Host.PressBack presses for one frame.</summary>
    public static class Input
    {
        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index) { return default(Touch); }

        public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && Host.backDown; }
    }

    public static class Screen
    {
        public static int width { get { return Host.ScreenWidth; } }
        public static int height { get { return Host.ScreenHeight; } }
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Handheld
    {
        /// <summary>There is no movie player: it logs the movie and answers false.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("PlayFullScreenMovie: " + path);
            return false;
        }
    }
}
