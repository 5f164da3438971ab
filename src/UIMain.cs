/*
 * Runs the app's home screen: on start it opens the login screen and checks for a newer app
 * version, and on each open it plays background music, hides every badge and, once saves have been
 * reloaded, recomputes them. Badges come from comparing server counts in the home data with the
 * counts stored through UIDataMgr.SetCheck when a category was last visited. The home data is
 * fetched once logged in and kept in the static uiMainMsg, which the static Get/Set helpers and
 * other screens read. Requests that need a login poll themselves with Invoke until
 * UserInfo.IsLogin is true.
 */
using UnityEngine;
using Utility;
using UnityEngine.UI;

public class UIMain : UIBase
{
    #region 新闻中心
    static NewsListMsg newsListMsg = new NewsListMsg();
    /// <summary>
    /// Makes _Update_ refresh the badges only once per instance, on the first frame after
    /// IsReLoadCheckSavesed turns true.
    /// </summary>
    bool IsCheckedNews = false;

    /// <summary>
    /// Gate for all badge computation: until it is set elsewhere, _Open_ and _Update_ leave every
    /// badge hidden.
    /// </summary>
    public static bool IsReLoadCheckSavesed = false;

    public Transform newsCountPnl = null;
    public Text newsCountTxt = null;

    public Transform newsVideoPnl = null;
    public Transform newsARWordPnl = null;

    public Transform newsMoreVideoPnl = null;

    public Transform newsEducationPnl = null;

    #endregion

    /// <summary>
    /// Latest home-screen reply, shared by all instances and the static helpers; null until the
    /// first successful request. It is replaced even when its status is non-zero, so readers may
    /// see such a reply.
    /// </summary>
    public static UIMainMsg uiMainMsg = null;


    protected override void _Start_()
    {
        // 每次游戏启动都展示登录界面
        UIManager.OpenUI("UILogin");
        CheckUpdate();

    }

    protected override void _Update_()
    {
        // Covers the case where saves finish reloading after _Open_ has already run with the gate
        // still closed.
        if (IsReLoadCheckSavesed && !IsCheckedNews)
        {
            IsCheckedNews = true;
            updateNewsCount();

            checkNewUIChildrenVideoARWord();
        }

        if (UserInfo.IsLogin){
            StoragespaceLibary.Check();
        }
    }

    protected override void _Open_()
    {
        LocalAudioPlayer.PlayBG(0, 0.5f);
        FastChargePnl.Bind2UI(this, new Vector2(0, -30));

        // Every badge starts hidden; the refresh methods below only switch these badges on, except
        // updateNewsCount, which sets its own state.
        newsVideoPnl.gameObject.SetActive(false);
        newsCountPnl.gameObject.SetActive(false);
        newsARWordPnl.gameObject.SetActive(false);
        newsMoreVideoPnl.gameObject.SetActive(false);
        newsEducationPnl.gameObject.SetActive(false);

        if (IsReLoadCheckSavesed)
        {
            updateNewsCount();
            checkNewUIChildrenVideoARWord();
        }
        // Both run on every open, and each one waits for login on its own.
        CheckPopUIMessageList();
        
        CheckNewRegist();
    }
    protected override void _Close_()
    {

    }


