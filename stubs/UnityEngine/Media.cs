// Stand-in for Unity's engine: images, audio, asset bundles, camera, input, physics, animation and screen (see Object.cs).
// Images are decoded and encoded for real (StbImageSharp, StbImageWriteSharp) and sounds measured (NLayer for MP3, WAV
// from its header); the renderer, the speaker and the phone's camera are not rebuilt: the screen reads blank, no sound
// is heard and camera frames are blank. An asset bundle gives a blank placeholder model named after its file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width, m_Height;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    /// <summary>An image: RGBA pixels, 4 bytes each, rows in the order of the image file (top row first).</summary>
    public class Texture2D : Texture
    {
        internal byte[] pixels;

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            pixels = new byte[width * height * 4];
        }

        /// <summary>The image in PNG or JPEG bytes; bytes that are no image give Unity's 8x8 stand-in texture.</summary>
        internal static Texture2D FromBytes(byte[] data)
        {
            try
            {
                StbImageSharp.ImageResult image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                return new Texture2D(0, 0) { m_Width = image.Width, m_Height = image.Height, pixels = image.Data };
            }
            catch (Exception) { return new Texture2D(8, 8); }
        }

        /// <summary>Hands the pixels to the graphics card: there is none.</summary>
        public void Apply() { }

        /// <summary>Copies what the screen shows into this texture at (destX, destY): nothing is rendered, so the pixels are opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int y = destY; y < Math.Min(m_Height, destY + (int)source.height); y++)
                for (int x = destX; x < Math.Min(m_Width, destX + (int)source.width); x++)
                {
                    int i = ((m_Height - 1 - y) * m_Width + x) * 4;
                    pixels[i] = pixels[i + 1] = pixels[i + 2] = 0;
                    pixels[i + 3] = 255;
                }
        }

        public byte[] EncodeToPNG()
        {
            var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(pixels, m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }

        /// <summary>JPEG at Unity's default quality, 75.</summary>
        public byte[] EncodeToJPG()
        {
            var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(pixels, m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, 75);
            return ms.ToArray();
        }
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

    /// <summary>A sound, named after its file; its length is read from the bytes (WAV header, MP3 frames), else 0.</summary>
    public sealed class AudioClip : Object
    {
        internal byte[] source = new byte[0];
        internal float length;

        internal static AudioClip FromBytes(byte[] data, string url)
        {
            string ext = Path.GetExtension(url).ToLowerInvariant();
            return new AudioClip { source = data, name = Path.GetFileNameWithoutExtension(url), length = ext == ".wav" ? WavLength(data) : ext == ".mp3" ? Mp3Length(data) : 0 };
        }

        /// <summary>The "data" chunk's size over the byte rate of the "fmt " chunk.</summary>
        static float WavLength(byte[] b)
        {
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") return 0;
            int byteRate = 0;
            for (long i = 12; i + 8 <= b.Length; i += 8 + ((BitConverter.ToUInt32(b, (int)i + 4) + 1L) & ~1L))
            {
                string id = Encoding.ASCII.GetString(b, (int)i, 4);
                if (id == "fmt " && i + 20 <= b.Length) byteRate = BitConverter.ToInt32(b, (int)i + 16);
                else if (id == "data" && byteRate > 0) return (float)Math.Min(BitConverter.ToUInt32(b, (int)i + 4), b.Length - i - 8) / byteRate;
            }
            return 0;
        }

        static float Mp3Length(byte[] b)
        {
            try
            {
                using (var mp3 = new NLayer.MpegFile(new MemoryStream(b))) return (float)mp3.Duration.TotalSeconds;
            }
            catch (Exception) { return 0; }
        }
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

    /// <summary>
    /// A bundle of assets. The models inside are not rebuilt: a file with an asset bundle's signature holds one blank
    /// placeholder model, a GameObject named after the file with a renderer (a unit cube) and an Animation.
    /// </summary>
    public class AssetBundle : Object
    {
        internal Object[] assets = new Object[0];

        /// <summary>Null, as in Unity, when the bytes are no asset bundle.</summary>
        internal static AssetBundle FromBytes(byte[] data, string url)
        {
            string head = Encoding.ASCII.GetString(data, 0, Math.Min(8, data.Length));
            if (!head.StartsWith("UnityFS") && !head.StartsWith("UnityWeb") && !head.StartsWith("UnityRaw"))
            {
                Debug.LogError("The AssetBundle '" + url + "' can't be loaded because it is not a valid AssetBundle.");
                return null;
            }
            var model = new GameObject(Path.GetFileNameWithoutExtension(url), false) { asset = true };
            model.AddComponent<SkinnedMeshRenderer>().meshSize = Vector3.one;
            model.AddComponent<Animation>();
            return new AssetBundle { assets = new Object[] { model } };
        }

        public Object[] LoadAllAssets() { return (Object[])assets.Clone(); }

        /// <summary>Frees the bundle; with true the assets loaded from it are destroyed too (their instances stay).</summary>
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

    /// <summary>The phone's cameras: a back one and a front one, giving blank frames of the requested size while playing.</summary>
    public class WebCamTexture : Texture
    {
        readonly string device;
        readonly int requestedWidth, requestedHeight;
        bool playing;

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            device = deviceName;
            this.requestedWidth = requestedWidth;
            this.requestedHeight = requestedHeight;
            m_Width = m_Height = 16;
        }

        public static WebCamDevice[] devices
        {
            get { return new[] { new WebCamDevice { m_Name = "Camera 0" }, new WebCamDevice { m_Name = "Camera 1" } }; }
        }

        public bool isPlaying { get { return playing; } }

        /// <summary>An empty name means the first camera.</summary>
        public void Play()
        {
            if (!string.IsNullOrEmpty(device) && !Array.Exists(devices, d => d.name == device))
            {
                Debug.LogError("Cannot start the camera: no device named " + device);
                return;
            }
            playing = true;
            m_Width = requestedWidth;
            m_Height = requestedHeight;
        }

        public void Stop() { playing = false; }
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
        /// <summary>Every BoxCollider of an active object in the scene that the ray enters, unsorted; a ray starting inside a box misses it.</summary>
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            var hits = new List<RaycastHit>();
            foreach (GameObject go in Host.objects.ToArray())
            {
                if (!go.activeInHierarchy || !go.InScene) continue;
                foreach (Component c in go.components)
                    if (c is BoxCollider box && box.Hit(ray)) hits.Add(new RaycastHit { m_Collider = box });
            }
            return hits.ToArray();
        }
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>The slab test in the box's own space, where it is axis-aligned.</summary>
        internal bool Hit(Ray ray)
        {
            Transform t = transform;
            Vector3 o = t.InverseTransformPoint(ray.origin) - center, d = t.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            float near = 0, far = float.MaxValue;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, half = { Math.Abs(size.x) / 2, Math.Abs(size.y) / 2, Math.Abs(size.z) / 2 };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9f)
                {
                    if (Math.Abs(os[i]) > half[i]) return false;
                    continue;
                }
                float a = (-half[i] - os[i]) / ds[i], b = (half[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            return near <= far && !(Math.Abs(os[0]) <= half[0] && Math.Abs(os[1]) <= half[1] && Math.Abs(os[2]) <= half[2]);
        }
    }

    /// <summary>Draws nothing; its bounds are the world box around its mesh, a box of meshSize about the object's origin.</summary>
    public class Renderer : Component
    {
        internal Vector3 meshSize;

        public Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.position, Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(new Bounds(transform.TransformPoint(new Vector3(((i & 1) - 0.5f) * meshSize.x, ((i >> 1 & 1) - 0.5f) * meshSize.y, ((i >> 2 & 1) - 0.5f) * meshSize.z)), Vector3.zero));
                return b;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer { }

    /// <summary>A perspective camera at its transform with Unity's default 60° vertical field of view, filling the screen.</summary>
    public class Camera : Behaviour
    {
        const double fieldOfView = 60;

        public float orthographicSize { get; set; } = 5;

        static float TanY { get { return (float)Math.Tan(fieldOfView * Math.PI / 360); } }
        static float TanX { get { return TanY * Screen.width / Screen.height; } }

        /// <summary>From the camera through the screen point (pixels, origin bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 d = ScreenToWorldPoint(new Vector3(position.x, position.y, 1)) - transform.position;
            return new Ray { origin = transform.position, direction = d.Normalized };
        }

        /// <summary>The world point at the screen point, position.z world units in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float z = position.z;
            var view = new Vector3((position.x / Screen.width * 2 - 1) * TanX * z, (position.y / Screen.height * 2 - 1) * TanY * z, z);
            return transform.position + Quaternion.Rotate(transform.rotation, view);
        }

        /// <summary>Screen pixels of the world point, and in z its distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Rotate(Quaternion.Inverse(transform.rotation), position - transform.position);
            return new Vector3((v.x / (v.z * TanX) + 1) / 2 * Screen.width, (v.y / (v.z * TanY) + 1) / 2 * Screen.height, v.z);
        }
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
        internal int m_FingerId;

        public int fingerId { get { return m_FingerId; } }
        public TouchPhase phase { get { return m_Phase; } }
        public Vector2 position { get { return m_Position; } }
    }

    /// <summary>
    /// Touches come only from Host.Tap: one finger down during the next frame and up during the one after. The only key is
    /// the back key (Escape) that Host.PressBack presses for one frame.
    /// </summary>
    public static class Input
    {
        static Vector2 tapAt;
        internal static long tapFrame = long.MinValue;

        internal static void Tap(Vector2 position)
        {
            tapAt = position;
            tapFrame = Host.frame;
        }

        public static int touchCount { get { return Host.frame == tapFrame || Host.frame == tapFrame + 1 ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchCount) throw new ArgumentException("Index out of bounds.");
            return new Touch { m_Phase = Host.frame == tapFrame ? TouchPhase.Began : TouchPhase.Ended, m_Position = tapAt };
        }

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
        /// <summary>Unity waits here while the movie plays; there is no movie player, so it has ended at once.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("PlayFullScreenMovie: " + path);
            return true;
        }
    }
}
