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
        switch (retcode)
        {
            case "-2":
                break;
            case "-4":
                break;
            case "0":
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
        string value2 = string.Empty;
        string platformIDX = getPlatformIDX(platform);
        switch (platform)
        {
            case "WX":
                value2 = ((WXLoginMsg)value).openid;
                break;
            case "QQ":
                {
                    string[] array2 = value.ToString().Split('#');
                    if (array2.Length == 4)
                    {
                        string text = array2[1];
                        string text2 = array2[2];
                        string text3 = array2[3];
                        value2 = text3;
                    }
                    break;
                }
            case "Sina":
                {
                    string[] array = value.ToString().Split('#');
                    if (array.Length == 5)
                    {
                        string text4 = array[1];
                        string text5 = array[2];
                        string text6 = array[3];
                        string text7 = array[4];
                        value2 = text4;
                    }
                    break;
                }
        }
        OnThirdPlatformLogin(platform, platformIDX, value2);
    }

    private void OnThirdPlatformLogin(string platform, string platformidx, string tp_userId)
    {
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
                WX_LoginMsg wX_LoginMsg = JsonUtility.FromJson<WX_LoginMsg>(text);
                if (wX_LoginMsg.status == 0)
                {
                    UserInfo.Self.AccountType = platform;
                    UserInfo.Self.AccountValue = tp_userId;
                    UserInfo.Self.PhoneNumber = wX_LoginMsg.data.phone;
                    UserInfo.Self.PassWord = string.Empty;
                    UserInfo.Self.Accesstoken = wX_LoginMsg.data.access_token;
                    UserInfo.IsSchoolAccount = false;
                    UserInfo.Gold = "0";
                    UIDataMgr.ReLoadCheckSaves();
                    Main.ReGetui = true;
                    FunctionalStaytime.SetDelayTime(wX_LoginMsg.data.residenceTime);
                    if (OnResult != null)
                    {
                        OnResult(platform);
                    }
                }
                else if (!string.IsNullOrEmpty(wX_LoginMsg.data.respCode) && wX_LoginMsg.data.respCode == "-1")
                {
                    UIManager.OpenUI("UIBindPhone", platformidx, tp_userId);
                }
                else if (!string.IsNullOrEmpty(wX_LoginMsg.msg))
                {
                    MessageBox.ShowConfirm(wX_LoginMsg.msg);
                    UIManager.OpenUI("UILogin");
                }
            }
        });
        ThridLogin_PMsg thridLogin_PMsg = new ThridLogin_PMsg();
        thridLogin_PMsg.thridAccount = tp_userId;
        thridLogin_PMsg.thridAccountType = platformidx;
        httpTask.postJson = thridLogin_PMsg;
        httpTask.RequestHttps = true;
        HttpMgr.AddTask(httpTask);
    }

    public void ReceiveMessage(string str)
    {
        string[] array = str.Split('#');
        if (array == null || array.Length <= 0)
        {
            return;
        }
        switch (array[0])
        {
            case "WX":
                if (array.Length == 3)
                {
                    ReceiveLogin_WX(array[1], array[2]);
                }
                break;
            case "QQ":
                if (array.Length == 4)
                {
                    OnThirdPlatformLoginReady("QQ", str);
                }
                break;
            case "Sina":
                if (array.Length == 5)
                {
                    OnThirdPlatformLoginReady("Sina", str);
                }
                break;
        }
    }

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

    private void _Login(string platform, delegate_OnResult _onRet = null)
    {
        OnResult = _onRet;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            AppStore.ThirdPlatformLogin_CS(platform, getAPPID(platform), delegate (string str)
            {
                ReceiveMessage(str);
            });
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    androidJavaObject.Call("Login_" + platform, "ThirdPlatformLoginLibary", getAPPID(platform));
                }
            }
        }
        else
        {
            MessageBox.ShowOnlyText("第三方登录不支持PC！");
        }
    }

    public static void Login(string platform, delegate_OnResult _onRet = null)
    {
        if (Self != null)
        {
            Self._Login(platform, _onRet);
        }
    }

    private void _SimpleLogin(string platform, string tp_userId, delegate_OnResult _onRet = null)
    {
        OnResult = _onRet;
        OnThirdPlatformLogin(platform, getPlatformIDX(platform), tp_userId);
    }

    public static void SimpleLogin(string platform, string tp_userId, delegate_OnResult _onRet = null)
    {
        if (Self != null)
        {
            Self._SimpleLogin(platform, tp_userId, _onRet);
        }
    }
}