    public void OnClickBTN(string type)
    {
        LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
        switch (type)
        {
            case "Infomation_BTN":
                // Zeroes the stored unread-news count, so the badge is hidden the next time
                // updateNewsCount runs.
                UIDataMgr.SetCheck("xxxx", "UINewsList", 0);
                UIManager.OpenUI("UINewsList");

                break;
            case "Share_BTN":
                this.OpenTaoBao();
                break;
            case "Sign_BTN":
                this.GetHttpSignMsgs();
                break;

            case "Setup_BTN":
                PopUIManager.PopUI("PopUIParentalControl", null);
                break;

            case "ChildrenVideo_BTN":
                // Stores the server's count for video type "1" as seen before opening, which keeps
                // newsVideoPnl off on the next badge refresh.
                SetMainVideoClassifyNewByType("1");
                UIManager.OpenUI("UIChildrenVideoClassify");
                break;

            case "ARWord_BTN":
                UIManager.OpenUI("UIARWordsClassify");
                break;

            case "MoreVideo_BTN":
                UIManager.OpenUI("UIMoreVideoClassify");
                break;

            case "ChildEducation_BTN":
                // Stores the server's childMessages value as seen; the badge shows while the
                // stored value differs from it. Nothing is stored before the home data has arrived.
                if (uiMainMsg != null)
                {
                    UIDataMgr.SetCheck("xxx", "UIChildEducation", uiMainMsg.data.childMessages);
                }
                UIManager.OpenUI("UIChildEducation");
                break;

            case "ToolTest_BTN":
                // Android only: calls a method on the current Unity activity through JNI; the
                // using blocks release the Java references.
                using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        currentActivity.Call("unityCallJavaTest", "cc");
                    }
                }
                break;

            case "ScanQR_BTN":
                // Opens the scanner only when the permission is already granted; otherwise it
                // shows a prompt and does nothing else.
                if (Utility.GUFunc.CheckPermission("camera"))
                {
                    UIManager.OpenUI("UIQRCodeScanner");
                }
                else
                {
                    MessageBox.ShowConfirm("请先开启摄像机权限！", string.Empty, null, null, "确定");
                }
               
