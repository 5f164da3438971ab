/*
 * Holds the signed-in user's account state. The account fields are persisted through InfoSaveBase
 * under the "UserInfo" prefix, while the access token, gold string and school flag live only in
 * memory. _Start_ registers the static Self and sets the prefix; if the stored fields allow it, it
 * starts AutoLogin, which waits for network reachability and then calls Login. Login sends an
 * HTTPS password request for Phone and Email accounts, or uses the third-party library for QQ, WX
 * and Sina, and on success refreshes dependent UI and data. The Self-based static accessors return
 * false or empty until Self is set.
 */
using System;
using UnityEngine;

public class UserInfo : InfoSaveBase
{
    #region 用户信息字段
    public static UserInfo Self;
    public static float autoLoginSpace = 15;
    /// <summary>
    /// Kept only in this field, never through SetString, so IsLogin is false again after a restart
    /// until a login succeeds.
    /// </summary>
    private string accesstoken;

    public string NickName
    {
        get { return GetString("NickName"); }
        set { SetString("NickName", value); }
    }
    public string PassWord
    {
        get { return GetString("PassWord"); }
        set { SetString("PassWord", value); }
    }
    public string PhoneNumber
    {
        get { return GetString("PhoneNumber"); }
        set { SetString("PhoneNumber", value); }
    }
    /// <summary>
    /// PhoneNumber AccountType='Phone'; E-Mail AccountType='Email'; 
    /// </summary>
    public string AccountType
    {
        get { return GetString("AccountType"); }
        set { SetString("AccountType", value); }
    }
    public string AccountValue
    {
        get { return GetString("AccountValue"); }
        set { SetString("AccountValue", value); }
    }

    public string SchoolName
    {
        get { return GetString("SchoolName"); }
        set { SetString("SchoolName", value); }
    }
    public string SchoolAddr
    {
        get { return GetString("SchoolAddr"); }
        set { SetString("SchoolAddr", value); }
    }
    private static string getuiCID = string.Empty;
    public string ARWordImgGuided
    {
        get { return GetString("ARWordImgGuided"); }
        set { SetString("ARWordImgGuided", value); }
    }
    public string Accesstoken { get { return accesstoken; } set { accesstoken = value; } }
    public static string GetuiCID { get { return getuiCID; } set { getuiCID = value; } }
    /// <summary>
    /// Balance and Vip parse Gold: "120/3" gives Balance 120 and Vip "3"; "120" gives 120 and an
    /// empty Vip; any text with "-" but no "/" gives Balance 0 and Vip the whole string.
    /// Non-numeric balance text throws from Convert.ToInt32.
    /// </summary>
    public static int Balance
    {
        get
        {
            int toret = 0;
            if (UserInfo.Gold.Contains("/"))
            {
                string[] sa = Gold.Split('/');
                if (sa != null && sa.Length == 2)
                    toret = Convert.ToInt32(sa[0]);
            }
            else
            {
                if (!Gold.Contains("-"))
                {
                    toret = Convert.ToInt32(Gold);
                }
            }

            return toret;
        }
        // Only the balance part changes: setting 50 on "120/3" gives "50/3", and a Gold containing
        // "-" without "/" is left as is.
        set
        {
            if (Gold.Contains("/"))
            {
                string[] sa = Gold.Split('/');
                if (sa != null && sa.Length == 2)
                    Gold = value.ToString() + "/" + sa[1];
            }
            else
            {
                if (!Gold.Contains("-"))
                {
                    Gold = value.ToString();
                }
            }
        }
    }
    private static string gold = "0";
    public static string Gold { get { return gold; } set { gold = value; } }

    public static string Vip
    {
        get
        {
            string toret = string.Empty;

            if (UserInfo.Gold.Contains("/"))
            {
                string[] sa = Gold.Split('/');
                if (sa != null && sa.Length == 2)
                    toret = sa[1];
            }
            else if (UserInfo.Gold.Contains("-"))
            {
                toret = Gold;
            }

            return toret;
        }
    }

    private static bool isSchoolAccount = false;
    public static bool IsSchoolAccount { get { return isSchoolAccount; } set { isSchoolAccount = value; } }

    /// <summary>
    /// Logged in means only that a non-empty access token is held in memory.
    /// </summary>
    public static bool IsLogin
    {
        get
        {
            if (Self != null)
            {
                return !string.IsNullOrEmpty(Self.Accesstoken);
            }
            return false;
        }
    }

    #region 新手引导
    public static bool IsARWordImgGuided
    {
        get
        {
            if (Self != null)
            {
                return !string.IsNullOrEmpty(Self.ARWordImgGuided);
            }
            return false;
        }
        // Only true is stored; assigning false leaves an existing flag in place.
        set
        {
            if (Self != null)
            {
                if (value)
                {
                    Self.ARWordImgGuided = "1";
                }
            }
        }
    }


    #endregion
    #endregion

    public override void _Start_()
    {
        // Self and FrontName must be set before CanAutoLogin runs, because its stored fields are
        // looked up by prefixed key.
        Self = this;
        FrontName = "UserInfo";

        if (CanAutoLogin)
        {
            AutoLogin();
        }
    }

