using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The jobs the managers offer the screens (J49–J59: requests, screens, feedback, marks, images, downloads, packages, sound,
/// search history, native bridges and the tool screen), through the started scene, its prefabs and
/// the game server stand-in, then the rules they rest on.
/// </summary>
[Collection("Host")]
public class ManagerJobsTests : SceneTest
{
    /// <summary>
    /// One client for the whole class, used to upload and fetch files and to log in from outside
    /// the app.
    /// </summary>
    static readonly HttpClient http = new HttpClient();
    /// <summary>
    /// Base URL of the server's file area. It is set again on each Start because each start brings
    /// a fresh server.
    /// </summary>
    string files;

    /// <summary>Starts the app (again: a restart on the same data folder, with a fresh server).</summary>
    void Start(RuntimePlatform platform = RuntimePlatform.Android)
    {
        // The earlier scene is disposed before the next starts, so a second call acts as a
        // restart.
        if (scene != null) scene.Dispose();
        StartScene(platform: platform);
        files = scene.Server.Url + "/files/";
        // Toasts queue in a static list: those a test before left are shown out first.
        for (int i = 0; i < 900 && Toast != null; i++) Step();
    }

    void Step() { scene.Frame(); }

    void Wait(float seconds) { scene.Wait(seconds); }

    /// <summary>Settings, 退出登录: back to UILogin with the password forgotten (no auto-login on the next start).</summary>
    void LogOut()
    {
        UIManager.OpenUI("UISetup");
        Settle();
        Commands.Tap("UISetup", "OnClickBTN", "Quit_BTN");
        Settle();
        Assert.Equal("UILogin", Top);
    }

    /// <summary>Runs frames for up to the given seconds of the app's clock until done.</summary>
    bool Until(Func<bool> done, float seconds = 10)
    {
        // Checks done before each frame, then once more after the time is up, so a condition met
        // on the last frame still counts. It returns false only if done never held.
        for (float end = Host.Time + seconds; Host.Time < end; Step())
            if (done()) return true;
        return done();
    }

    static void Put(string url, byte[] body)
    {
        // Blocks until the upload finishes and disposes the response; the status code is not
        // checked.
        http.PutAsync(url, new ByteArrayContent(body)).Result.Dispose();
    }

    [Fact]
    public void J49_NoNetworkAnswersAtOnceAndALoginInFlightIsKnownByItsUrl()
    {
        Start();
        // Reachability is checked before any request is made: Login ends still on UILogin, with a
        // toast.
        Host.InternetReachability = NetworkReachability.NotReachable;
        Login();
        Assert.Equal("UILogin", Top);
        Assert.Contains("-- toast: 当前无网络", Show());

        Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Commands.Tap("UILogin", "OnLogin", null);
        // IsInTask finds the login by its path straight after the tap, before any frame runs; once
        // the screens settle the task is gone.
        Assert.True(HttpMgr.IsInTask("/api/0/auth/app/login"));
        Settle();
        Assert.False(HttpMgr.IsInTask("/api/0/auth/app/login"));
        Assert.Equal("UIMain", Top);
    }

    [Fact]
    public void J50_ScreensStackUpBackPopsAPopUpSitsOverAndALoginElsewhereEndsAtHome()
    {
        Start();
        UIManager.OpenUI("UIChildrenVideoClassify");
        Settle();
        var classify = Find<UIChildrenVideoClassify>("UIChildrenVideoClassify");
        Assert.True(classify.IsInvoking("GetHttpVideos"));   // not logged in: retried every second
        Back();
        Assert.Equal("UILogin", Top);
        Login();
        Assert.True(UIManager.IsInMainUI);
        // A second and a half after login, the classify screen is no longer retrying its request.
        Wait(1.5f);
        Assert.False(classify.IsInvoking("GetHttpVideos"));

        Commands.Tap("UIMain", "OnClickBTN", "ChildrenVideo_BTN");
        Settle();
        Commands.Tap("UIChildrenVideoClassify/scrollView/0", "OnItemClicked", null);
        Settle();
        UIManager.OpenUI("UIChildrenVideoList", "2");   // the top screen again: nothing happens
        Settle();
        Assert.Contains("小兔子乖乖", Show());
        // The pop-up gets its message as JSON; todayShareCoin 2 reappears in the text checked
        // below.
        PopUIManager.PopUI("PopUIShare", JsonUtility.FromJson<UIShareMsg>("{\"data\":{\"todayShareCoin\":2,\"shareTotalCoin\":10}}"));
        Settle();
        // The pop-up sits over the list without changing the top screen.
        Assert.Equal("UIChildrenVideoList", Top);
        Assert.Contains("-- pop-up PopUIShare", Show());
        Assert.Contains("今日分享获得<color=#FF0000FF>2</color>龙币", Show());
        Commands.Tap("PopUIShare/[MainPanel]/[Close]", null, null);
        Settle();
        Assert.DoesNotContain("PopUIShare", Show());
        Back();
        Assert.Equal("UIChildrenVideoClassify", Top);
        Commands.Tap("UIChildrenVideoClassify/scrollView/0", "OnItemClicked", null);
        Settle();

        // The same account logs in on another phone: the next request answers 401.
        http.PostAsync(scene.Server.Url + "/api/0/auth/app/login", new FormUrlEncodedContent(new Dictionary<string, string>
            { ["access_token"] = "", ["login_name"] = "13800000001", ["password"] = "123456" })).Result.Dispose();
        // Opening a video is the next request after the outside login, so it is the one answered
        // with 401.
        Commands.Tap("UIChildrenVideoList/scrollView/0", "OnItemClicked", "0");
        Settle();
        Assert.Equal("UILogin", Top);
        Assert.Contains("-- dialog: 您的账号在另一地方被登录 [确定]", Show());
        Commands.Tap("MessageBox", "OnConfirm", null);
        Login();
        Assert.Equal("UIMain", Top);
        Assert.True(UIManager.IsInMainUI);
        Host.PressBack();
        Step();
        Assert.Equal("UIMain", Top);   // the bottom screen is never popped: the quit hint shows
        Assert.True(Commands.Resolve("AppQuitPanel/pnlQuitTmp").activeSelf);
    }

    [Fact]
    public void J51_ADialogWaitsForItsButtonAndToastsShowTwoSecondsEachWithoutRepeats()
    {
        Start();
        Commands.Tap("UILogin", "OnLogin", null);
        Step();
        Assert.Contains("-- dialog: 请输入手机号 [确定]", Show());
        Commands.Tap("MessageBox", "OnConfirm", null);
        Commands.Type("UILogin", "PhoneNumber_InputField", "13800000001");
        Commands.Tap("UILogin", "OnLogin", null);
        Step();
        Assert.Contains("-- dialog: 请输入密码 [确定]", Show());
        Commands.Tap("MessageBox", "OnConfirm", null);
        Assert.DoesNotContain("-- dialog", Show());

        Commands.Type("UILogin", "Password_InputField", "654321");
        Commands.Tap("UILogin", "OnLogin", null);
        Assert.True(LoadingPanel.IsShow(), Show());   // the blocking spinner while the login is asked
        var seen = new List<string>();
        // Records the toast text after each frame, or an empty string when there is none, so runs
        // of equal entries count the frames each toast stayed up.
        Action step = () => { Step(); seen.Add(Toast ?? ""); };
        while (Toast == null) Step();
        Assert.False(LoadingPanel.IsShow());
        Commands.Tap("UILogin", "OnLogin", null);   // the same refusal while it shows: not queued again
        while (HttpMgr.IsInTask("/api/0/auth/app/login")) step();
        // The flag is restored right after, so only this one call is dropped, and its text must
        // never appear in seen.
        AppConfig.IsShowTimeOutTxt = false;
        MessageBox.ShowOnlyText("请求超时");         // time-outs are dropped when so set
        AppConfig.IsShowTimeOutTxt = true;
        Host.InternetReachability = NetworkReachability.NotReachable;
        Commands.Tap("UILogin", "OnLogin", null);
        while (seen.Count < 150) step();

        // Folds seen into runs of equal text: A, A, B, "" gives (A,2), (B,1), ("",1).
        var runs = new List<KeyValuePair<string, int>>();
        foreach (string t in seen)
            if (runs.Count > 0 && runs[runs.Count - 1].Key == t) runs[runs.Count - 1] = new KeyValuePair<string, int>(t, runs[runs.Count - 1].Value + 1);
            else runs.Add(new KeyValuePair<string, int>(t, 1));
        // Exactly three runs: neither the repeated refusal nor the dropped time-out text was ever
        // shown.
        Assert.Equal(new[] { "账号或密码错误", "当前无网络", "" }, runs.Select(r => r.Key));
        Assert.InRange(runs[0].Value, 50, 62);   // the first frame it showed is not in seen
        Assert.InRange(runs[1].Value, 59, 62);
    }

    [Fact]
    public void J53_ARemoteImageKeepsItsPlaceholderAndIsTriedAgainEveryFiveSecondsUntilItLoads()
    {
        Start();
        Login();
        Commands.Tap("UIMain", "OnClickBTN", "ChildrenVideo_BTN");
        Settle();
        WebImage img = Find<UIChildrenVideoClassifyItem>("UIChildrenVideoClassify/scrollView/0").img1;
        var shown = img.GetComponent<UnityEngine.UI.Image>();
        Sprite placeholder = img.DefaultSpr;
        // Before its URL changes, the item shows a loaded image rather than the placeholder.
        Assert.NotSame(placeholder, shown.sprite);
        // The cache file for the item's first URL, named by URLToImageName; it is checked again
        // after the restart.
        string saved = Path.Combine(data, "Images", ImageCloud.URLToImageName(img.URL));

        string url = files + "upload/c9.png";   // not there yet: 404
        img.URL = url;
        Settle();
        Assert.Same(placeholder, shown.sprite);
        // Five seconds with the file still missing: it is tried again and the placeholder stays.
        Wait(5);
        Assert.Same(placeholder, shown.sprite);
        Put(url, new Texture2D(2, 2).EncodeToPNG());   // then under 1 KB: a toast, and tried again
        // The toast is the prefix, then the URL, then a trailing space.
        Assert.True(Until(() => Toast == "图片未找到：" + url + " ", 6));
        Put(url, http.GetByteArrayAsync(files + "img/c1.png").Result);
        Assert.True(Until(() => shown.sprite != placeholder, 6));
        // The c1 image is 24 by 24, so this size shows the real download is in place.
        Assert.Equal(new Vector2(24, 24), img.GetNativeSize());
        // For this URL, with no query, the cached name is just the file name.
        Assert.True(File.Exists(Path.Combine(data, "Images", "c9.png")));

        // The next launch shows the saved copy (over 1 KB), with no download: the file is not written again.
        Assert.True(new FileInfo(saved).Length > 1024);
        DateTime written = File.GetLastWriteTimeUtc(saved);
        Start();
        Login();
        Commands.Tap("UIMain", "OnClickBTN", "ChildrenVideo_BTN");
        Settle();
        img = Find<UIChildrenVideoClassifyItem>("UIChildrenVideoClassify/scrollView/0").img1;
        Assert.NotSame(img.DefaultSpr, img.GetComponent<UnityEngine.UI.Image>().sprite);
        // The write time is unchanged, so the restart read the saved file instead of downloading
        // it again.
        Assert.Equal(written, File.GetLastWriteTimeUtc(saved));
    }

    [Fact]
    public void UnreadMarksOfEveryListComeBackAfterARestartAndCountOnlyWhileLoggedIn()
    {
        string[] screens = { "UIChildrenVideoList", "UINewsList", "UIARWordList", "UIMoreVideoList", "UIARWordsClassify", "UIChildrenVideoClassify", "MainVideoClassify", "UIChildEducation" };
        Start();
        Login();
        // SetCheck is given the instantiated name with "(Clone)", while IsCheck and GetCheck take
        // the bare name; the assertions show both reach the same mark.
        foreach (string s in screens) UIDataMgr.SetCheck("7", s + "(Clone)", 3);
        Wait(1.5f);
        LogOut();
        // While logged out, IsCheck is false for every screen, yet the count of 3 returns after
        // the restart and login.
        Assert.All(screens, s => Assert.False(UIDataMgr.IsCheck("7", s)));

        Start();
        Login();
        Assert.All(screens, s => Assert.Equal(3, UIDataMgr.GetCheck("7", s)));
        Assert.All(screens, s => Assert.True(UIDataMgr.IsCheck("7", s)));
    }

    [Fact]
    public void ImageCacheReloadsFilesUnderOneKilobyteAndMergesRequestsForOneUrl()
    {
        Start();
        // A 2x2 PNG encodes to under 1 KB, a size the cache does not accept as an image.
        byte[] tiny = new Texture2D(2, 2).EncodeToPNG();
        Assert.True(tiny.Length < 1024);
        var got = new List<Sprite>();
        Action<string, Sprite, Exception> keep = (u, s, e) => got.Add(s);

        string small = files + "upload/tiny.png";   // a remote image under 1 KB: a toast and no sprite, nothing kept
        Put(small, tiny);
        ImageCloud.Self.Load(small, keep);
        Assert.True(Until(() => Toast == "图片未找到：" + small + " "));
        // The callback still runs exactly once, with a null sprite.
        Assert.Null(Assert.Single(got));
        got.Clear();
        Assert.False(File.Exists(Path.Combine(data, "Images", "tiny.png")));

        // The resize query is folded into the cached name: "c1.png" followed by "h_480".
        string url = files + "img/c1.png?x-oss-process=image/resize,h_480";   // a cached file under 1 KB: loaded again
        string cached = Path.Combine(data, "Images", ImageCloud.URLToImageName(url));
        Assert.Equal("c1.pngh_480", Path.GetFileName(cached));
        // A cached file under 1 KB is not used; Load fetches the image from the server again.
        File.WriteAllBytes(cached, tiny);
        ImageCloud.Self.Load(url, keep);
        // Two loads before any frame share one request and are handed the same sprite.
        ImageCloud.Self.Load(url, keep);
        Settle();
        Assert.Equal(2, got.Count);
        Assert.Same(got[0], got[1]);
        Assert.Equal(24, got[0].texture.width);
        // The fetched 24-pixel image replaced the tiny file on disk.
        Assert.Equal(24, StbImageSharp.ImageResult.FromMemory(File.ReadAllBytes(cached)).Width);
        ImageCloud.Self.Load(url, keep);   // from memory, at once
        Assert.Same(got[0], got[2]);
    }

    [Fact]
    public void J54_AVideoPlayedOnlineIsDownloadedAndPlaysFromThePhoneTheNextTime()
    {
        Start();
        Login();
        Commands.Tap("UIMain", "OnClickBTN", "ChildrenVideo_BTN");
        Settle();
        Commands.Tap("UIChildrenVideoClassify/scrollView/0", "OnItemClicked", null);
        Settle();
        Commands.Tap("UIChildrenVideoList/scrollView/0", "OnItemClicked", "0");
        Settle();
        // The first play streams from the server URL.
        Assert.Contains("PlayLocalMedia(\"LocalMediaPlayerLibary\", \"" + files + "video/1.mp4\")", log.ToString());
        Host.PressBack();
        Wait(2.5f);   // the download queue is looked at every 2 s
        string local = Path.Combine(AppConfig.VideoSavePath, "1.mp4");
        Assert.True(File.Exists(local));
        // The second play uses the path of the downloaded file.
        Commands.Tap("UIChildrenVideoList/scrollView/0", "OnItemClicked", "0");
        Settle();
        Assert.Contains("PlayLocalMedia(\"LocalMediaPlayerLibary\", \"" + local + "\")", log.ToString());
    }

    [Fact]
    public void J55_AnARWordPackageIsSavedAndUnpackedUnderZips()
    {
        Start();
        Login();
        Commands.Tap("UIMain", "OnClickBTN", "ARWord_BTN");
        Settle();
        Commands.Tap("UIARWordsClassify/scrollView/0", "OnItemClicked", null);
        Settle();
        Commands.Tap("UIARWordsList/scrollView/0", "OnItemClicked", "0");
        // Three seconds cover the download, the unpacking and the opening of the word screen.
        Wait(3);
        Assert.Equal("ARWordModule", Top);
        Assert.Contains("txtCNEN: 兔子 rabbit", Show());
        string zips = Path.Combine(data, "Zips");
        Assert.True(File.Exists(Path.Combine(zips, "101.zip")));
        // An ordinal sort keeps the expected order independent of culture.
        Assert.Equal(new[] { "rabbit.mp3", "word.ab", "word.mp3", "word.txt" },
            Directory.GetFiles(Path.Combine(zips, "101")).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));

        // A package not on the server yet fails and is fetched when the word opens again; a damaged one is reported.
        byte[] zip = http.GetByteArrayAsync(files + "arw/101.zip").Result;
        string later = files + "upload/102.zip", bad = files + "upload/103.zip";
        Back();
        // Opens the word screen directly with a package URL and an image URL; the package URL
        // answers 404 at this point.
        Open("ARWordModule", later, files + "img/w101.png");
        Wait(3);
        Assert.Contains("404 Not Found", log.ToString());
        Put(later, zip);
        Back();
        Open("ARWordModule", later, files + "img/w101.png");
        Wait(3);
        Assert.Contains("txtCNEN: 兔子 rabbit", Show());
        // Flipping one byte in the middle of the package makes unpacking fail.
        zip[zip.Length / 2] ^= 0xFF;
        Put(bad, zip);
        Back();
        Open("ARWordModule", bad, files + "img/w101.png");
        Wait(3);
        Assert.Contains("解压失败", log.ToString());
    }

    [Fact]
    public void J56_MusicFollowsTheScreenAndTheSoundSwitchIsKeptAcrossARestart()
    {
        Start();
        Login();
        var player = Find<LocalAudioPlayer>("LocalAudioPlayer");
        // The looping source plays the music, the other plays the effects.
        Func<AudioSource> bg = () => player.GetComponentsInChildren<AudioSource>(true).First(a => a.loop);
        Func<AudioSource> eft = () => player.GetComponentsInChildren<AudioSource>(true).First(a => !a.loop);
        Assert.Same(player.ACBGs[0], bg().clip);
        Assert.True(bg().isPlaying);
        // Home plays its music at 0.5 volume; the video screen below uses 0.3.
        Assert.Equal(0.5f, bg().volume);
        Commands.Tap("UIMain", "OnClickBTN", "ChildrenVideo_BTN");
        Settle();
        Assert.Same(player.ACEFTs[1], eft().clip);   // the click
        Assert.Same(player.ACBGs[1], bg().clip);
        Assert.Equal(0.3f, bg().volume);
        Back();
        Assert.Same(player.ACEFTs[0], eft().clip);   // back
        Assert.Same(player.ACBGs[0], bg().clip);

        UIManager.OpenUI("UISetup");
        Settle();
        // Turning sound off stops the music at once.
        Commands.Set("UISetup", "soundToggle", false);
        Assert.False(bg().isPlaying);
        Back();
        Commands.Tap("UIMain", "OnClickBTN", "ChildrenVideo_BTN");   // no click, no music
        Settle();
        Assert.Same(player.ACEFTs[0], eft().clip);
        Assert.False(bg().isPlaying);
        LogOut();

        Start();
        Login();
        player = Find<LocalAudioPlayer>("LocalAudioPlayer");
        // The switch, saved as off, keeps every source silent after the restart.
        Assert.DoesNotContain(player.GetComponentsInChildren<AudioSource>(true), a => a.isPlaying);
        UIManager.OpenUI("UISetup");
        Settle();
        Assert.False(Find<UISetup>("UISetup").soundToggle.isOn);
        Commands.Set("UISetup", "soundToggle", true);
        Assert.True(bg().isPlaying);
        Assert.Same(player.ACBGs[0], bg().clip);   // the home music, asked for while the sound was off
        // Turning it on saves 1 under this key.
        Assert.Equal(1, PlayerPrefs.GetInt("_SaveSoundEnabled_", 0));
    }

    [Fact]
    public void J57_SearchesBecomeChipsThatSearchAgainAndAreKeptAcrossARestart()
    {
        Start();
        Login();
        Commands.Tap("UIMain", "OnClickBTN", "ChildrenVideo_BTN");
        Settle();
        Commands.Tap("UIChildrenVideoClassify", "OnSearch", null);
        Settle();
        // Reads the chip texts in child order, newest first.
        Func<string[]> chips = () => Find<HistoryPanel>("UICommonSearchList/historyPanel").GetComponentsInChildren<ButtonAspectFitText>().Select(b => b.GetText()).ToArray();
        Commands.Type("UICommonSearchList", "inputField", "老虎");
        Settle();
        Commands.Type("UICommonSearchList", "inputField", "小兔子乖乖小兔子乖乖开门");
        Settle();
        Assert.Equal(new[] { "小兔子乖乖小兔子乖乖", "老虎" }, chips());   // ten characters at most
        // Tapping the second chip searches again and moves that chip to the front.
        Commands.Tap("UICommonSearchList/historyPanel/Item1", null, null);
        Settle();
        Assert.Contains("names0: 两只老虎", Show());
        Assert.Equal(new[] { "老虎", "小兔子乖乖小兔子乖乖" }, chips());
        for (int i = 1; i <= 9; i++)
        {
            Commands.Type("UICommonSearchList", "inputField", "数鸭子" + i);
            Settle();
        }
        Assert.Equal(10, chips().Length);   // the oldest falls off
        Assert.Equal("数鸭子9", chips()[0]);
        // Two chips plus nine searches make eleven, so the oldest, the ten-character one, is
        // dropped and 老虎 ends last.
        Assert.Equal("老虎", chips()[9]);
        LogOut();

        Start();
        Login();
        UIManager.OpenUI("UICommonSearchList", 0);
        Settle();
        Assert.Equal("数鸭子9", chips()[0]);
        Assert.Equal("老虎", chips()[9]);
    }

    [Fact]
    public void J59_TheToolTesterSetsTheServerAndListsTheLocalVideos()
    {
        Start();
        Login();
        // The saved server URL fills the tool screen's field when it opens.
        PlayerPrefs.SetString("UIToolTester_Url", "http://127.0.0.1:1");
        UIManager.OpenUI("UIToolTester");
        Settle();
        Assert.Contains("Url [input]: http://127.0.0.1:1", Show());
        Commands.Type("UIToolTester", "Url", scene.Server.Url + "/x");
        // Button 1 makes the typed URL the request URL and saves it under the same key.
        Commands.Tap("UIToolTester", "OnBtnClicked", "1");
        Assert.Equal(scene.Server.Url + "/x", AppConfig.HttpRequestUrl);
        Assert.Equal(scene.Server.Url + "/x", PlayerPrefs.GetString("UIToolTester_Url"));

        File.WriteAllBytes(Path.Combine(AppConfig.VideoSavePath, "2.mp4"), http.GetByteArrayAsync(files + "video/2.mp4").Result);
        // Button 0 opens the list of videos saved on the phone.
        Commands.Tap("UIToolTester", "OnBtnClicked", "0");
        Settle();
        Assert.Equal("UILocalVideoList", Top);
        Assert.Contains("TempItem(Clone): 2.mp4", Show());
        Commands.Tap("UILocalVideoList/TempItem(Clone)", null, null);
        // The black panel is up in the frame of the tap and gone once the screens settle.
        Assert.True(BlackPanel.Self.gameObject.activeSelf);
        Settle();
        Assert.False(BlackPanel.Self.gameObject.activeSelf);
        Assert.Contains("PlayLocalMedia(\"LocalMediaPlayerLibary\", \"" + Path.Combine(AppConfig.VideoSavePath, "2.mp4") + "\")", log.ToString());
    }

    [Fact]
    public void MediaDownloadsRunThreeAtATimeEveryTwoSecondsOncePerFileAndKind()
    {
        Start(RuntimePlatform.WindowsPlayer);   // its gallery folder is the data folder
        var done = new Dictionary<string, float>();
        // Each task records when it finished, keyed by kind plus file name, such as "Videod1.mp4".
        Func<MediaType, string, MDLTask> task = (kind, name) => new MDLTask(kind, files + "video/" + name, r => done[kind + name] = Host.Time);
        for (int i = 1; i <= 5; i++) Assert.True(MediaDownloadMgr.AddTask(task(MediaType.Video, "d" + i + ".mp4")));
        Assert.False(MediaDownloadMgr.AddTask(task(MediaType.Video, "d1.mp4")));   // same file, same kind
        Assert.False(MediaDownloadMgr.AddTask(task(MediaType.Audio, "d1.mp4")));   // sound and video share one mark
        MDLTask gallery = task(MediaType.VideoEx, "d1.mp4");
        gallery.SaveName = "恐龙时代";
        // VideoEx is accepted for d1.mp4 even though Video already holds that file.
        Assert.True(MediaDownloadMgr.AddTask(gallery));
        // Five videos plus the gallery copy make six finishes.
        Assert.True(Until(() => done.Count == 6));
        // Two more seconds bring no further finish, so no duplicate ran.
        Wait(2);
        Assert.Equal(6, done.Count);
        // The latest finish of the first three against the earliest of the next three: a gap of
        // more than 1.5 s shows the second batch waited for the next look at the queue.
        float firstLast = new[] { "d1", "d2", "d3" }.Max(n => done["Video" + n + ".mp4"]);
        float secondFirst = new[] { done["Videod4.mp4"], done["Videod5.mp4"], done["VideoExd1.mp4"] }.Min();
        Assert.True(secondFirst - firstLast > 1.5f, firstLast + " " + secondFirst);
        Assert.True(File.Exists(Path.Combine(AppConfig.VideoSavePath, "d5.mp4")));
        // The gallery copy is saved under its SaveName in the data folder.
        Assert.True(File.Exists(Path.Combine(data, "恐龙时代.mp4")));
        Assert.True(MediaDownloadMgr.AddTask(task(MediaType.Video, "d1.mp4")));   // done: it may come again

        Host.InternetReachability = NetworkReachability.NotReachable;
        // This overload takes a URL and a kind; with no network it shows a toast instead of
        // downloading.
        MediaDownloadMgr.AddTask(files + "video/d6.mp4", MediaType.Video);
        Assert.True(Until(() => Toast == "当前无网络环境,无法下载", 5));
        Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // The refused d6 can be added once the network is back.
        Assert.True(MediaDownloadMgr.AddTask(task(MediaType.Video, "d6.mp4")));
    }

    [Fact]
    public void ZipDownloadsTakeAUrlOnceUntilClearedAndReuseTheZipOnThePhone()
    {
        Start();
        string url = files + "arw/102.zip", unpacked = Path.Combine(data, "Zips", "102");
        var answers = new List<string>();
        // The second task for the same URL is dropped, and its callback never runs.
        ZipMgr.AddTask(new ZipTask(url, (ok, text) => answers.Add(ok + text)));
        ZipMgr.AddTask(new ZipTask(url, (ok, text) => answers.Add("again")));
        Wait(3);
        Assert.Equal(new[] { "TrueSucc" }, answers);
        Assert.Contains("JM_EL=cat", File.ReadAllText(Path.Combine(unpacked, "word.txt")));

        // With the server stopped, a later task can only succeed from the zip already saved on the
        // phone.
        scene.Server.Stop();
        Directory.Delete(unpacked, true);
        // The URL is still marked, so this task is dropped before Clear.
        ZipMgr.AddTask(new ZipTask(url, (ok, text) => answers.Add("before Clear")));
        ZipMgr.Clear();
        // After Clear the URL is taken again, and the saved zip is unpacked again without the
        // server.
        ZipMgr.AddTask(new ZipTask(url, (ok, text) => answers.Add("after Clear " + ok)));
        Wait(3);
        Assert.Equal(new[] { "TrueSucc", "after Clear True" }, answers);
        Assert.True(File.Exists(Path.Combine(unpacked, "word.ab")));
    }
}
