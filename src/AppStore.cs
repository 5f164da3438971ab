/*
 * Wraps the native iOS functions in public static methods and turns the native side's text replies
 * back into C# calls. The calls fall into two kinds. Some answer at once: BuyItem, CameraEnable,
 * EnablePhoto, HasWeiXin and GetStoragespace return the native result, and the view, share and
 * scanner calls return nothing. SaveVideo, SavePhoto, ThirdPlatformLogin_CS and Play answer later:
 * each first stores its callback in callBack and then points the native reply at this object's
 * OnCallBackResult. The receivers only work if a GameObject named exactly "AppStore" carries this
 * component.
 */
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// iOS bridge, the twin of the Android activity calls: the static members call the native side
/// (DllImport "__Internal"), which answers with UnitySendMessage("AppStore", method, text) to the
/// receivers below; they raise OnEvent / OnGeTuievent or the callback of the last call. Two-part
/// answers come as "first#second". Only runs on iOS.
/// </summary>
public class AppStore : MonoBehaviour
{
    /// <summary>
    /// Handler for a one-part reply, used by the calls that reply through OnCallBackResult.
    /// </summary>
    public delegate void Delegate_vs(string result);
    /// <summary>
    /// Handler for a two-part reply, after Raise has split it.
    /// </summary>
    public delegate void Delegate_vss(string first, string second);

    //内购结果：succ 与收据
    public static Delegate_vss OnEvent;
    //个推：类型与内容
    public static Delegate_vss OnGeTuievent;

    /// <summary>
    /// Only one callback is held at a time. A second asynchronous call made before the first reply
    /// arrives replaces it, so both replies reach the newer callback. The value is never cleared
    /// after use.
    /// </summary>
    private static Delegate_vs callBack;

    /// <summary>
    /// Each extern must have a matching C function of the same name linked into the iOS build.
    /// </summary>
    [DllImport("__Internal")] private static extern bool _BuyItem(string productId, string gameObjectName, string method, string extra);
    [DllImport("__Internal")] private static extern void _SaveVideo(string path, string gameObjectName, string method);
    [DllImport("__Internal")] private static extern void _SavePhoto(string path, string gameObjectName, string method);
    [DllImport("__Internal")] private static extern bool _CameraEnable();
    [DllImport("__Internal")] private static extern bool _EnablePhoto();
    [DllImport("__Internal")] private static extern void _openWebView(string uri, string title);
    [DllImport("__Internal")] private static extern long _GetStoragespace();
    [DllImport("__Internal")] private static extern void _ThirdPlatformLogin(string platform, string appId, string gameObjectName, string method);
    [DllImport("__Internal")] private static extern void _Play(string url, string gameObjectName, string method);
    [DllImport("__Internal")] private static extern bool _HasWeiXin(string appId);
    [DllImport("__Internal")] private static extern void _WxShare(string appId, string imagePath, string scene, string title, string description, string webpageUrl);
    [DllImport("__Internal")] private static extern void _WbShare(string title, string description, string imagePath, string webpageUrl);
    [DllImport("__Internal")] private static extern void _openQRCodeScanner(string p);

    /// <summary>
    /// Unlike the other asynchronous calls, the caller names the receiving GameObject and method.
    /// The returned bool is the native function's immediate result, not the purchase outcome.
    /// </summary>
    public static bool BuyItem(string productId, string gameObjectName, string method, string extra)
    {
        return _BuyItem(productId, gameObjectName, method, extra);
    }

    public static void SaveVideo(string path, Delegate_vs cb)
    {
        callBack = cb;
        // "AppStore" and "OnCallBackResult" must match this object's name and the receiver method
        // below, or the reply is lost.
        _SaveVideo(path, "AppStore", "OnCallBackResult");
    }

    public static void SavePhoto(string path, Delegate_vs cb)
    {
        callBack = cb;
        _SavePhoto(path, "AppStore", "OnCallBackResult");
    }

    public static bool CameraEnable() { return _CameraEnable(); }

    public static bool EnablePhoto() { return _EnablePhoto(); }

    public static void openWebView(string uri, string title) { _openWebView(uri, title); }

    public static long GetStoragespace() { return _GetStoragespace(); }

    public static void ThirdPlatformLogin_CS(string platform, string appId, Delegate_vs cb)
    {
        callBack = cb;
        _ThirdPlatformLogin(platform, appId, "AppStore", "OnCallBackResult");
    }

    public static void Play(string url, Delegate_vs cb)
    {
        callBack = cb;
        _Play(url, "AppStore", "OnCallBackResult");
    }

    public static bool HasWeiXin(string appId) { return _HasWeiXin(appId); }

    public static void WxShare(string appId, string imagePath, string scene, string title, string description, string webpageUrl)
    {
        _WxShare(appId, imagePath, scene, title, description, webpageUrl);
    }

    public static void WbShare(string title, string description, string imagePath, string webpageUrl)
    {
        _WbShare(title, description, imagePath, webpageUrl);
    }

    public static void openQRCodeScanner(string p) { _openQRCodeScanner(p); }

    /// <summary>
    /// Splits a reply at its first '#'. For example "succ#receipt" gives ("succ", "receipt"),
    /// "a#b#c" gives ("a", "b#c"), and "fail" gives ("fail", "").
    /// </summary>
    private static void Raise(Delegate_vss handler, string text)
    {
        // With no subscriber the reply is dropped.
        if (handler == null) return;
        int idx = text.IndexOf('#');
        handler(idx < 0 ? text : text.Substring(0, idx), idx < 0 ? string.Empty : text.Substring(idx + 1));
    }

    void OnCallBack(string text)
    {
        Raise(OnEvent, text);
    }

    void OnGeTuiMessage(string text)
    {
        Raise(OnGeTuievent, text);
    }

    /// <summary>
    /// Receives the one-part replies of SaveVideo, SavePhoto, ThirdPlatformLogin_CS and Play and
    /// passes the text on unchanged.
    /// </summary>
    void OnCallBackResult(string result)
    {
        if (callBack != null) callBack(result);
    }
}
