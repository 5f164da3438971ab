/*
 * Signs users in through WX, QQ or Sina and opens a backend session. Login stores the result
 * callback and asks the native side to authenticate, and the answer returns to ReceiveMessage as
 * '#'-separated text. A WX reply carries a code exchanged at the WeChat OAuth endpoint for a token
 * message, while QQ and Sina replies hold the user id directly. OnThirdPlatformLoginReady extracts
 * that id, and OnThirdPlatformLogin posts it to the server, which completes the login, requests
 * phone binding or shows an error. SimpleLogin enters at the server step.
 */
using UnityEngine;

public class ThirdPlatformLoginLibary : MonoBehaviour
{
    public delegate void delegate_OnResult(object value);

    private static ThirdPlatformLoginLibary Self = null;

    private const string WX_APPID = "YOUR_WX_APPID";

    private const string WX_APPSECRET = "YOUR_WX_APPSECRET";

    private const string QQ_APPID = "YOUR_QQ_APPID";

    private const string Sina_APPID = "";

    private WXLoginMsg _WXLoginMsg;

    private delegate_OnResult OnResult;

    /// <summary>
    /// Token values persist in PlayerPrefs under TP_-prefixed keys, and an unset key reads as an
    /// empty string.
    /// </summary>
    public static string WX_access_token
    {
        get
        {
            return PlayerPrefs.GetString("TP_WX_access_token");
        }
        set
        {
            PlayerPrefs.SetString("TP_WX_access_token", value);
        }
    }

    public static string WX_refresh_token
    {
        get
        {
            return PlayerPrefs.GetString("TP_WX_refresh_token");
        }
        set
        {
            PlayerPrefs.SetString("TP_WX_refresh_token", value);
        }
    }

    public static string Sina_access_token
    {
        get
        {
            return PlayerPrefs.GetString("TP_Sina_access_token");
        }
        set
        {
            PlayerPrefs.SetString("TP_Sina_access_token", value);
        }
    }

    public static string Sina_refresh_token
    {
        get
        {
            return PlayerPrefs.GetString("TP_Sina_refresh_token");
        }
        set
        {
            PlayerPrefs.SetString("TP_Sina_refresh_token", value);
        }
    }

