/*
 * Drives the app through text commands given to Run (tap, type, open, set, pull, back) and checks
 * what results: the top screen, the message box text, toasts, the user's balance, row contents,
 * and the log of calls the scripts make to the phone. Start boots the scene, optionally on a
 * server whose JSON seed a lambda edits, and logs in by typing into the login screen; a null user
 * stays logged out. Device behaviour is steered through static settings such as
 * Host.InternetReachability, AndroidDevice.QRCodeText and AndroidDevice.AlbumFolder. For that
 * reason the class sits in the Host collection, whose tests xUnit never runs in parallel with each
 * other. Several checks read the log as text, counting or cutting out the calls the scripts made.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs J39–J48 (AR words, news, school messages, parenting articles), run with the start's taps
/// on the scene and prefabs it builds and the game server stand-in.
/// </summary>
[Collection("Host")]
public class ARNewsJobsTests : SceneTest
{
    /// <summary>Starts the app (on a server whose seed the edit changes, if any) and logs the user in with the start's taps.</summary>
    void Start(string user = "13800000001", Action<JObject> seed = null, RuntimePlatform platform = RuntimePlatform.Android)
    {
        string url = null;
        if (seed != null)
            url = Server(text => { JObject s = JObject.Parse(text); seed(s); return s.ToString(); }).Url;
        StartScene(url, platform);
        // A null user skips the login taps, which the logged-out cases of J46 and J47 rely on.
        // Every account logs in with the same password.
        if (user != null)
            Run("type UILogin PhoneNumber_InputField " + user, "type UILogin Password_InputField 123456", "tap UILogin OnLogin");
    }

    /// <summary>
    /// This is the server made for a seed when own is set, otherwise the scene's server. Every URL
    /// the tests compare is built from it.
    /// </summary>
    string Url { get { return own != null ? own.Url : scene.Server.Url; } }

    static bool Shown(string path) { return Commands.Resolve(path).activeInHierarchy; }
    static string Text(string path) { return Find<Text>(path).text; }

    static string Dialog
    {
        // Null whenever the message box panel is hidden, so asserting a null Dialog checks that no
        // message box is up; otherwise this is the box's info text.
        get { return MessageBox.Self.rtMsgBoxPnl.gameObject.activeInHierarchy ? MessageBox.Self.txtInfo.text : null; }
    }

    /// <summary>The word names a row of the word list shows.</summary>
    static string[] WordRow(int row)
    {
        // Only name labels that are still active count. A row holding fewer words than it has
        // labels gives a shorter array, as the two-word row in J44 shows.
        var item = Find<UIARWordsListItem>("UIARWordsList/scrollView/" + row);
        return item.names.Where(n => n.gameObject.activeInHierarchy).Select(n => n.text).ToArray();
    }

    /// <summary>The app is closed and started again on the same data folder; it logs in again by itself.</summary>
    void Restart()
    {
        // The old scene is disposed before Host is reset and a new scene is started with no server
        // URL. J40 sets the reachability before calling this and expects the restarted app not to
        // be logged in.
        scene.Dispose();
        Host.Reset();
        StartScene();
    }

    /// <summary>The user drags the list past its end (pull up for the next page).</summary>
    static void PullUp(string path)
    {
        // The content is pushed far past the list's end, then onValueChanged is fired by hand,
        // because the ScrollRect here never raises its event when content moves.
        ScrollRect sr = Commands.Resolve(path).GetComponent<ScrollRect>();
        sr.content.anchoredPosition = new Vector2(0, 100000);
        sr.onValueChanged.Invoke(Vector2.zero);
    }

    static UINewsListItem NewsRow(int i) { return Find<UINewsListItem>("UINewsList/scrollView/" + i); }

    /// <summary>How many times the log holds s.</summary>
    int Count(string s)
    {
        // Occurrences may overlap, because the search resumes one character after each match:
        // counting "aa" in "aaa" gives 2.
        string t = log.ToString();
        int n = 0;
        for (int i = t.IndexOf(s); i >= 0; i = t.IndexOf(s, i + 1)) n++;
        return n;
    }

    /// <summary>ARWordModule's open arguments for word id, as the server gives them.</summary>
    string Word(string id) { return Url + "/files/arw/" + id + ".zip " + Url + "/files/img/w" + id + ".png"; }

    /// <summary>Whether the background music playing is the scene's track i.</summary>
    static bool Playing(int i)
    {
        GameObject player = Commands.Resolve("LocalAudioPlayer");
        // Single throws unless exactly one looping source under the player is active and playing,
        // so a second looping track also fails the check. Inactive children are skipped because of
        // the false argument.
        return player.GetComponentsInChildren<AudioSource>(false).Single(a => a.loop && a.isPlaying).clip == player.GetComponent<LocalAudioPlayer>().ACBGs[i];
    }

    // ---- J39 AR categories ----

    [Fact]
    public void J39_ACategoryTappedOpensItsWordsAndLosesItsNewBadge()
    {
        Start();
        Run("tap UIMain OnClickBTN ARWord_BTN");
        Assert.Equal("UIARWordsClassify", Top);
        // The AR category screen switches the background music to track 2.
        Assert.True(Playing(2));
        var first = Find<UIARWordsClassifyItem>("UIARWordsClassify/scrollView/0");
        // Category images are requested with a resize query for a height of 480.
        Assert.Equal(Url + "/files/img/c1.png?x-oss-process=image/resize,h_480", first.img.URL);
        Assert.True(first.newimg.activeSelf);
        Run("tap UIARWordsClassify/scrollView/0 OnItemClicked");
        Assert.Equal("UIARWordsList", Top);
        Assert.Equal(new[] { "兔子", "小猫", "小狗" }, WordRow(0));
        Run("back");
        // After back, only the opened category has lost its badge; category 1, never opened, keeps
        // it.
        Assert.False(Find<UIARWordsClassifyItem>("UIARWordsClassify/scrollView/0").newimg.activeSelf);
        Assert.True(Find<UIARWordsClassifyItem>("UIARWordsClassify/scrollView/1").newimg.activeSelf);
    }

    [Theory]
    [InlineData("OnRecord", "UICommonRecord")]
    [InlineData("OnSearch", "UICommonSearchList")]
    public void J39_TheCategoryButtonsOpenTheRecordAndTheSearch(string button, string top)
    {
        Start();
        // Each InlineData pairs a button of the category screen with the screen it must put on
        // top.
        Run("tap UIMain OnClickBTN ARWord_BTN", "tap UIARWordsClassify " + button);
        Assert.Equal(top, Top);
    }

    // ---- J40 AR word list and unlock ----

    [Fact]
    public void J40_AWordIsPaidForOnceAndOpensItsModel()
    {
        Start();
        Run("tap UIMain OnClickBTN ARWord_BTN", "tap UIARWordsClassify/scrollView/0 OnItemClicked");
        var list = Find<UIARWordsList>("UIARWordsList");
        // The list opens with toggles[1] selected while toggles[0] is also shown.
        Assert.True(list.toggles[0].gameObject.activeInHierarchy && list.toggles[1].isOn);
        // Row 0, column 1 is the cat word; while unbought, it asks for 2 coins first.
        Run("tap UIARWordsList/scrollView/0 OnItemClicked 1");
        Assert.Equal("2龙币，确认购买？", Dialog);
        Run("tap MessageBox OnConfirm");
        // The purchase and the module's loading are given time to finish before the top screen is
        // read.
        scene.Settle(3);
        Assert.Equal("ARWordModule", Top);
        Assert.Equal("小猫 cat", Text("ARWordModule/txtCNEN"));
        // The balance drops from 50 to 48: the start balance, which J41 also checks, less the 2
        // coins.
        Assert.Equal(48, UserInfo.Balance);
        // Opening the same word again asks nothing and charges nothing, because it stays bought.
        Run("back", "tap UIARWordsList/scrollView/0 OnItemClicked 1");
        Assert.Null(Dialog);
        Assert.Equal("ARWordModule", Top);
        Assert.Equal("48", UserInfo.Gold);
        // OnClickBTN 0 leads to the search, where typing one character lists the matching words.
        // The regex needs 小猫, 小狗 and 小鸟 in that order in the screen dump.
        Run("back", "tap UIARWordsList OnClickBTN 0", "type UICommonSearchList inputField 小");
        Assert.Matches("names0: 小猫\\s+.+names1: 小狗\\s+.+names2: 小鸟", Show());
        // OnClickBTN 1 leads to a screen whose dump shows 小狗 as a txtName and 小鸟 as another
        // txtName two lines further on.
        Run("back", "tap UIARWordsList OnClickBTN 1");
        Assert.Matches("txtName: 小狗\\s+.+\\s+.+txtName: 小鸟", Show());
    }

    /// <summary>
    /// The app restarts offline, so its auto-login waits, and the word list is opened meanwhile:
    /// it retries until the login is back (which returns to the home screen) and its rows fill.
    /// </summary>
    [Fact]
    public void J40_AWordListOpenedBeforeTheLoginRetriesUntilLoggedIn()
    {
        Start();
        // Going offline before the restart keeps the restarted app's auto-login from reaching the
        // server.
        Host.InternetReachability = NetworkReachability.NotReachable;
        Restart();
        // The list is opened for category 1 while logged out, so it has no rows yet.
        Run("open UIARWordsList 1");
        var list = Find<UIARWordsList>("UIARWordsList");
        Assert.False(UserInfo.IsLogin);
        Assert.DoesNotContain("names0", Show());
        Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Waiting one second past the auto-login interval lets the next login attempt fall within
        // the wait, now online.
        scene.Wait(UserInfo.autoLoginSpace + 1);
        scene.Settle();
        Assert.Equal("UIMain", Top);
        // The list object found before the login is read again. Its row is picked by RealIndex,
        // not by its position in Items.
        Assert.Equal(new[] { "兔子", "小猫", "小狗" }, list.scrollView.Items.First(i => i.RealIndex == 0).GetComponent<UIARWordsListItem>().names.Select(n => n.text));
    }

    // ---- J41 scan an AR card ----

    [Fact]
    public void J41_AScannedCardIsPaidForAndOpensItsWord()
    {
        Start();
        // The scanner returns card 102, the cat word, and the price question shows over the
        // scanner screen.
        AndroidDevice.QRCodeText = "102";
        Run("tap UIMain OnClickBTN ScanQR_BTN");
        Assert.Equal("UIQRCodeScanner", Top);
        Assert.Equal("2龙币，确认购买？", Dialog);
        Run("tap MessageBox OnConfirm");
        scene.Settle(3);
        Assert.Equal("ARWordModule", Top);
        Assert.Equal("小猫 cat", Text("ARWordModule/txtCNEN"));
        Run("back");
        Assert.Equal("UIMain", Top);
        // Back leaves the word and goes home, where the coin counter shows what is left after
        // paying 2 of 50.
        Assert.Equal("48", Text("FastChargePnl/txtGold"));
    }

    /// <summary>What the scanner hands back: nothing (backed out), no camera, an unknown card.</summary>
    [Theory]
    [InlineData("", "UIMain", null)]
    [InlineData("NO.permission.CAMERA", "UIMain", "请先开启摄像机权限！")]
    [InlineData("999", "UIQRCodeScanner", "未找到该单词")]
    public void J41_TheScannerBacksOutOrAsksAgain(string card, string top, string dialog)
    {
        Start();
        AndroidDevice.QRCodeText = card;
        Run("tap UIMain OnClickBTN ScanQR_BTN");
        Assert.Equal(top, Top);
        Assert.Equal(dialog, Dialog);
        if (dialog != null) Run("tap MessageBox OnConfirm");
        // An unknown card sends the user back to the scanner once the dialog is confirmed, so the
        // scanner opens twice. Backing out, or lacking camera permission, opens it once.
        Assert.Equal(card == "999" ? 2 : 1, Count("openQRCodeScanner("));
    }

    /// <summary>The coin gate: a cancelled purchase scans again (the card is gone: back home); too few coins offers the charge screen.</summary>
    [Theory]
    [InlineData("OnCancel", "2龙币，确认购买？", "UIMain")]
    [InlineData("OnConfirm", "您没有足够的龙币", "UICharge")]
    public void J41_TheCoinGateScansAgainOrOffersACharge(string tap, string ask, string top)
    {
        // The seed raises words[2] to 99 coins, more than the 50 the account holds. The case
        // expecting the 2-coin question scans 102; the other scans 103, which the seeded price
        // makes too dear.
        Start(seed: s => s["words"][2]["psy_coin"] = 99);
        AndroidDevice.QRCodeText = ask.StartsWith("2") ? "102" : "103";
        Run("tap UIMain OnClickBTN ScanQR_BTN");
        Assert.Equal(ask, Dialog);
        Run("tap MessageBox " + tap);
        Assert.Equal(top, Top);
        // Cancelling reopens the scanner, which finds no card and returns home, so the scanner
        // opens twice. The charge screen takes over after a single opening.
        Assert.Equal(top == "UICharge" ? 1 : 2, Count("openQRCodeScanner("));
        // Neither way spends a coin.
        Assert.Equal(50, UserInfo.Balance);
    }

    // ---- J42 the AR word module ----

    [Fact]
    public void J42_TheWordModuleGuidesOnceTogglesItsPlateHidesItsButtonsAndSwitchesCamera()
    {
        Start();
        // The module is opened directly with word 101's arguments, the rabbit.
        Run("open ARWordModule " + Word("101"));
        scene.Settle(3);
        var m = Find<ARWordModule>("ARWordModule");
        Assert.True(m.ImgGuide.activeInHierarchy);
        Run("tap ARWordModule OnImgGuide");
        Assert.False(m.ImgGuide.activeInHierarchy);
        Assert.True(m.dibanObj.activeInHierarchy);
        // The plate starts out shown, with the label offering to hide it. showDiban hides the
        // plate and flips the label.
        Assert.Equal("隐藏底板", m.txtdiban.text);
        Run("tap ARWordModule showDiban");
        Assert.False(m.dibanObj.activeInHierarchy);
        Assert.True(m.txtdiban.gameObject.activeInHierarchy);
        Assert.Equal("显示底板", m.txtdiban.text);
        // The camera texture in use before the switch must stop, and the new one must play.
        WebCamTexture back = m.stCamDeviceController.webCamTexture;
        Run("tap ARWordModule ChangeCamIdx");
        Assert.False(back.isPlaying);
        Assert.True(m.stCamDeviceController.webCamTexture.isPlaying);
        // After seven seconds the model has played its word sound and the auto-hide buttons are
        // hidden. A tap anywhere plus one frame brings them back.
        scene.Wait(7);
        Assert.Equal("rabbit", m.interactiveLuobotu.Sound.clip.name);
        Assert.All(m.autoHideBtns, b => Assert.False(b.activeSelf));
        Host.Tap(10, 10);
        scene.Frame();
        Assert.All(m.autoHideBtns, b => Assert.True(b.activeSelf));
        // The same module object m is checked after reopening. Once dismissed, the guide stays
        // hidden for the logged-in user.
        Run("back", "open ARWordModule " + Word("101"));
        Assert.False(m.ImgGuide.activeInHierarchy);
        // Offline, a word not yet downloaded: the overlay goes when the download fails.
        Host.InternetReachability = NetworkReachability.NotReachable;
        Run("back", "open ARWordModule " + Word("102"));
        scene.Settle(3);
        Assert.False(LoadingPanelEx.Self.loadImg.gameObject.activeSelf);
        Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Logged out, the guide shows on each open and a tap still closes it.
        Run("back", "open UISetup", "tap UISetup OnClickBTN Quit_BTN", "open ARWordModule " + Word("101"));
        Assert.True(m.ImgGuide.activeInHierarchy);
        Run("tap ARWordModule OnImgGuide");
        Assert.False(m.ImgGuide.activeInHierarchy);
    }

    /// <summary>A cache clear in the settings destroys the cached model; the next open builds the word again.</summary>
    [Fact]
    public void J42_AfterACacheClearTheWordIsBuiltAgain()
    {
        Start();
        Run("open ARWordModule " + Word("101"));
        scene.Settle(3);
        // The model built on the first open is kept, so the test can check that the cache clear
        // destroys it.
        InteractiveModel before = Find<ARWordModule>("ARWordModule").opObj.GetComponentInChildren<InteractiveModel>();
        Run("back", "open UISetup", "tap UISetup OnClickBTN Clear_BTN");
        Assert.Equal("清理完成", Dialog);
        Run("tap MessageBox OnConfirm", "open ARWordModule " + Word("101"));
        scene.Settle(3);
        // Assert.False on the old model uses Object's bool conversion, which is false once the
        // object is destroyed.
        Assert.False(before);
        // A new model is built, and the word's label is filled again.
        Assert.NotNull(Find<ARWordModule>("ARWordModule").opObj.GetComponentInChildren<InteractiveModel>());
        Assert.Equal("兔子 rabbit", Text("ARWordModule/txtCNEN"));
    }

    // ---- J43 take and save an AR photo ----

    [Fact]
    public void J43_APhotoOfTheWordIsSavedToTheAlbum()
    {
        Start();
        Run("open ARWordModule " + Word("101"), "tap ARWordModule TakePhoto");
        Assert.Equal("UISavePhoto", Top);
        // The preview's texture is as wide as the screen.
        Assert.Equal(Host.ScreenWidth, Find<UISavePhoto>("UISavePhoto").ImgShow.sprite.texture.width);
        // Again_BTN returns to the module without saving.
        Run("tap UISavePhoto OnClickBTN Again_BTN");
        Assert.Equal("ARWordModule", Top);
        Run("tap ARWordModule TakePhoto", "tap UISavePhoto OnClickBTN Save_BTN");
        Assert.Equal("照片已保存至相册", Toast);
        Assert.Equal("ARWordModule", Top);
        // The phone's album is the path the script names; only the photo taken here is removed.
        string t = log.ToString(), mark = "freshenPhotos(\"";
        // The path is taken from the first freshenPhotos call in the log: the text after its
        // opening quote, up to the next quote.
        string path = t.Substring(t.IndexOf(mark) + mark.Length).Split('"')[0];
        Assert.StartsWith(Utility.GUFunc.GetDCIMPath() + "/", path);
        Assert.True(File.Exists(path));
        File.Delete(path);
    }

    // ---- J44 news list ----

    [Fact]
    public void J44_TheNewsListOpensOnAllWithSchoolTabsAndMarksARowRead()
    {
        Start();
        Run("tap UIMain OnClickBTN Infomation_BTN");
        Assert.Equal("UINewsList", Top);
        var list = Find<UINewsList>("UINewsList");
        // On opening, toggles[0] is shown and toggles[1] is selected.
        Assert.True(list.toggles[0].gameObject.activeInHierarchy && list.toggles[1].isOn);
        Assert.Equal("春游通知", NewsRow(0).txtTile.text);
        // News icons are requested with a resize query for a height of 320.
        Assert.Equal(Url + "/files/img/n1.png?x-oss-process=image/resize,h_320", NewsRow(0).imgIcon.URL);
        Assert.Equal("5", NewsRow(2).txt_psy_coin.GetComponent<Text>().text);
        // readobj shows on row 1 before that row is opened and is hidden once the row has been
        // opened.
        Assert.True(NewsRow(1).readobj.activeSelf);
        // Switching to toggles[0] changes the rows: row 1 becomes the parents' meeting, with 查看 as
        // its action label.
        Run("set UINewsList toggles[0] on");
        Assert.Equal("家长会", NewsRow(1).txtTile.text);
        Assert.Equal("查看", NewsRow(1).txt_play.text);
        Run("tap UINewsList/scrollView/1 OnItemClicked");
        Assert.Equal("UINewsFullInfo", Top);
        Run("back");
        // Coming back from the article keeps the tab and the row, and row 1's readobj is now
        // hidden.
        Assert.True(list.toggles[1].isOn);
        Assert.Equal("家长会", NewsRow(1).txtTile.text);
        Assert.False(NewsRow(1).readobj.activeSelf);
        // A message posted meanwhile heads the list once page 1 is reloaded: pulled from the top, or the tab chosen again.
        Publish("运动会");
        Run("pull UINewsList/scrollView start");
        Assert.Equal("运动会", NewsRow(0).txtTile.text);
        Publish("合唱比赛");
        // Setting toggles[0] and then toggles[1] makes the list load toggles[1]'s first page
        // again.
        Run("set UINewsList toggles[0] on", "set UINewsList toggles[1] on");
        Assert.Equal("合唱比赛", NewsRow(0).txtTile.text);
    }

    /// <summary>A school message is posted (as from another phone of the school) while the list is open.</summary>
    void Publish(string title)
    {
        // The message is sent through the app's own HttpMgr with an empty callback, so it goes out
        // as the logged-in account. Settle lets it complete before the list is reloaded.
        HttpTask task = new HttpTask("/api/0/school_message/publish_message", (text, succ) => { });
        task.AddValue("title", title);
        task.AddValue("content", title);
        HttpMgr.AddTask(task);
        Settle();
    }

    /// <summary>What each kind of row opens: all tab (a non-school account) and school tab (two school rows added to the seed).</summary>
    [Theory]
    [InlineData("13800000002", 1, 0, "5龙币，确认购买？", "UINewsList", 15)]
    [InlineData("13800000002", 1, 1, "2龙币，确认购买？", "ARWordModule", 18)]
    [InlineData("13800000002", 1, 2, null, "UINewsFullInfo", 20)]
    [InlineData("13800000001", 0, 0, null, "UIChildrenVideoList", 50)]
    [InlineData("13800000001", 0, 1, null, "UIARWordsList", 50)]
    public void J44_EachKindOfRowOpensItsScreen(string user, int tab, int row, string ask, string top, int balance)
    {
        // Each Insert puts its row at index 0, so in the school tab the video message ends up
        // first and the AR word message second.
        Start(user, s =>
        {
            ((JArray)s["messages"]).Insert(0, JObject.Parse("{\"sid\":\"s1\",\"type\":\"AR_WORD\",\"target\":\"101\",\"cid\":\"1\",\"title\":\"本周单词\",\"content\":\"兔子\",\"date\":\"2024-04-04 09:00:00\"}"));
            ((JArray)s["messages"]).Insert(0, JObject.Parse("{\"sid\":\"s1\",\"type\":\"VIDEO_1\",\"target\":\"1\",\"cid\":\"1\",\"title\":\"本周儿歌\",\"content\":\"小兔子乖乖\",\"date\":\"2024-04-05 09:00:00\"}"));
        });
        Run("tap UIMain OnClickBTN Infomation_BTN");
        // tab 0 selects toggles[0]; tab 1 keeps the default selection.
        if (tab == 0) Run("set UINewsList toggles[0] on");
        Run("tap UINewsList/scrollView/" + row + " OnItemClicked");
        Assert.Equal(ask, Dialog);
        if (ask != null) Run("tap MessageBox OnConfirm");
        Assert.Equal(top, Top);
        // The second account starts with 20 coins. Paying 5 for the video row leaves 15, paying 2
        // for the word leaves 18, and the free article keeps 20. The first account's rows cost
        // nothing here, so it stays at 50.
        Assert.Equal(balance, UserInfo.Balance);
        // A bought video plays natively from the news list, which shows up as a PlayLocalMedia
        // call for video 2 in the log.
        if (top == "UINewsList") Assert.Contains("PlayLocalMedia(\"LocalMediaPlayerLibary\", \"" + Url + "/files/video/2.mp4", log.ToString());
        // The word message opens the word list on toggles[0], with row 0 holding only two words.
        if (top == "UIARWordsList") Assert.True(Find<UIARWordsList>("UIARWordsList").toggles[0].isOn);
        if (top == "UIARWordsList") Assert.Equal(new[] { "兔子", "小猫" }, WordRow(0));
    }

    // ---- J45 read an article ----

    [Fact]
    public void J45_AnArticleShowsItsTextAndItsImagesOpenInTheViewer()
    {
        Start();
        Run("tap UIMain OnClickBTN Infomation_BTN", "set UINewsList toggles[0] on", "tap UINewsList/scrollView/0 OnItemClicked");
        Assert.Equal("UINewsFullInfo", Top);
        var info = Find<UINewsFullInfo>("UINewsFullInfo");
        Assert.Equal("春游通知", info.txtTile.text);
        Assert.Equal("本周五春游，请准备好水壶。", info.txtInfo.text);
        // This article has images, so its page view is shown with one item per image, each at the
        // 320 resize.
        Assert.True(info.pageView.gameObject.activeInHierarchy);
        Assert.Equal(new[] { "n1", "n2" }.Select(n => Url + "/files/img/" + n + ".png?x-oss-process=image/resize,h_320"),
            info.pageView.Items.Select(i => ((UIImageViewerItem)i).img.URL));
        Run("tap UINewsFullInfo/pageView/1 OnItemClicked");
        Assert.Equal("UIImageViewer", Top);
        PageView pages = Find<UIImageViewer>("UIImageViewer").pageView;
        // The viewer's page is worked out from how far its content is scrolled: with items w wide
        // and content at x = -w, the page is 1. That page must show n2's full-size URL, with no
        // resize query.
        int page = (int)Math.Round(-pages.GetComponent<ScrollRect>().content.anchoredPosition.x / pages.TempItem.sizeDelta.x);
        Assert.Equal(Url + "/files/img/n2.png", ((UIImageViewerItem)pages.Items[page]).img.URL);
        // Going back twice returns to the news list, where row 1 under toggles[0] is an article
        // without images, so its page view is hidden.
        Run("back", "back", "set UINewsList toggles[0] on", "tap UINewsList/scrollView/1 OnItemClicked");
        Assert.Equal("下周一下午召开家长会。", info.txtInfo.text);
        Assert.False(info.pageView.gameObject.activeInHierarchy);
    }

    // ---- J46 daily recommendation hub ----

    [Fact]
    public void J46_ARecommendationIsConfirmedIntoTheNewsAndCounted()
    {
        Start();
        Run("open UINews");
        // Three recommendations are left at first.
        Assert.Equal("3", Text("UINews/leftGoodNewsCountTxt"));
        Run("tap UINews OnClickBTN RecommendNews_BTN");
        // The confirmation shows one line per recommendation, a video and then a word.
        string[] lines = Dialog.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(2, lines.Length);
        Assert.StartsWith("推荐视频：", lines[0]);
        Assert.StartsWith("推荐单词：", lines[1]);
        Run("tap MessageBox OnConfirm");
        Assert.Equal("已获取推荐", Toast);
        // Confirming takes both recommendations, so the count falls by two, from 3 to 1.
        Assert.Equal("1", Text("UINews/leftGoodNewsCountTxt"));
        Run("tap UINews OnClickBTN NewsList_BTN");
        // Both land in the news list, with the word's row first.
        Assert.Equal(new[] { lines[1], lines[0] }, new[] { NewsRow(0).txtInfo.text, NewsRow(1).txtInfo.text });
        Run("back", "tap UINews OnClickBTN PostNews_BTN");
        Assert.Equal("UIPostnews", Top);
    }

    /// <summary>Refused before any request: logged out, or no recommendation left today.</summary>
    [Theory]
    [InlineData(null, 3, "您尚未登录", null)]
    [InlineData("13800000001", 0, null, "今天推荐数量已用完")]
    public void J46_ARecommendationIsRefused(string user, int perDay, string toast, string dialog)
    {
        // The seed sets rec_per_day; a value of 0 leaves nothing to recommend today.
        Start(user, s => s["settings"]["rec_per_day"] = perDay);
        Run("open UINews", "tap UINews OnClickBTN RecommendNews_BTN");
        Assert.Equal(toast, Toast);
        Assert.Equal(dialog, Dialog);
        // In neither case does the count panel show.
        Assert.False(Shown("UINews/goodNewsCountPnl"));
    }

    // ---- J47 post a school message with photos ----

    string Album(int pictures)
    {
        string dir = Path.Combine(data, "album");
        Directory.CreateDirectory(dir);
        // Each picture is a distinct PNG, 4+i pixels wide and 4 high, so picture 2 is 6 by 4.
        for (int i = 0; i < pictures; i++) File.WriteAllBytes(Path.Combine(dir, "p" + i + ".png"), new Texture2D(4 + i, 4).EncodeToPNG());
        // The folder becomes the phone's album for the picker and is also returned.
        return AndroidDevice.AlbumFolder = dir;
    }

    static bool[] Slot(int i)
    {
        Transform t = Commands.Resolve("UIPostnews/PhotosPanel/Item" + i).transform;
        // Flags for the slot's Image, Add_BTN and Del_BTN. A filled slot reads true, false, true,
        // and the next empty slot reads false, true, false.
        return new[] { "Image", "Add_BTN", "Del_BTN" }.Select(n => t.Find(n).gameObject.activeSelf).ToArray();
    }

    [Fact]
    public async System.Threading.Tasks.Task J47_AMessageWithAlbumAndCameraPhotosIsPostedToTheSchoolNews()
    {
        Start();
        Album(2);
        // Picking from an album of two pictures fills slots 0 and 1, leaving slot 2 with its add
        // button.
        Run("open UINews", "tap UINews OnClickBTN PostNews_BTN", "tap UIPostnews OnClickAddImg 0", "tap UIPostnews selectformBtnClick 1");
        Assert.Equal(new[] { true, false, true }, Slot(1));
        Assert.Equal(new[] { false, true, false }, Slot(2));
        // Choosing the camera for slot 2 opens the photo module. Its shot fills slot 2 and is
        // saved as the only JPEG in the image folder.
        Run("tap UIPostnews OnClickAddImg 2", "tap UIPostnews selectformBtnClick 0");
        Assert.Equal("TakePhotoModule", Top);
        Run("tap TakePhotoModule TakePhoto");
        Assert.Equal("UIPostnews", Top);
        Assert.Equal(new[] { true, false, true }, Slot(2));
        Assert.Single(Directory.GetFiles(AppConfig.ImageSavePath, "*.jpg"));
        Run("type UIPostnews Title_InputField 运动会", "type UIPostnews Info_InputField 下周三开运动会", "tap UIPostnews OnClickPost");
        Assert.Equal("发送成功", Dialog);
        // A successful post opens the news list with the new message at its head.
        Assert.Equal("UINewsList", Top);
        Assert.Equal("运动会", NewsRow(0).txtTile.text);
        string thumb = NewsRow(0).imgIcon.URL;
        Assert.StartsWith(Url + "/files/upload/", thumb);
        // Uploads may still be running after the post. Up to 100 waits of 0.1 s of scene time let
        // them finish before the thumbnail is fetched without its query.
        for (int i = 0; i < 100 && AndroidDevice.UploadsInFlight > 0; i++) scene.Wait(0.1f);
        using (var http = new System.Net.Http.HttpClient())
            Assert.NotEmpty(await http.GetByteArrayAsync(thumb.Split('?')[0]));
    }

    [Fact]
    public void J47_APostNeedsATitleContentAndUploadedPhotosAndTakesFiveAtMost()
    {
        Start();
        // Six pictures, one more than a post may hold.
        Album(6);
        Run("open UINews", "tap UINews OnClickBTN PostNews_BTN", "tap UIPostnews OnClickPost");
        Assert.Equal("标题不能为空", Dialog);
        Run("tap MessageBox OnConfirm", "type UIPostnews Title_InputField 运动会", "tap UIPostnews OnClickPost");
        Assert.Equal("内容不能为空", Dialog);
        Run("tap MessageBox OnConfirm", "tap UIPostnews OnClickAddImg 0", "tap UIPostnews selectformBtnClick 1");
        // Picking from the album fills all five slots.
        Assert.True(Enumerable.Range(0, 5).All(i => Slot(i)[0]));
        Run("tap UIPostnews selectformBtnClick 1");
        Assert.Equal("最多上传5张图片", Dialog);
        // Deleting the picture in slot 4 leaves the slot empty, with its add button.
        Run("tap MessageBox OnConfirm", "tap UIPostnews OnClickDelImg 4");
        Assert.Equal(new[] { false, true, false }, Slot(4));
        // A photo removed from the phone after it was picked fails its upload: nothing is published.
        File.Delete(Path.Combine(AndroidDevice.AlbumFolder, "p0.png"));
        Run("type UIPostnews Info_InputField 下周三开运动会", "tap UIPostnews OnClickPost");
        Assert.Equal("图片上传失败", Toast);
        Assert.Equal("UIPostnews", Top);
    }

    /// <summary>The post is refused logged out, and by the server for an account with no school.</summary>
    [Theory]
    [InlineData(null, "您尚未登录")]
    [InlineData("13800000002", "发送成功失败：images 非学校账号不能发布消息")]
    public void J47_APostIsRefused(string user, string dialog)
    {
        Start(user);
        // The screen is opened directly. The logged-out case is stopped in the app and the
        // school-less account by the server's reply; either way the screen stays.
        Run("open UIPostnews", "type UIPostnews Title_InputField 运动会", "type UIPostnews Info_InputField 下周三开运动会", "tap UIPostnews OnClickPost");
        Assert.Equal(dialog, Dialog);
        Assert.Equal("UIPostnews", Top);
    }

    // ---- J48 parenting articles ----

    [Fact]
    public void J48_ArticlesAreListedSearchedAndOpenedInTheWebView()
    {
        Start();
        Run("tap UIMain OnClickBTN ChildEducation_BTN");
        Assert.Equal("UIChildEducation", Top);
        // Parenting articles play background track 1.
        Assert.True(Playing(1));
        var row = Find<UIChildEducationItem>("UIChildEducation/scrollView/0");
        Assert.Equal(new[] { "如何培养孩子的阅读习惯", "2024年3月01日", "每天十分钟亲子阅读" }, new[] { row.title.text, row.date.text, row.desc.text });
        Assert.True(row.newImg.activeSelf);
        // Opening an article logs an OpenWebView call with its link and clears its new badge.
        Run("tap UIChildEducation/scrollView/0 OnItemClicked");
        Assert.Contains("OpenWebView(\"" + Url + "/files/article1.html\"", log.ToString());
        Assert.False(Find<UIChildEducationItem>("UIChildEducation/scrollView/0").newImg.activeSelf);
        // A search shows the matching article first and records the term as history entry 0, which
        // is also stored in PlayerPrefs.
        Run("type UIChildEducation inputField 挑食");
        Assert.Equal("孩子挑食怎么办", Find<UIChildEducationItem>("UIChildEducation/scrollView/0").title.text);
        Assert.Equal("挑食", Text("UIChildEducation/historyPanel/Item0"));
        Assert.Equal("挑食", PlayerPrefs.GetString("_UIChildEducation0"));
    }

    [Fact]
    public void J48_PullingUpLoadsTheNextPageAndALinkWithoutHttpIsReported()
    {
        // The seed empties the fourth article's link.
        Start(seed: s => s["articles"][3]["link"] = "");
        Run("tap UIMain OnClickBTN ChildEducation_BTN");
        // Dragging past the end loads the next page, which holds row 3.
        PullUp("UIChildEducation/scrollView");
        scene.Settle();
        Assert.Equal("控制看屏幕的时间", Find<UIChildEducationItem>("UIChildEducation/scrollView/3").title.text);
        Run("tap UIChildEducation/scrollView/3 OnItemClicked");
        // A link without http is reported in a toast whose text ends where the empty link would
        // follow.
        Assert.Equal("错误的链接地址：", Toast);
    }
}