                break;

        }
    }

    #region 最新消息
    public void updateNewsCount()
    {
        newsCountPnl.gameObject.SetActive(false);

        int count = GetUnCheckedNewsCount();

        // Zero or negative counts hide the badge; the text below is still set.
        newsCountPnl.gameObject.SetActive(count > 0);

        // Font shrinks with digit count: 7 gives size 28 and "7", 42 gives 25 and "42", 150 gives
        // 22 and "99+".
        if (count < 10)
        {
            newsCountTxt.fontSize = 28;
            newsCountTxt.text = count.ToString();
        }
        else if (count < 100)
        {
            newsCountTxt.fontSize = 25;
            newsCountTxt.text = count.ToString();
        }
        else
        {
            newsCountTxt.fontSize = 22;
            newsCountTxt.text = "99+";
        }

    }
    
    public static int GetUnCheckedNewsCount() {
        // The stored value under this key is the unread count itself: AddNewsCount raises it and
        // the news button sets it to 0.
        return UIDataMgr.GetCheck("xxxx", "UINewsList");
    }
    #endregion

    /// <summary>
    /// Reads the cached home reply, so uiMainMsg must be loaded before this is used.
    /// </summary>
    public static int chargeSaleType {
        get {
            return uiMainMsg.data.activityFlag;
        }
    }


    #region 提醒
    private void checkNewUIChildrenVideoARWord()
    {
        newsVideoPnl.gameObject.SetActive(false);
        newsARWordPnl.gameObject.SetActive(false);
        newsMoreVideoPnl.gameObject.SetActive(false);
        newsEducationPnl.gameObject.SetActive(false);

        // Starts a request whose callback recomputes the badges; the call after it recomputes them
        // right away from any reply already cached, for example by another instance.
        InitUIChildrenVideoARWordClassify();

        udpateNewChildrenVideoCount();
    }

    //请求数据
    private void InitUIChildrenVideoARWordClassify()
    {
        // Polls once a second until logged in; each retry calls this method again through Invoke.
        if (!UserInfo.IsLogin)
        {
            Invoke("InitUIChildrenVideoARWordClassify", 1f);
            return;
        }
        var task = new HttpTask("/api/1/app/home",
            delegate (string text, bool succ)
            {
                if (succ)
                {
                    // Assigned before the status check, so a reply with a failed status still
                    // replaces the cached one.
                    uiMainMsg = JsonUtility.FromJson<UIMainMsg>(text);


                    if (uiMainMsg.status == 0)
                    {
                        UserInfo.Gold = uiMainMsg.data.pay_balance;

                        udpateNewChildrenVideoCount();

                        FastChargePnl.UpdateSaleType();
                    }

                }
                else if (text.Contains("超时"))
                {
                    // Only a failure whose text contains the timeout message retries, immediately
                    // and without limit; other failures leave the badges as they were.
                    InitUIChildrenVideoARWordClassify();
                }


            });

        HttpMgr.AddTask(task);
    }

    // 现在也是主界面的提醒
    private void udpateNewChildrenVideoCount()
    {
        // Needs both a login and a cached reply; otherwise no badge changes.
        if (!UserInfo.IsLogin || uiMainMsg == null) {
            return;
        }

        // The AR-word badge shows if any category's stored seen count differs from its server
        // amount. For example, stored 5 and amount 7 shows it, and storing 7 through
        // SetARWordClassifyNewByCid clears it. One differing category is enough, so the loop stops
        // there.
        if (uiMainMsg.data.arwords != null) {
            // 判断是否有更新的AR认字
            foreach (var item in uiMainMsg.data.arwords)
            {
                int seenCount = UIDataMgr.GetCheck(item.cid, "UIARWordsClassify");                

                if (seenCount != item.amount)
                {
                    newsARWordPnl.gameObject.SetActive(true);
                    break;
                }
            }
        }

        if (uiMainMsg.data.video_supports != null)
        {
            // 判断是否有新视频
            foreach (var item in uiMainMsg.data.video_supports)
            {
                // Type "1" drives newsVideoPnl, while types "2" and "3" both drive
                // newsMoreVideoPnl, matching the two entries of UIMoreVideoClassify. Other types
                // are ignored. Badges are only switched on here.
                int seenCount = UIDataMgr.GetCheck(item.video_type, "MainVideoClassify");
                if (item.video_type == "1") // 少儿视频
                {
                    if (seenCount != item.amount)
                    {
                        newsVideoPnl.gameObject.SetActive(true);
                    }
                }
                else if (item.video_type == "2")  // 更多视频
                {
                    if (seenCount != item.amount)
                    {
                        newsMoreVideoPnl.gameObject.SetActive(true);
                    }
                }
                else if (item.video_type == "3")  // AR导读视频
                {
                    if (seenCount != item.amount)
                    {
                        newsMoreVideoPnl.gameObject.SetActive(true);
                    }
                }
            }
        }

        // A server count of 0 leaves the education badge as the caller set it; otherwise it shows
        // until ChildEducation_BTN stores this same value.
        if (uiMainMsg.data.childMessages != 0)
        {
            int seenCount = UIDataMgr.GetCheck("xxx", "UIChildEducation");
            newsEducationPnl.gameObject.SetActive(seenCount != uiMainMsg.data.childMessages);
        }


        
    }

    /// <summary>
    /// Before the home data has arrived (uiMainMsg null) the getters return false and the setters do
    /// nothing.
    /// </summary>
    public static bool GetARWordClassifyNewByCid(string cid)
    {
        // Only the first entry with a matching cid is compared.
        if (uiMainMsg != null && uiMainMsg.data.arwords != null)
        {
            foreach (var item in uiMainMsg.data.arwords)
            {
                if (item.cid == cid)
                {
                    return UIDataMgr.GetCheck(item.cid, "UIARWordsClassify") != item.amount;
                }
            }
        }

        return false;
    }

    public static void SetARWordClassifyNewByCid(string cid)
    {
        if (uiMainMsg != null && uiMainMsg.data.arwords != null)
        {
            foreach (var item in uiMainMsg.data.arwords)
            {
                if (item.cid == cid)
                {
                    // Every entry with a matching cid is stored, so with duplicates the last
                    // amount wins.
                    UIDataMgr.SetCheck(cid, "UIARWordsClassify", item.amount);
                }
            }
        }
    }

    public static bool GetVideoClassifyNewByCid(string cid)
    {
        if (uiMainMsg != null && uiMainMsg.data.videos != null)
        {
            foreach (var item in uiMainMsg.data.videos)
            {
                if (item.cid == cid)
                {
                    // Same rule as the AR-word helpers, but over data.videos under their own key
                    // namespace.
                    return UIDataMgr.GetCheck(item.cid, "UIChildrenVideoClassify") != item.amount;
                }
            }
        }

        return false;
    }

    public static void SetVideoClassifyNewByCid(string cid)
    {
        if (uiMainMsg != null && uiMainMsg.data.videos != null)
        {
            foreach (var item in uiMainMsg.data.videos)
            {
                if (item.cid == cid)
                {
                    UIDataMgr.SetCheck(cid, "UIChildrenVideoClassify", item.amount);
                }
            }
        }
    }


    public static bool GetMainVideoClassifyNewByType(string type)
    {
        if (uiMainMsg != null && uiMainMsg.data.video_supports != null)
        {
            foreach (var item in uiMainMsg.data.video_supports)
            {
                if (item.video_type == type)
                {
                    return UIDataMgr.GetCheck(item.video_type , "MainVideoClassify") != item.amount;
                }
            }
        }

        return false;
    }

    public static void SetMainVideoClassifyNewByType(string type)
    {
        if (uiMainMsg != null && uiMainMsg.data.video_supports != null)
        {
            foreach (var item in uiMainMsg.data.video_supports)
            {
                if (item.video_type == type)
                {
                    UIDataMgr.SetCheck(type, "MainVideoClassify", item.amount);
                }
            }
        }
    }

    public static bool GetChildEducationNew()
    {
        // Unlike the other helpers, this does not use the home data: it is new only while the
        // stored total equals 100, and SetChildEducationNew writes 1 by default.
        int childEducationVal = UIDataMgr.GetCheck("_total_", "UIChildEducation");
        return childEducationVal == 100;
    }
    public static void SetChildEducationNew(int _count = 1)
    {
        UIDataMgr.SetCheck("_total_", "UIChildEducation", _count);
    }

    #endregion


    public void AddNewsCount(int count = 1) {
        // Adds to the stored unread count, so 3 stored plus the default 1 gives 4, then redraws
        // the badge.
        int unreadCount = UIDataMgr.GetCheck("xxxx", "UINewsList");
        UIDataMgr.SetCheck("xxxx", "UINewsList", unreadCount + count);


        updateNewsCount();
    }


    #region Update版本更新
    VersionInfoMsg versionInfo;
    public GameObject newUpdateImg = null;

    private void CheckUpdate()
    {
        // With no version known yet, the badge is hidden and a request follows; with one, the
        // badge reflects the comparison and no request is sent.
        if (string.IsNullOrEmpty(versionInfo.data.version_code))
        {
            newUpdateImg.SetActive(false);
        }
        else
        {
            newUpdateImg.SetActive(GUFunc.CheckNewAppVersion(versionInfo.data.version_code));
        }

        if (!string.IsNullOrEmpty(versionInfo.data.version_code))
        {
            return;
        }

        var task = new HttpTask("/api/0/version/app",
            delegate (string text, bool succ)
            {
                if (succ)
                {
                    versionInfo = JsonUtility.FromJson<VersionInfoMsg>(text);

                    // The badge turns on only for a newer version; a forced version also shows the
                    // blocking update box.
                    if (versionInfo.status == 0 && GUFunc.CheckNewAppVersion(versionInfo.data.version_code))
                    {
                        newUpdateImg.SetActive(true);

                        if (versionInfo.data.forceVer)
                        {
                            ForceUpdateVerBox.Show(versionInfo);
                        }
                    }

                    // The loading panel is hidden here on success only; the failure branch shows
                    // the text instead.
                    LoadingPanel.Show(gameObject.name, false);
                }
                else
                {
                    MessageBox.ShowOnlyText(text);
                }


            });

        HttpMgr.AddTask(task);
    }
    #endregion

    #region 业务--开关  新年模式
    public static bool IsEnableChargeVIP
    {
        get
        {
            // Null or empty gives false, "0" gives false, and any other value gives true; this
            // needs uiMainMsg loaded.
            if (string.IsNullOrEmpty(uiMainMsg.data.func_vip))
            {
                return false;
            }
            return uiMainMsg.data.func_vip != "0";
        }
    }
   
    #endregion

    #region 新用户务弹框
    private void CheckNewRegist()
    {
        // Polls every 0.2 s until logged in. Unlike CheckPopUIMessageList, this has no once-only
        // flag, so each _Open_ sends a new request.
        if (!UserInfo.IsLogin)
        {
            Invoke("CheckNewRegist", 0.2f);
            return;
        }
        HttpTask task = new HttpTask("/api/1/activity/app/newRegist", delegate (string text, bool succ)
        {
            if (succ)
            {
                CheckNewRegistMsg msg = JsonUtility.FromJson<CheckNewRegistMsg>(text);
                if (msg.status == 0 && msg.data.giveCoin > 0)
                {
                    // The reward is added to the local balance as well as shown in a notice; a
                    // zero or negative giveCoin does neither.
                    UserInfo.Balance += msg.data.giveCoin;
                    PopUIManager.PopUI("PopUINoticeboard", new string[] { string.Format("欢迎加入蛋计划大家庭，\n作为新用户，您获得了{0}龙币！", msg.data.giveCoin) });
                }
            }
        });

        task.RequestHttps = true;
        HttpMgr.AddTask(task);
    }
    #endregion

    #region 联播弹框列表
    bool isCheckPopUIMessageList = false;
    private void CheckPopUIMessageList()
    {
        // Shows the next queued popup on every call, including the login retries, before the
        // once-only check.
        PopEffectMessageMgr.PopNext();

        if (isCheckPopUIMessageList)
        {
            return;
        }
        if (!UserInfo.IsLogin)
        {
            Invoke("CheckPopUIMessageList", 1f);
            return;
        }
        // Set before the reply arrives so that opens during the request do not send it again. It
        // is cleared on a failed request or a non-zero status, so a later open retries. A
        // successful empty list keeps it set.
        isCheckPopUIMessageList = true;

        var task = new HttpTask("/api/1/message/app/popupMessageList",
            delegate (string text, bool succ)
            {
                if (succ)
                {
                    PopMessageListMsg msg = JsonUtility.FromJson<PopMessageListMsg>(text);

                    if (msg.status == 0)
                    {
                        if (msg.data.Count > 0)
                        {
                            PopEffectMessageMgr.AddPopUI(msg);
                        }
                    }
                    else
                    {
                        isCheckPopUIMessageList = false;
                    }
                }
                else
                {
                    isCheckPopUIMessageList = false;
                }
            });

        HttpMgr.AddTask(task);
    }
    #endregion

    #region 签到
    private void GetHttpSignMsgs()
    {
        // The loading panel is hidden at the start of the callback, on success and failure alike.
        LoadingPanel.Show(this.gameObject.name, true);
        var task = new HttpTask("/api/1/activity/app/goSign",
            delegate (string text, bool succ)
            {
                LoadingPanel.Show(this.gameObject.name, false);

                if (succ)
                {
                    SigninMsg msg = JsonUtility.FromJson<SigninMsg>(text);

                    if (msg.status == 0)
                    {
                        // The parsed reply is passed to the popup as its parameter.
                        PopUIManager.PopUI("PopUISignin", msg);
                    }
                    else
                    {
                        MessageBox.ShowConfirm(msg.msg, string.Empty, null, null, "确定");
                    }
                }
                else
                {
                    MessageBox.ShowOnlyText(text);
                }


            });

        HttpMgr.AddTask(task);
    }
    #endregion

    #region 
    private void OpenTaoBao()
    {

        // Android only: asks the current activity whether the shop app is installed and, if so,
        // has the activity open the shop page in it; otherwise the same address opens through
        // Application.OpenURL.
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                string url = "http://shop.m.taobao.com/shop/shop_index.htm?shop_id=123456789";
                
                if (currentActivity.Call<bool>("isTaoBaoAppInstalled"))
                {
                    currentActivity.Call("openTaobao", url, "com.taobao.android.shop.activity.ShopHomePageActivity");
                }
                else
                {
                    Application.OpenURL(url);
                }
            }
        }
    }

    #endregion
}