    /// <summary>
    /// Sina and unknown platforms get an empty app id.
    /// </summary>
    public static string getAPPID(string platform)
    {
        switch (platform)
        {
            case "WX":
                return WX_APPID;
            case "QQ":
                return QQ_APPID;
            case "Sina":
                return string.Empty;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Maps "WX" to "1", "QQ" to "2", "Sina" to "3" and anything else to "-1", a value later sent
    /// as thridAccountType. getPlatform reverses this mapping for those three.
    /// </summary>
    public static string getPlatformIDX(string platform)
    {
        switch (platform)
        {
            case "WX":
                return "1";
            case "QQ":
                return "2";
            case "Sina":
                return "3";
            default:
                return "-1";
        }
    }

    public static string getPlatform(string idx)
    {
        switch (idx)
        {
            case "1":
                return "WX";
            case "2":
                return "QQ";
            case "3":
                return "Sina";
            default:
                return string.Empty;
        }
    }

    private void Start()
    {
        Self = this;
    }

    private void ReceiveLogin_WX(string retcode, string logincode)
    {
        // Only retcode "0" proceeds. "-2", "-4" and other codes end the attempt without calling
        // OnResult.
        switch (retcode)
        {
            case "-2":
                break;
            case "-4":
                break;
            case "0":
                // The loading panel is keyed by this object's name and is hidden again when the
                // request returns, whatever its outcome.
                LoadingPanel.Show(base.gameObject.name);
                {
                    HttpTask httpTask = new HttpTask("https://api.weixin.qq.com/sns/oauth2/access_token", delegate (string text, bool succ)
                    {
                        LoadingPanel.Show(base.gameObject.name, false);
                        if (succ)
                        {
                            _WXLoginMsg = JsonUtility.FromJson<WXLoginMsg>(text);
                            OnThirdPlatformLoginReady("WX", _WXLoginMsg);
                        }
                        else if (text.Contains("超时"))
                        {
                            MessageBox.ShowOnlyText("登录超时！");
                        }
                        else
                        {
                            MessageBox.ShowOnlyText(text);
                        }
                    });
                    // One GET with the app id, secret and login code returns the message holding
                    // the openid.
                    httpTask.Type = HttpType.GET;
                    httpTask.AddValue("appid", WX_APPID);
                    httpTask.AddValue("secret", WX_APPSECRET);
                    httpTask.AddValue("code", logincode);
                    httpTask.AddValue("grant_type", "authorization_code");
                    HttpMgr.AddTask(httpTask);
                    break;
                }
        }
    }

    private void OnThirdPlatformLoginReady(string platform, object value)
    {
        string userId = string.Empty;
        string platformIDX = getPlatformIDX(platform);
        // The user id comes from a fixed position: WX uses openid, QQ the fourth '#' field and
        // Sina the second. For example, "Sina#u1#a#b#c" gives u1, and a wrong field count leaves
        // the id empty.
        switch (platform)
        {
            case "WX":
                userId = ((WXLoginMsg)value).openid;
                break;
            case "QQ":
                {
                    string[] qqParts = value.ToString().Split('#');
                    if (qqParts.Length == 4)
                    {
                        userId = qqParts[3];
                    }
                    break;
                }
            case "Sina":
                {
                    string[] sinaParts = value.ToString().Split('#');
                    if (sinaParts.Length == 5)
                    {
                        userId = sinaParts[1];
                    }
                    break;
                }
        }
        OnThirdPlatformLogin(platform, platformIDX, userId);
    }

    private void OnThirdPlatformLogin(string platform, string platformidx, string tp_userId)
    {
        // Any empty argument, such as an unmatched platform or missing user id, stops here without
        // calling OnResult.
        if (string.IsNullOrEmpty(platform) || string.IsNullOrEmpty(platformidx) || string.IsNullOrEmpty(tp_userId))
        {
            return;
        }
        LoadingPanel.Show(base.gameObject.name);
        HttpTask httpTask = new HttpTask("/api/1/auth/app/thridLogin", delegate (string text, bool succ)
        {
            LoadingPanel.Show(base.gameObject.name, false);
            if (succ)
            {
                WX_LoginMsg loginMsg = JsonUtility.FromJson<WX_LoginMsg>(text);
                if (loginMsg.status == 0)
                {
                    // Status 0 replaces the stored account with this platform login and clears the
                    // password, school flag and gold. Setting ReGetui makes Main register push
                    // again for the new session.
                    UserInfo.Self.AccountType = platform;
                    UserInfo.Self.AccountValue = tp_userId;
                    UserInfo.Self.PhoneNumber = loginMsg.data.phone;
                    UserInfo.Self.PassWord = string.Empty;
                    UserInfo.Self.Accesstoken = loginMsg.data.access_token;
                    UserInfo.IsSchoolAccount = false;
                    UserInfo.Gold = "0";
                    UIDataMgr.ReLoadCheckSaves();
                    Main.ReGetui = true;
                    FunctionalStaytime.SetDelayTime(loginMsg.data.residenceTime);
                    if (OnResult != null)
                    {
                        OnResult(platform);
                    }
                }
                else if (!string.IsNullOrEmpty(loginMsg.data.respCode) && loginMsg.data.respCode == "-1")
                {
                    UIManager.OpenUI("UIBindPhone", platformidx, tp_userId);
                }
                else if (!string.IsNullOrEmpty(loginMsg.msg))
                {
                    MessageBox.ShowConfirm(loginMsg.msg);
                    UIManager.OpenUI("UILogin");
                }
            }
        });
        ThridLogin_PMsg loginRequest = new ThridLogin_PMsg();
        loginRequest.thridAccount = tp_userId;
        loginRequest.thridAccountType = platformidx;
        httpTask.postJson = loginRequest;
        httpTask.RequestHttps = true;
        HttpMgr.AddTask(httpTask);
    }

    public void ReceiveMessage(string str)
    {
        // Expects the platform name first. WX needs 3 fields (name, retcode, code), QQ needs 4 and
        // Sina needs 5, and other lengths or platforms are ignored.
        string[] parts = str.Split('#');
        if (parts == null || parts.Length <= 0)
        {
            return;
        }
        switch (parts[0])
        {
            case "WX":
                if (parts.Length == 3)
                {
                    ReceiveLogin_WX(parts[1], parts[2]);
                }
                break;
            case "QQ":
                if (parts.Length == 4)
                {
                    // The whole string is passed on, so the extraction step splits it again.
                    OnThirdPlatformLoginReady("QQ", str);
                }
                break;
            case "Sina":
                if (parts.Length == 5)
                {
                    OnThirdPlatformLoginReady("Sina", str);
                }
                break;
        }
    }

    /// <summary>
    /// Shows a notice when the named client app is missing, and other names are ignored.
    /// </summary>
    public void ReMsgAppNotInstalled(string str)
    {
        switch (str)
        {
            case "WX":
                MessageBox.ShowConfirm("您未安装微信客户端！");
                break;
            case "QQ":
                MessageBox.ShowConfirm("您未安装QQ客户端！");
                break;
            case "Sina":
                MessageBox.ShowConfirm("您未安装微博客户端！");
                break;
        }
    }

    private void _Login(string platform, delegate_OnResult onResult = null)
    {
        // Replaces any earlier callback, so only the latest login's result is reported.
        OnResult = onResult;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            AppStore.ThirdPlatformLogin_CS(platform, getAPPID(platform), delegate (string str)
            {
                ReceiveMessage(str);
            });
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // The Android method name is built from the platform, for example "Login_QQ",
                    // and receives this object's name and the app id.
                    activity.Call("Login_" + platform, "ThirdPlatformLoginLibary", getAPPID(platform));
                }
            }
        }
        else
        {
            // Other platforms, including the editor, only show a message.
            MessageBox.ShowOnlyText("第三方登录不支持PC！");
        }
    }

    public static void Login(string platform, delegate_OnResult onResult = null)
    {
        if (Self != null)
        {
            Self._Login(platform, onResult);
        }
    }

    /// <summary>
    /// Skips native authentication and sends the caller's user id straight to the server step.
    /// </summary>
    private void _SimpleLogin(string platform, string tp_userId, delegate_OnResult onResult = null)
    {
        OnResult = onResult;
        OnThirdPlatformLogin(platform, getPlatformIDX(platform), tp_userId);
    }

    public static void SimpleLogin(string platform, string tp_userId, delegate_OnResult onResult = null)
    {
        if (Self != null)
        {
            Self._SimpleLogin(platform, tp_userId, onResult);
        }
    }
}