    public void AutoLogin()
    {
        if (!IsLogin)
        {
            // While offline, it reschedules itself every autoLoginSpace seconds (15 by default)
            // and stops once IsLogin turns true.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Invoke("AutoLogin", autoLoginSpace);
            }
            else
            {
                Login();
            }
        }
    }

    public void Login()
    {
        switch (AccountType)
        {
            case "Phone":
            case "Email":
            {
                // The loading panel is keyed by this object's name and hidden again at the start
                // of the response callback.
                LoadingPanel.Show(gameObject.name, true);
                HttpTask task = new HttpTask(
               "/api/0/auth/app/login",
               (string text, bool succ) =>
               {
                   LoadingPanel.Show(gameObject.name, false);

                   if (succ)
                   {
                       LoginMsg msg = JsonUtility.FromJson<LoginMsg>(text);
                       // A non-empty msg text is shown whatever the status; only status 0 stores
                       // the token and runs the post-login steps.
                       if (!string.IsNullOrEmpty(msg.msg))
                       {
                           MessageBox.ShowOnlyText(msg.msg);
                       }
                       if (msg.status == 0)
                       {
                           Accesstoken = msg.data.access_token;

                           // sid "1" marks a school account; Gold restarts at "0" for the new
                           // session.
                           IsSchoolAccount = msg.data.sid == "1";
                           Gold = "0";

                           UIDataMgr.ReLoadCheckSaves();
                           Main.ReGetui = true;

                           UIMoreVideoList.dlPros.Clear();

                           // When is_bind_phone is true, the UIBindPhone panel opens instead of
                           // returning to the main UI.
                           if (msg.data.is_bind_phone)
                           {
                               UIManager.OpenUI("UIBindPhone", null);
                           }
                           else
                           {
                               UIManager.Pop2MainUI();
                           }
                           PopUIResttime.initResttime();
                       }
                   }
                   else
                   {
                       // Both failure branches reopen UILogin and differ only in the message
                       // shown.
                       if (text.Contains("超时"))
                       {
                           MessageBox.ShowOnlyText("登录超时！");
                           UIManager.OpenUI("UILogin", null);
                       }
                       else
                       {
                           MessageBox.ShowOnlyText(text);
                           UIManager.OpenUI("UILogin", null);
                       }
                   }
               });
                task.AddValue("login_name", AccountValue);
                task.AddValue("password", PassWord);
                task.RequestHttps = true;
                HttpMgr.AddTask(task);
                break;
            }
            case "QQ":
            case "WX":
            case "Sina":
                {
                    // Success arrives through OnThirdPlatformLoginSucc, which runs a shorter set
                    // of post-login steps than the password path.
                    ThirdPlatformLoginLibary.SimpleLogin(AccountType, AccountValue, OnThirdPlatformLoginSucc);
                }
                break;
            default:
                break;
        }
    }

    private bool _CanAutoLogin
    {
        get
        {
            switch (AccountType)
            {
                case "Phone":
                case "Email":
                    return !string.IsNullOrEmpty(AccountValue) && !string.IsNullOrEmpty(PassWord);
                case "QQ":
                case "WX":
                case "Sina":
                    return !string.IsNullOrEmpty(AccountValue);
                default:
                    if (!string.IsNullOrEmpty(PhoneNumber) && !string.IsNullOrEmpty(PassWord))
                    {
                        if (PhoneNumber.Contains("@"))
                        {
                            AccountType = "Email";
                        }
                        else
                        {
                            AccountType = "Phone";
                        }
                        AccountValue = PhoneNumber;
                        return true;
                    }
                    break;
            }
            return false;
        }
    }

    public static bool CanAutoLogin
    {
        get
        {
            if (Self)
            {
                return Self._CanAutoLogin;
            }
            return false;
        }
    }

    /// <summary>
    /// Third-party accounts yield an empty string. Otherwise it runs the same PhoneNumber
    /// conversion as _CanAutoLogin, here without needing a password, and returns AccountValue,
    /// which may be empty.
    /// </summary>
    private string _LastLoginAccount
    {
        get
        {
            switch (AccountType)
            {
                case "Phone":
                case "Email":
                    return AccountValue;
                case "QQ":
                case "WX":
                case "Sina":
                    return string.Empty;
                default:
                    {
                        if (!string.IsNullOrEmpty(PhoneNumber))
                        {
                            if (PhoneNumber.Contains("@"))
                            {
                                AccountType = "Email";
                            }
                            else
                            {
                                AccountType = "Phone";
                            }
                            AccountValue = PhoneNumber;
                        }
                        return AccountValue;
                    }
            }
        }
    }

    public static string LastLoginAccount
    {
        get
        {
            if(Self)
            {
                return Self._LastLoginAccount;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// SendMessage calls the named method on every component of the UserInfo GameObject.
    /// </summary>
    public static void SendMsg(string methodName, object value)
    {
        if (Self)
        {
            Self.SendMessage(methodName, value);
        }
    }

    private void OnThirdPlatformLoginSucc(object value)
    {
        UIMoreVideoList.dlPros.Clear();
        UIManager.Pop2MainUI();
        PopUIResttime.initResttime();
    }
}
