/*
 * Each job is driven through the started scene as a person or the phone would drive it: taps and
 * typing, back presses, native messages, waits on scene time, and seed edits that start a server
 * of the test's own. Start resets static state the scripts keep, so every start behaves like a new
 * launch. Relaunch disposes the scene but keeps the data folder, so saved accounts and seen marks
 * carry over. Helpers read the screen stack by reflection, find pop-ups among active objects, and
 * poll the carousel. The assertions check what a person sees, the native calls written to the
 * captured log, files in the data folder and the server's records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs J1-J13 (start-up, push, version, home, bonus, sign-in) from the start, on the game server stand-in.</summary>
[Collection("Host")]
public class StartupHomeJobsTests : SceneTest
{
    /// <summary>Starts the app on the data folder, as a new process would (the scripts' statics fresh), on its own server or the given one.</summary>
    void Start(GameServer.Server server = null)
    {
        // These statics outlive a scene within the test process; without this reset, a pop-up
        // queue, push id or home message left by an earlier test would leak into this start.
        PopEffectMessageMgr.IsPoping = false;
        PopEffectMessageMgr.popDataItems.Clear();
        Main.ReGetui = true;
        UserInfo.GetuiCID = string.Empty;
        UIMain.IsReLoadCheckSavesed = false;
        UIMain.uiMainMsg = null;
        // A null url makes the scene start a server of its own; a server built by Server(...) is
        // passed by its Url.
        StartScene(server == null ? null : server.Url);
    }

    /// <summary>
    /// Restarts the app on the same data folder, the phone offline until the login screen is up, then online: the
    /// auto-login retries after autoLoginSpace. (Online at once, a local server can answer before UIMain's UILogin
    /// has loaded, which then stays on top: see the note.) Returns what the launch showed.
    /// </summary>
    string Relaunch()
    {
        // Disposing only the scene ends the app while the data folder stays, so the next start
        // reads back what the last run saved.
        scene.Dispose();
        Host.InternetReachability = NetworkReachability.NotReachable;
        Start();
        // This is captured while still offline, so it is the login screen the launch put up,
        // before the auto-login retry.
        string launch = Show();
        Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Waiting autoLoginSpace lets the retry fire now that the phone is online; Settle then
        // lets its requests finish.
        scene.Wait(UserInfo.autoLoginSpace);
        scene.Settle();
        return launch;
    }

    /// <summary>The same account logs in on another phone: the server drops this app's token.</summary>
    void LoginElsewhere(string account)
    {
        // Posts a login straight to the server, outside the app, with an empty token, so the app's
        // own token goes stale. Result blocks until the answer comes, and EnsureSuccessStatusCode
        // fails the test if the post is refused.
        using (var http = new HttpClient())
            http.PostAsync(scene.Server.Url + "/api/0/auth/app/login", new FormUrlEncodedContent(new Dictionary<string, string>
                { ["access_token"] = "", ["login_name"] = account, ["password"] = "123456" })).Result.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Delivers text to the named object's method as the native side would, then settles, so any
    /// request the message starts has finished before the test goes on.
    /// </summary>
    void Native(string obj, string method, string text)
    {
        Host.UnitySendMessage(obj, method, text);
        scene.Settle();
    }

    /// <summary>
    /// The panel is resolved on each read, so it still finds the live object after a relaunch has
    /// built new ones.
    /// </summary>
    static FastChargePnl Coins { get { return Commands.Resolve("FastChargePnl").GetComponent<FastChargePnl>(); } }

    static string Gold { get { return Coins.txtGold.text; } }

    /// <summary>
    /// Matches the plain name or the "(Clone)" name of an instantiated prefab; the g check skips
    /// destroyed objects, and only objects active in the hierarchy count.
    /// </summary>
    static bool Shown(string name) { return Host.AllGameObjects.Any(g => g && g.activeInHierarchy && (g.name == name || g.name == name + "(Clone)")); }

    static bool Active(Component c) { return c.gameObject.activeInHierarchy; }

    static string Stack()
    {
        // lsOpenedUIs is private, so it is read by reflection; names are joined in list order,
        // e.g. "UIMain,UILogin" when the login screen sits over home.
        var list = (IList)typeof(UIManager).GetField("lsOpenedUIs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(UIManager.Self);
        return string.Join(",", list.Cast<UIBase>().Select(u => u.name));
    }

    /// <summary>Waits for the carousel's next pop-up; its title and whether its link button shows, then closes it. Null: none came.</summary>
    string NextPopUp(bool close = true)
    {
        PopUIMessageList pop = null;
        // Polls at most 30 times, half a second apart, so a pop-up has 15 seconds of scene time to
        // appear before null is returned.
        for (int i = 0; i < 30 && !pop; i++)
        {
            scene.Wait(0.5f);
            // The p => p test uses Unity's bool conversion to drop objects that carry no
            // PopUIMessageList.
            pop = Host.AllGameObjects.Where(g => g && g.activeInHierarchy).Select(g => g.GetComponent<PopUIMessageList>()).FirstOrDefault(p => p);
        }
        if (!pop) return null;
        // The shown message is the slot whose panel is active; First throws if none is.
        PopMsgUIData ui = pop.uiPositions.First(u => u.pnl.activeSelf);
        string seen = ui.title.text + (ui.linkObj.activeSelf ? " [link]" : string.Empty);
        if (close)
        {
            // The half-second wait lets the carousel move on before the next call polls.
            pop.Close();
            scene.Wait(0.5f);
        }
        return seen;
    }

    static string Getui(string type, string data)
    {
        // Push messages carry the cid "Getui"; PushedMessagesWaitForLoginAndOnlyFlaggedOnesPopUp
        // shows that a message with another cid does not pop up.
        return JsonUtility.ToJson(new JaveMsg { id = "1", cid = "Getui", type = type, data = data });
    }

    // ---- one test a job ----

    [Fact]
    public void J1_BootShowsLoginOverHomeAndMakesTheDataFolders()
    {
        Start();

        // The order shows that the login screen was opened over home, not in its place.
        Assert.Equal("UIMain,UILogin", Stack());
        Assert.StartsWith("== UILogin", Show());
        foreach (string dir in new[] { "UIDatas", "Images", "Medias/Videos", "Medias/Audios", "Zips" })
            Assert.True(Directory.Exists(Path.Combine(data, dir)), dir);
    }

    [Fact]
    public void J2_TheSavedPhoneAccountLogsInAgainAfterARestart()
    {
        Start();
        Login("13800000001");
        Assert.Equal("UIMain", Top);

        // The launch shows the login screen with the saved account filled in; the retried
        // auto-login then brings home up.
        string launch = Relaunch();

        Assert.StartsWith("== UILogin", launch);
        Assert.Contains("PhoneNumber_InputField [input]: 13800000001", launch);
        Assert.Equal("UIMain", Top);
        Assert.Equal("50", Gold);
        Assert.True(UserInfo.IsSchoolAccount);
    }

    [Fact]
    public void J3_ASavedWeChatAccountLogsInAgainAfterARestart()
    {
        // What a WeChat login left (the phone stand-in has no WeChat app to log in with).
        Start();
        UserInfo.Self.AccountType = "WX";
        UserInfo.Self.AccountValue = "wx_openid_demo";
        // Runs one frame with this record set before Relaunch disposes the scene.
        scene.Frame();

        Relaunch();

        Assert.Equal("UIMain", Top);
        Assert.Equal("5", Gold);
        Assert.Equal("13800000003", UserInfo.Self.PhoneNumber);
        // A WeChat login leaves no last phone account behind.
        Assert.Equal(string.Empty, UserInfo.LastLoginAccount);
    }

    [Fact]
    public void J4_ALoginElsewhereSendsTheNextRequestBackToLogin()
    {
        Start();
        Login("13800000001");
        LoginElsewhere("13800000001");

        // The next request after the token went stale is the sign-in button's; it sends the app
        // back to login instead of opening the pop-up.
        Tap("UIMain", "OnClickBTN", "Sign_BTN");

        Assert.Equal("UILogin", Top);
        Assert.Contains("-- dialog: 您的账号在另一地方被登录 [确定]", Show());
        Assert.False(LoadingPanel.IsShow());
        Assert.False(Shown("PopUISignin"));
    }

    [Fact]
    public void J5_PushRegistersItsClientIdAndAPushedMessageCountsAndPopsUp()
    {
        Start();
        // The cid message's data is "client id,mac", split at the comma; both parts are checked
        // after the login.
        Native("Main", "ReceiveMessage", Getui("cid", "cid-abc123,02:00:00:00:00:01"));
        Login("13800000001");
        scene.Wait(2);
        Assert.Equal("cid-abc123", UserInfo.GetuiCID);
        Assert.Equal("02:00:00:00:00:01", AppConfig.MacAddress);

        Native("Main", "ReceiveMessage", Getui("show", "您有一条新消息"));
        Assert.Contains("-- toast: 您有一条新消息", Show());
        Native("Main", "ReceiveMessage", Getui("data", "{\"title\":\"园所通知\",\"summary\":\"明天放假\",\"popupFlag\":\"1\",\"popupStyle\":\"1\",\"cid\":\"77\"}"));

        // The flagged message adds one to the news badge and joins the carousel after the server's
        // two messages.
        Assert.Contains("newsCountPnl/newsCountTxt: 1", Show());
        Assert.Equal(new[] { "欢迎", "春季活动 [link]", "园所通知" }, new[] { NextPopUp(), NextPopUp(), NextPopUp() });
        // The news count is saved per account in a file named account + "UINewsList" under
        // UIDatas, as a key=value line whose value is 1 here.
        Assert.Equal("1", File.ReadAllText(Path.Combine(data, "UIDatas", "13800000001UINewsList")).Trim().Split('=')[1]);
    }

    [Fact]
    public void J6_UsageTimeIsReportedEveryTenMinutesOnlyWhileLoggedIn()
    {
        Start();
        // 601 seconds pass before login and the server still shows 0 minutes, so time before login
        // is never reported.
        scene.Wait(601);
        Login("13800000001");
        Assert.Equal(0, scene.Server.Minutes("13800000001"));

        // Ten more minutes logged in bring one report of 10 minutes.
        scene.Wait(600);

        Assert.Equal(10, scene.Server.Minutes("13800000001"));
    }

    [Fact]
    public void J7_ThePopUpCarouselShowsTheServersMessagesInTurnAndOpensTheLink()
    {
        Start();
        Login("13800000001");

        Assert.Equal("欢迎", NextPopUp());
        Assert.Equal("春季活动 [link]", NextPopUp(close: false));
        Assert.Contains("uiPositions", Show());
        Tap("PopUIMessageList", "OnLink");

        // The native call goes to the log because the console is redirected there; the URL is the
        // server's file for the second message.
        Assert.Contains("[Android] OpenWebView(\"" + scene.Server.Url + "/files/img/pop2.png\", \"", log.ToString());

        // A style with no animation in the scene (it has three) pops without one, and the next still comes.
        Tap("PopUIMessageList", "Close");
        // popupStyle 4 is the style with no animation in the scene; the style-1 message after it
        // checks that the carousel keeps going.
        Native("Main", "ReceiveMessage", Getui("data", "{\"title\":\"新通知\",\"popupFlag\":\"1\",\"popupStyle\":\"4\",\"cid\":\"9\"}"));
        Native("Main", "ReceiveMessage", Getui("data", "{\"title\":\"园所通知\",\"popupFlag\":\"1\",\"popupStyle\":\"1\",\"cid\":\"10\"}"));
        Assert.Equal(new[] { "新通知", "园所通知" }, new[] { NextPopUp(), NextPopUp() });
    }

    [Fact]
    public void J8_AForcedUpdateDownloadsAndInstallsAndItsCancelQuits()
    {
        // The seed's force_ver flag is edited to true, so the version check at start puts up the
        // forced update box.
        Start(Server("\"force_ver\": false", "\"force_ver\": true"));
        Assert.Contains("rtMsgBox/txtInfo: 发现新版本，请更新到<color=#FFFF00FF>1.0.1</color>", Show());
        Assert.True(Main.Self.uiMain.newUpdateImg.activeSelf);

        Tap("ForceUpdateVerBox", "OnConfirm");
        // The download is saved at the path the app derives from the version code; the install
        // call passes that path to the native side.
        string apk = Utility.GUFunc.GetApkPathByVersionCode("1.0.1");
        Assert.True(File.Exists(apk));
        Assert.Contains("[Android] InstallApp(\"CommonLibary\", \"" + apk + "\")", log.ToString());
        Assert.Contains("rtMsgBox/txtPro: 100%", Show());
        Host.InternetReachability = NetworkReachability.NotReachable; // the settings' own check fails: Update then does nothing
        Open("UISetup");
        Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.Equal("UISetup", Top);
        // With the settings check failed, the update button puts up no dialog.
        Assert.DoesNotContain("-- dialog", Tap("UISetup", "OnClickBTN", "Update_BTN"));
        scene.Wait(2); // the check's toast goes

        // Cancel on a forced update requests a quit, both in Unity and through the native side.
        Tap("ForceUpdateVerBox", "OnCancel");
        Assert.True(Host.QuitRequested);
        Assert.Contains("[Android] UnityCallQuit()", log.ToString());
    }

    [Theory]
    [InlineData(49, true)]
    [InlineData(50, false)]
    public void J9_LessThan50MBFreeIsWarnedOnceLoggedIn(long freeMB, bool warned)
    {
        // FreeStorage is in bytes: 49 × 1048576 = 51380224 is under 50 MB and is warned, while
        // exactly 50 MB is not, so the limit is a strict less-than.
        AndroidDevice.FreeStorage = freeMB * 1048576;
        Start();
        // No warning before login, whatever the free space.
        Assert.DoesNotContain("储存空间", Show());

        Login("13800000001");

        Assert.Equal(warned, Show().Contains("-- dialog: 您当前的储存空间不足，可能影响使用！"));
    }

    [Fact]
    public void J10_TwoBackPressesWithinASecondQuit()
    {
        Start();
        // pnlQuitTmp is the "press again to quit" hint under AppQuitPanel.
        GameObject hint = Commands.Resolve("AppQuitPanel").transform.Find("pnlQuitTmp").gameObject;
        Host.PressBack();
        scene.Frame();
        Assert.True(hint.activeSelf);
        // After 1.2 seconds the hint is gone, so the window is under that.
        scene.Wait(1.2f);
        Assert.False(hint.activeSelf);

        Host.PressBack();
        // The second press comes 0.8 seconds after the first, inside the window, so it quits.
        scene.Wait(0.8f);
        Host.PressBack();
        scene.Frame();

        Assert.True(Host.QuitRequested);
        Assert.Contains("[Android] UnityCallQuit()", log.ToString());
        // Quitting is only requested, so the login screen stays on top.
        Assert.Equal("UILogin", Top);
    }

    [Fact]
    public void J11_HomeShowsTheBalanceAndBadgesAndAScreenOpenedClearsItsOwn()
    {
        Start();
        Login("13800000001");
        UIMain home = Main.Self.uiMain;
        Assert.Equal("50", Gold);
        // An account that has opened nothing yet sees all four new-content badges.
        Assert.True(Active(home.newsVideoPnl) && Active(home.newsARWordPnl) && Active(home.newsMoreVideoPnl) && Active(home.newsEducationPnl));
        Assert.False(Active(home.newsCountPnl));
        Assert.False(Coins.saleObj.activeSelf);

        Tap("UIMain", "OnClickBTN", "ChildrenVideo_BTN");
        Assert.Equal("UIChildrenVideoClassify", Top);
        Back();
        Tap("UIMain", "OnClickBTN", "ChildEducation_BTN");
        Assert.Equal("UIChildEducation", Top);
        Back();

        // Only the two screens opened lost their badges; the other two stay.
        Assert.False(Active(home.newsVideoPnl) || Active(home.newsEducationPnl));
        Assert.True(Active(home.newsARWordPnl) && Active(home.newsMoreVideoPnl));
    }

    [Fact]
    public void J12_ANewUserGetsTheBonusNoticeOnce()
    {
        Start();
        Login("13800000002");
        // Carriage returns are dropped so the match holds on either line ending; .+ spans the app
        // name in the text.
        Assert.Matches("\\[MainPanel\\]/scrollText: 欢迎加入.+大家庭，\n作为新用户，您获得了20龙币！", Show().Replace("\r", ""));
        Assert.Equal("20", Gold);

        Tap("PopUINoticeboard", "OnSure");
        Assert.False(Shown("PopUINoticeboard"));
        UIManager.OpenUI("UILogin");
        scene.Settle();
        // Logging in again shows no notice and pays no second bonus.
        Login("13800000002");

        Assert.False(Shown("PopUINoticeboard"));
        Assert.Equal("20", Gold);
    }

    [Fact]
    public void J13_DailySignInStampsEachDayAndTheThirdInARowPaysTheStreak()
    {
        Start();
        var day = new DateTime(2024, 5, 1, 9, 0, 0);
        // The server clock reads day through a closure, so moving day forward at the end of each
        // pass moves the server's date for the next sign-in.
        scene.Server.Clock = () => day;
        Login("13800000001");
        Transform panel = null;
        for (int d = 1; d <= 3; d++)
        {
            Tap("UIMain", "OnClickBTN", "Sign_BTN");
            panel = Commands.Resolve("PopUISignin/[MainPanel]").transform;
            Assert.Contains("[MainPanel]/descTxt: 连续签到3天，可获得5龙币！", Show());
            Assert.True(panel.Find("ItemPanel1/Item" + d + "/Btn").gameObject.activeSelf);
            Tap("PopUISignin/Item" + d + "/Btn");
            // Days 1 and 2 only stamp; day 3 pays the streak. Gold goes from 50 to 55, so a plain
            // sign-in adds no coins.
            Assert.Contains(d < 3 ? "-- dialog: 签到成功" : "-- dialog: 连续签到3天，获得5龙币！", Show());
            Assert.True(panel.Find("ItemPanel1/Item" + d + "/Image").gameObject.activeSelf);
            Tap("MessageBox", "OnConfirm");
            if (d == 1)
            {
                // A second tap on the same day, here on the next day's item, is refused as already
                // signed.
                Tap("PopUISignin/Item2/Btn");
                Assert.Contains("-- dialog: 今日已签到！", Show());
                Tap("MessageBox", "OnConfirm");
            }
            Tap("PopUISignin/[Close]");
            day = day.AddDays(1);
        }

        // With the seed's three-day streak, the fourth item is hidden.
        Assert.False(panel.Find("ItemPanel1/Item4").gameObject.activeSelf);
        Assert.Equal("55", Gold);
    }

    // ---- the rules the jobs rest on ----

    [Theory]
    [InlineData(null, null, "13800000001", "123456", "UIMain", null)]
    [InlineData("Phone", "13800000001", null, "654321", "UILogin", "-- toast: 账号或密码错误")]
    [InlineData("Email", "parent@example.com", null, "123456", "UIBindPhone", null)]
    [InlineData("WX", "wx_unknown", null, null, "UIBindPhone", null)]
    public void AutoLoginTakesAnOldRecordAndEndsWhereTheServersAnswerLeadsIt(string type, string value, string phone, string password, string top, string seen)
    {
        Start();
        // Each row plants an old login record. In the first row only phone and password are set,
        // and the account type comes back as "Phone". A wrong password returns to login with a
        // toast and the account filled in. An email or an unknown WeChat id goes to phone binding.
        if (type != null) UserInfo.Self.AccountType = type;
        if (value != null) UserInfo.Self.AccountValue = value;
        if (phone != null) UserInfo.Self.PhoneNumber = phone;
        if (password != null) UserInfo.Self.PassWord = password;
        scene.Frame();

        Relaunch();

        Assert.Equal(top, Top);
        if (seen != null) Assert.Contains(seen, Show());
        if (type == null) Assert.Equal("Phone", UserInfo.Self.AccountType);
        if (top == "UILogin") Assert.Contains("PhoneNumber_InputField [input]: " + value, Show());
    }

    [Fact]
    public void PushedMessagesWaitForLoginAndOnlyFlaggedOnesPopUp()
    {
        Start();
        Native("Main", "ReceiveMessage", Getui("cid", "cid-1,02:00:00:00:00:02"));
        // This message arrives before login; after login it pops first, ahead of the server's two.
        Native("Main", "ReceiveMessage", Getui("data", "{\"title\":\"早到的消息\",\"popupFlag\":\"1\",\"cid\":\"5\"}"));
        Login("13800000001");
        Assert.Equal(new[] { "早到的消息", "欢迎", "春季活动 [link]" }, new[] { NextPopUp(), NextPopUp(), NextPopUp() });

        // Neither of these pops: one has popupFlag 0, and the other has a cid other than "Getui".
        Native("Main", "ReceiveMessage", Getui("data", "{\"title\":\"普通消息\",\"popupFlag\":\"0\"}"));
        Native("Main", "ReceiveMessage", JsonUtility.ToJson(new JaveMsg { cid = "Other", type = "data", data = "{\"title\":\"别家\",\"popupFlag\":\"1\"}" }));

        Assert.Null(NextPopUp());
        Assert.Contains("newsCountPnl/newsCountTxt: 1", Show());
    }

    [Fact]
    public void TheCarouselWaitsForTheHomeScreenAndOpensOnlyHttpLinks()
    {
        Start();
        Native("Main", "ReceiveMessage", Getui("cid", "cid-2,02:00:00:00:00:03"));
        Login("13800000001");
        NextPopUp();
        NextPopUp();
        // The stale token sends the sign-in tap back to login; after the dialog is confirmed, a
        // pushed message waits and does not pop.
        LoginElsewhere("13800000001");
        Tap("UIMain", "OnClickBTN", "Sign_BTN");
        Tap("MessageBox", "OnConfirm");
        Native("Main", "ReceiveMessage", Getui("data", "{\"title\":\"活动\",\"popupFlag\":\"1\",\"link\":\"www.example.com/a\"}"));
        Assert.Null(NextPopUp());

        // After the login it pops. Its link has no http scheme, so OnLink opens no web view.
        Login("13800000001");
        Assert.Equal("活动 [link]", NextPopUp(close: false));
        Tap("PopUIMessageList", "OnLink");

        Assert.DoesNotContain("OpenWebView", log.ToString());
    }

    [Theory]
    [InlineData("1.0.1", true, "-- dialog: 已下载新版本，是否安装？ [确定] [取消]")]
    [InlineData("1.0.0", false, "-- dialog: 已是最新版本 [确定]")]
    public void AnOptionalUpdateIsFlaggedAndFetchedFromSettings(string versionCode, bool flagged, string dialog)
    {
        // Only the seed's version_code is edited: 1.0.1 flags an update at start, while 1.0.0 gets
        // the already-latest dialog from settings.
        Start(Server("\"version_code\": \"1.0.1\"", "\"version_code\": \"" + versionCode + "\""));
        Assert.Equal(flagged, Main.Self.uiMain.newUpdateImg.activeSelf);
        // An optional update puts up no update box at start; the flag on home is its only sign.
        Assert.DoesNotContain("-- update box", Show());
        Login("13800000001");
        UIManager.OpenUI("UISetup");
        scene.Settle();

        Tap("UISetup", "OnClickBTN", "Update_BTN");

        Assert.Contains(dialog, Show());
        if (!flagged) return;
        Tap("MessageBox", "OnConfirm");
        Assert.Contains("[Android] InstallApp(\"CommonLibary\", \"" + Utility.GUFunc.GetApkPathByVersionCode("1.0.1") + "\")", log.ToString());
    }

    [Fact]
    public void ABackThatLeavesAScreenDoesNotCountTowardsQuitting()
    {
        Start();
        Login("13800000001");
        UIManager.OpenUI("UIGoldInstruction");
        scene.Settle();
        GameObject hint = Commands.Resolve("AppQuitPanel").transform.Find("pnlQuitTmp").gameObject;

        // A back press that closes a screen returns to home, and the quit hint stays hidden.
        Host.PressBack();
        scene.Wait(0.3f);
        Assert.Equal("UIMain", Top);
        Assert.False(hint.activeSelf);
        // Only a back press on home itself shows the hint, and it does not quit.
        Host.PressBack();
        scene.Frame();

        Assert.True(hint.activeSelf);
        Assert.False(Host.QuitRequested);
    }

    [Theory]
    [InlineData(7, "7", 28)]
    [InlineData(42, "42", 25)]
    [InlineData(150, "99+", 22)]
    public void TheNewsBadgeShrinksWithItsCountAndTheNewsButtonClearsIt(int count, string text, int size)
    {
        Start();
        Login("13800000001");
        UIMain home = Main.Self.uiMain;

        // Rows: 7 shows "7" at size 28, 42 shows "42" at 25, and 150 shows "99+" at 22, so the
        // font shrinks as the text grows.
        home.AddNewsCount(count);
        Assert.Equal(text, home.newsCountTxt.text);
        Assert.Equal(size, home.newsCountTxt.fontSize);

        Tap("UIMain", "OnClickBTN", "Infomation_BTN");
        Assert.Equal("UINewsList", Top);
        Back();
        Assert.False(Active(home.newsCountPnl));
    }

    [Fact]
    public void J52_SeenMarksAreKeptPerAccountAcrossARestart()
    {
        Start();
        Login("13800000001");
        Tap("UIMain", "OnClickBTN", "ChildrenVideo_BTN");
        Back();
        // The two-second wait runs before the relaunch, so the seen mark is saved to the data
        // folder first.
        scene.Wait(2);

        Relaunch();
        Assert.False(Active(Main.Self.uiMain.newsVideoPnl));
        UIManager.OpenUI("UILogin");
        scene.Settle();
        Login("13800000002");

        // The second account has its own marks, so its video badge still shows.
        Assert.True(Active(Main.Self.uiMain.newsVideoPnl));
    }

    [Theory]
    [InlineData(0, false, false, 0)]
    [InlineData(4, true, false, 4)]
    [InlineData(7, true, true, 7)]
    public void TheSignInPopUpLaysOutTheStreaksDays(int days, bool row1, bool row2, int shown)
    {
        // The seed's sign_days is set to the row's value. 0 hides both rows and leaves the text
        // empty, 4 fills the first row, and 7 fills both.
        Start(Server("\"sign_days\": 3", "\"sign_days\": " + days));
        Login("13800000001");

        Tap("UIMain", "OnClickBTN", "Sign_BTN");

        Transform panel = Commands.Resolve("PopUISignin/[MainPanel]").transform;
        Assert.Equal(row1, panel.Find("ItemPanel1").gameObject.activeSelf);
        Assert.Equal(row2, panel.Find("ItemPanel2").gameObject.activeSelf);
        // Items 1–4 sit in ItemPanel1 and items 5–7 in ItemPanel2; activeInHierarchy leaves out
        // items in a hidden row.
        Assert.Equal(shown, Enumerable.Range(1, 7).Count(i => panel.Find("ItemPanel" + (i <= 4 ? 1 : 2) + "/Item" + i).gameObject.activeInHierarchy));
        Assert.Equal(days > 0 ? "连续签到" + days + "天，可获得5龙币！" : string.Empty, panel.Find("descTxt").GetComponent<Text>().text);
    }
}
