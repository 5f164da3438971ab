// Stand-in for the Android phone's side of the app (the Java activity behind
// UnityPlayer.currentActivity and its plugins). It is not the real device: it answers each native
// call as a plain phone with the third-party apps that PhoneApps lists (by default none of WeChat, QQ,
// Weibo or Taobao), and its answers go back to the scripts the way the native side's do, through
// UnitySendMessage(gameObjectName, method, text), delivered by the frame loop in a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.StandIn
{
    public static class AndroidDevice
    {
        /// <summary>Text of the card held up to the camera the next time the QR scanner opens (once); empty: the user backs out. Set by the start.</summary>
        public static string QRCodeText { get; set; } = string.Empty;

        /// <summary>Folder whose pictures (jpg/png) the album picker shows. Set by the start; empty: an empty album.</summary>
        public static string AlbumFolder { get; set; } = string.Empty;

        /// <summary>Free bytes the phone's storage reports; below 0 (the default): what the data folder's disk has. Set by the start.</summary>
        public static long FreeStorage { get; set; } = -1;

        /// <summary>Uploads started by uploadImg2AliyunOss that have not finished yet.</summary>
        public static int UploadsInFlight { get { return uploadsInFlight; } }

        /// <summary>
        /// Test hook: the next Pay_Ali / Pay_Weixin answers paid (the user completed the payment).
        /// Only a test's own call sets it; every other payment answers unpaid.
        /// </summary>
        public static void PayNextPayment()
        {
            payNext = true;
        }

        private const string ParentalControlFile = "parental_control_time";

        private static bool payNext;

        private static int uploadsInFlight;

        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        /// <summary>
        /// One call on currentActivity (AndroidJavaObject.Call / Call&lt;T&gt; / CallStatic&lt;T&gt;).
        /// The return is converted to T by the caller; void calls ignore it.
        /// </summary>
        public static object Call(string method, object[] args)
        {
            args = args ?? new object[0];
            switch (method)
            {
                case "CheckPermission":
                    Log(method, args);
                    return true;
                case "OpenWebView":
                case "openTaobao":
                case "unityCallJavaTest":
                case "TestUnitySendMessage":
                case "initParentalControl":
                case "freshenPhotos":
                case "InstallApp":
                    Log(method, args);
                    return null;
                case "isTaoBaoAppInstalled":
                    return PhoneApps.Has("TaoBao");
                case "UnityCallQuit":
                    Log(method, args);
                    Application.Quit();
                    return null;
                case "getParentalControltime":
                    return GetParentalControlTime();
                case "setParentalControltime":
                    SetParentalControlTime(Arg(args, 0));
                    return null;
                case "GetStoragespace":
                    return "0," + FreeBytes();   // "<code>,<free bytes>", the form StoragespaceLibary parses
                case "PlayLocalMedia":
                case "PlayAliVcMedia":
                    // The video plays to its end, then the player answers "1".
                    Log(method, args);
                    Host.UnitySendMessage(Arg(args, 0), "ReceiveMessage", "1");
                    return null;
                case "Login_WX":
                case "Login_QQ":
                case "Login_Sina":
                    string answer = PhoneApps.LoginAnswer(method.Substring("Login_".Length));
                    if (answer == null) Host.UnitySendMessage(Arg(args, 0), "ReMsgAppNotInstalled", method.Substring("Login_".Length));
                    else Host.UnitySendMessage(Arg(args, 0), "ReceiveMessage", answer);
                    return null;
                case "Share_Image":
                case "Share_webpageUrl":
                    // "<from>#<code>": 1 WeChat, 3 Weibo; 0 shared, -1 the app is not installed.
                    Host.UnitySendMessage(Arg(args, 0), "ReceiveMessage", PhoneApps.Has("WX") ? "1#0" : "1#-1");
                    return null;
                case "Share_Sina_webpageUrl":
                    Host.UnitySendMessage(Arg(args, 0), "ReceiveMessage", PhoneApps.Has("Sina") ? "3#0" : "3#-1");
                    return null;
                case "Pay_Ali":
                    // Alipay's result codes: "9000" paid, "6001" the user left the payment.
                    Host.UnitySendMessage(Arg(args, 0), "ReceiveMessage", TakePayNext() ? "9000" : "6001");
                    return null;
                case "Pay_Weixin":
                    // WeChat Pay's result codes: "0" paid, "-2" the user left the payment; without WeChat, "isnotWXAppInstalled".
                    Host.UnitySendMessage(Arg(args, 0), "ReceiveMessage", !PhoneApps.Has("WX") ? "isnotWXAppInstalled" : TakePayNext() ? "0" : "-2");
                    return null;
                case "openQRCodeScanner":
                    Log(method, args);
                    ScanQRCode();
                    return null;
                case "TakePhotoThumbnails":
                    Host.UnitySendMessage(Arg(args, 0), "ReceiveMessage", TakePhotoThumbnails(Arg(args, 1)));
                    return null;
                case "uploadImg2AliyunOss":
                    UploadImg2AliyunOss(Arg(args, 0), Arg(args, 1), Arg(args, 2), Arg(args, 5));
                    return null;
                case "uploadImgs":
                    // The scripts hand this one local paths only: the STS credentials that would name
                    // the targets are never given to the phone (InitAliyunOss drops its reply), so
                    // the OSS client has nowhere to put them and nothing is uploaded.
                    Debug.LogError("uploadImgs: OSS client not initialized, no STS credentials for " + Arg(args, 1));
                    Host.UnitySendMessage(Arg(args, 0), "ReceiveMessage", string.Empty);
                    return null;
                default:
                    Debug.LogError(string.Format("AndroidJavaException: java.lang.NoSuchMethodError: no method with name='{0}' in class Lcom/unity3d/player/UnityPlayerActivity;", method));
                    return null;
            }
        }

        private static string Arg(object[] args, int i)
        {
            return (i < args.Length && args[i] != null) ? args[i].ToString() : string.Empty;
        }

        private static void Log(string method, object[] args)
        {
            Debug.Log("[Android] " + method + "(" + string.Join(", ", args.Select(a => a == null ? "null" : "\"" + a + "\"")) + ")");
        }

        private static bool TakePayNext()
        {
            bool paid = payNext;
            payNext = false;
            return paid;
        }

        private static string ParentalControlPath
        {
            get { return Path.Combine(Application.persistentDataPath, ParentalControlFile); }
        }

        private static long GetParentalControlTime()
        {
            long ms;
            string path = ParentalControlPath;
            if (File.Exists(path) && long.TryParse(File.ReadAllText(path).Trim(), out ms))
            {
                return ms;
            }
            return 0L;
        }

        private static void SetParentalControlTime(string ms)
        {
            long value;
            if (long.TryParse(ms, out value))
            {
                File.WriteAllText(ParentalControlPath, value.ToString());
            }
            else
            {
                Debug.LogError("setParentalControltime: not a number of milliseconds: " + ms);
            }
        }

        /// <summary>The QR scanner answers the card held up (QRCodeText) once: the next scan is backed out of.</summary>
        internal static void ScanQRCode()
        {
            Host.UnitySendMessage("UIQRCodeScanner", "ReceiveMessage", QRCodeText ?? string.Empty);
            QRCodeText = string.Empty;
        }

        /// <summary>Free bytes of the phone's storage: FreeStorage when set, else what the data folder's disk has.</summary>
        internal static long FreeBytes()
        {
            if (FreeStorage >= 0)
            {
                return FreeStorage;
            }
            string root = Path.GetPathRoot(Path.GetFullPath(Application.persistentDataPath));
            long free = 0L;
            try
            {
                free = new DriveInfo(root).AvailableFreeSpace;
            }
            catch (Exception ex)
            {
                Debug.LogError("GetStoragespace: " + ex.Message);
            }
            return free;
        }

        /// <summary>The album picker: up to n pictures of AlbumFolder, by name, each its own thumbnail.</summary>
        private static string TakePhotoThumbnails(string n)
        {
            int max;
            if (!int.TryParse(n, out max))
            {
                max = 0;
            }
            List<object> items = new List<object>();
            if (!string.IsNullOrEmpty(AlbumFolder) && Directory.Exists(AlbumFolder))
            {
                foreach (string file in Directory.GetFiles(AlbumFolder).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string ext = Path.GetExtension(file).ToLowerInvariant();
                    if (items.Count < max && (ext == ".jpg" || ext == ".jpeg" || ext == ".png"))
                    {
                        string full = Path.GetFullPath(file);
                        items.Add(new { image_path = full, thumbnail_path = full });
                    }
                }
            }
            return JsonSerializer.Serialize(new { count = items.Count, items = items });
        }

        /// <summary>
        /// Puts the file's bytes at the object uri the STS reply gave (the scripts pass that uri as
        /// the object key), with the STS token, then answers the uri ("" when the upload failed).
        /// </summary>
        private static void UploadImg2AliyunOss(string goName, string uri, string localPath, string securityToken)
        {
            Uri target;
            if (!Uri.TryCreate(uri, UriKind.Absolute, out target) || (target.Scheme != "http" && target.Scheme != "https"))
            {
                Debug.LogError("uploadImg2AliyunOss: no object uri in the STS reply: " + uri);
                Host.UnitySendMessage(goName, "ReceiveMessage", string.Empty);
                return;
            }
            Interlocked.Increment(ref uploadsInFlight);
            Host.CountRequest(1);   // a request in flight until its answer is sent, so the frames settle after it
            Task.Run(async () =>
            {
                string answer = string.Empty;
                try
                {
                    using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, target))
                    {
                        request.Content = new ByteArrayContent(File.ReadAllBytes(localPath));
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", localPath.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : "image/jpeg");
                        if (!string.IsNullOrEmpty(securityToken))
                        {
                            request.Headers.TryAddWithoutValidation("x-oss-security-token", securityToken);
                        }
                        using (HttpResponseMessage response = await http.SendAsync(request))
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                answer = uri;
                            }
                            else
                            {
                                string error = "uploadImg2AliyunOss: " + uri + " answered " + (int)response.StatusCode;
                                Host.Post(() => Debug.LogError(error));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Host.Post(() => Debug.LogError("uploadImg2AliyunOss: " + ex.Message));
                }
                finally
                {
                    Interlocked.Decrement(ref uploadsInFlight);
                }
                Host.UnitySendMessage(goName, "ReceiveMessage", answer);
                Host.CountRequest(-1);
            });
        }
    }
}
