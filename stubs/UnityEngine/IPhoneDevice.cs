// Stand-in for the iPhone's side of the app: the managed half of the native library in Native/iphone.c,
// which the start maps "__Internal" to. It is not the device: it answers AppStore's calls as the Android
// stand-in (AndroidDevice) answers the same calls, from the same settings (--storage, --album, --qrcode,
// PhoneApps), and its answers go back through UnitySendMessage to the object and method that AppStore passes.
// Purchases answer unpaid ("fail"): only a test's own PayNextPurchase makes the next one paid.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine.StandIn
{
    public static class IPhoneDevice
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate long NativeCall(IntPtr method, int argc, IntPtr argv);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void Register(IntPtr call);

        static readonly NativeCall handler = Handle;   // kept alive while the library holds it
        static IntPtr library;
        static string receiptNext;

        /// <summary>
        /// Test hook: the next BuyItem answers paid ("succ#&lt;receipt&gt;") with the receipt returned here, which
        /// the billing side (the game server's AcceptReceipt) must know before the app asks it to verify.
        /// </summary>
        public static string PayNextPurchase()
        {
            receiptNext = Guid.NewGuid().ToString("N");
            return receiptNext;
        }

        /// <summary>The native library (libiphone.so beside the assemblies), loaded once with this stand-in registered in it.</summary>
        public static IntPtr Load()
        {
            if (library == IntPtr.Zero)
            {
                library = NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libiphone.so"));
                Marshal.GetDelegateForFunctionPointer<Register>(NativeLibrary.GetExport(library, "iphone_register"))(Marshal.GetFunctionPointerForDelegate(handler));
            }
            return library;
        }

        static long Handle(IntPtr method, int argc, IntPtr argv)
        {
            var args = new string[argc];
            for (int i = 0; i < argc; i++)
                args[i] = Marshal.PtrToStringUTF8(Marshal.ReadIntPtr(argv, i * IntPtr.Size)) ?? string.Empty;
            try { return Call(Marshal.PtrToStringUTF8(method), args); }
            catch (Exception e) { Debug.LogException(e); return 0; }   // nothing may cross back into native code
        }

        static long Call(string method, string[] a)
        {
            switch (method)
            {
                case "_BuyItem":
                    string receipt = receiptNext;
                    receiptNext = null;
                    Host.UnitySendMessage(a[1], a[2], receipt != null ? "succ#" + receipt : "fail");
                    return 1;
                case "_SaveVideo":
                case "_SavePhoto":
                    Log(method, a);
                    if (!string.IsNullOrEmpty(AndroidDevice.AlbumFolder) && File.Exists(a[0]))
                        File.Copy(a[0], Path.Combine(AndroidDevice.AlbumFolder, Path.GetFileName(a[0])), true);
                    Host.UnitySendMessage(a[1], a[2], method == "_SavePhoto" ? "照片已保存至相册" : "视频已保存至相册");
                    return 0;
                case "_CameraEnable":
                case "_EnablePhoto":
                    return 1;
                case "_GetStoragespace":
                    return AndroidDevice.FreeBytes();
                case "_ThirdPlatformLogin":
                    string answer = PhoneApps.LoginAnswer(a[0]);
                    if (answer == null) Host.UnitySendMessage("ThirdPlatformLoginLibary", "ReMsgAppNotInstalled", a[0]);
                    else Host.UnitySendMessage(a[2], a[3], answer);
                    return 0;
                case "_Play":
                    // The video plays to its end, then the player answers "1".
                    Log(method, a);
                    Host.UnitySendMessage(a[1], a[2], "1");
                    return 0;
                case "_HasWeiXin":
                    return PhoneApps.Has("WX") ? 1 : 0;
                case "_openQRCodeScanner":
                    Log(method, a);
                    AndroidDevice.ScanQRCode();
                    return 0;
                default:   // _openWebView, _WxShare, _WbShare
                    Log(method, a);
                    return 0;
            }
        }

        static void Log(string method, string[] a)
        {
            Debug.Log("[iPhone] " + method + "(\"" + string.Join("\", \"", a) + "\")");
        }
    }
}
