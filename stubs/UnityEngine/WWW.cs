// Stand-in for Unity's engine: WWW downloads and WWWForm (see Object.cs). http(s) runs on HttpClient in the background, sent
// in the order the scripts make them; file:// is read at once in the constructor (scripts busy-wait on isDone for local files).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>A GET, or a POST of bytes with headers; yielded from a coroutine it is waited on until isDone.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient(new SocketsHttpHandler { UseProxy = false, AutomaticDecompression = DecompressionMethods.All })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        readonly string url;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] data = new byte[0];
        string err;
        long received, length = -1;
        string textCache;
        Texture2D textureCache;
        AudioClip audioCache;
        AssetBundle bundleCache;
        readonly long frame = Host.frame;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                ReadFile();
                return;
            }
            Host.CountRequest(1);
            _ = Fetch(postData, headers);   // sent from here, in the order the scripts make them
        }

        void ReadFile()
        {
            string path = url.Substring("file://".Length);
            while (path.StartsWith("//")) path = path.Substring(1);
            if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
            try { data = File.ReadAllBytes(path); }
            catch (Exception) { err = "Couldn't open file " + path; }
            received = data.Length;
            done = true;
        }

        async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            byte[] body = new byte[0];
            string error = null;
            try
            {
                const string weChat = "https://api.weixin.qq.com/";
                // Requests under this one API prefix go to the host's own address with the rest of
                // the path kept. Unity's WWW sends every request to the URL it was given.
                string target = url.StartsWith(weChat) ? Host.WeChatApiUrl.TrimEnd('/') + "/" + url.Substring(weChat.Length) : url;
                using (var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target))
                {
                    if (postData != null) request.Content = new ByteArrayContent(postData);
                    if (headers != null)
                        foreach (var h in headers)
                            if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                            {
                                request.Content.Headers.Remove(h.Key);
                                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                    using (HttpResponseMessage response = await http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                    {
                        length = response.Content.Headers.ContentLength ?? -1;
                        var ms = new MemoryStream();
                        using (Stream s = await response.Content.ReadAsStreamAsync(cancel.Token))
                        {
                            var buffer = new byte[65536];
                            int n;
                            while ((n = await s.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
                            {
                                ms.Write(buffer, 0, n);
                                Interlocked.Add(ref received, n);
                            }
                        }
                        body = ms.ToArray();
                        if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException) { error = "Request aborted"; }
            catch (Exception e) { error = e.GetBaseException().Message; }
            Finish(body, error);
        }

        void Finish(byte[] body, string error)
        {
            lock (cancel)
            {
                if (done) return;
                data = body;
                err = error;
                done = true;
            }
            Host.CountRequest(-1);
        }

        public bool isDone { get { return done; } }

        /// <summary>As in Unity, a yielded WWW resumes its coroutine on a later frame than the one that made it.</summary>
        public override bool keepWaiting { get { return !done || Host.frame == frame; } }

        /// <summary>Null on success, otherwise the reason (the status line for a non-2xx answer).</summary>
        public string error { get { return done ? err : null; } }

        public byte[] bytes { get { return done ? data : new byte[0]; } }

        public string text
        {
            get
            {
                if (!done) return string.Empty;
                if (textCache == null)
                {
                    bool bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF;
                    textCache = bom ? Encoding.UTF8.GetString(data, 3, data.Length - 3) : Encoding.UTF8.GetString(data);
                }
                return textCache;
            }
        }

        public float progress
        {
            get
            {
                if (done) return 1f;
                long total = length;
                return total > 0 ? Math.Min(1f, (float)Interlocked.Read(ref received) / total) : 0f;
            }
        }

        [Obsolete("WWW.size is obsolete: the count of bytes downloaded.")]
        public int size { get { return (int)Interlocked.Read(ref received); } }

        public Texture2D texture { get { return textureCache ?? (textureCache = Texture2D.FromBytes(bytes)); } }

        public AudioClip audioClip { get { return audioCache ?? (audioCache = AudioClip.FromBytes(bytes, url)); } }

        public AssetBundle assetBundle { get { return bundleCache ?? (bundleCache = AssetBundle.FromBytes(bytes, url)); } }

        /// <summary>Aborts an unfinished request.</summary>
        public void Dispose()
        {
            if (done) return;
            cancel.Cancel();
            Finish(new byte[0], "Request aborted");
        }
    }

    /// <summary>Form fields sent as application/x-www-form-urlencoded UTF-8.</summary>
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)))); }
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}
