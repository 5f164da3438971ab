/*
 * Drives the app through its login, registration, password reset, phone binding, third-party
 * sign-in, settings, profile, cache, sharing and rest-time screens with text commands and taps.
 * Results are checked against the rendered screen dump, the log, PlayerPrefs entries and files in
 * the data folder. Start disposes any running scene and relaunches on the same data folder, so a
 * second launch sees what the first one wrote. TypeCode asks the screen for a verification code
 * and then reads back the code the server issued for that phone and opt type. SeesDialog checks a
 * dialog and closes it, so the next command runs with no dialog open.
 */
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs J14–J25 (Taobao, parental gate, account screens, settings) run from the start on the game
/// server stand-in, by a person's taps, and the rules their branches rest on.
/// </summary>
public class AccountSettingsJobsTests : SceneTest
{
    /// <summary>
    /// Each character's index in this string is the digit it names, so IndexOf turns a gate item's
    /// title back into a digit from 0 to 9, or -1 for a title not in the string.
    /// </summary>
    const string Numerals = "零壹贰叁肆伍陆柒捌玖";

    /// <summary>Launches the app (or relaunches it on the same data folder), with these PlayerPrefs saved before.</summary>
    void Start(string prefs = null)
    {
        // The old scene is disposed first, but the data folder is kept, so a relaunch reads the
        // files and PlayerPrefs the earlier run left behind.
        if (scene != null) scene.Dispose();
        Directory.CreateDirectory(data);
        // The prefs file is written before StartScene, so it is already on disk when the scene
        // launches.
        if (prefs != null) File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), prefs);
        StartScene();
    }

    /// <summary>Launches the app and logs in with the start's commands (each line settles).</summary>
    new void Login(string account = "13800000001", string password = "123456")
    {
        // Each Login begins a fresh launch through Start, replacing any scene already running;
        // `new` hides the base class's Login.
        Start();
        Run("type UILogin PhoneNumber_InputField " + account, "type UILogin Password_InputField " + password, "tap UILogin OnLogin");
    }

    void IsTop(string screen)
    {
        // The failure message holds the whole screen dump and the log, so a wrong screen shows
        // what was on top and what led there.
        Assert.True(Top == screen, Show() + log);
    }

    /// <summary>
    /// Every account value is stored under a "UserInfo_" prefix; tests compare against an empty
    /// result for values that were cleared.
    /// </summary>
    static string Pref(string key) { return PlayerPrefs.GetString("UserInfo_" + key); }

    void SeesDialog(string text)
    {
        // This matches only a dialog with exactly one confirm button; confirming it afterwards
        // closes it before the test's next command.
        Assert.Contains("-- dialog: " + text + " [确定]", Show());
        Run("tap MessageBox OnConfirm");
    }

    /// <summary>Gets a code for the phone on the screen and types the one the server sent.</summary>
    void TypeCode(string screen, string phone, string optType)
    {
        // The code can only be read after OnGetCode has made the server issue one for this phone.
        Run("type " + screen + " PhoneNumber_InputField " + phone, "tap " + screen + " OnGetCode");
        // optType picks which issued code is read: these tests pass "1" when registering, "2" when
        // resetting a password, "3" when binding a phone to a password account and "4" when
        // binding one to a third-party account.
        Run("type " + screen + " Code_InputField " + scene.Server.LastVcode(phone, optType));
    }

    // ---- one test a job ----

    [Fact]
    public void J14_ShareButtonOpensTheTaobaoShopInTheBrowserWithoutTheTaobaoApp()
    {
        Login();
        Run("tap UIMain OnClickBTN Share_BTN");
        // The share must go through OpenURL, and nothing named openTaobao may appear in the log.
        Assert.Contains("OpenURL: http://shop.m.taobao.com/shop/shop_index.htm?shop_id=123456789", log.ToString());
        Assert.DoesNotContain("openTaobao", log.ToString());
    }

    [Fact]
    public void J15_ParentalGateOpensSettingsAfterThreeRightDigitsAndRerollsOnAWrongOne()
    {
        Login();
        Run("tap UIMain OnClickBTN Setup_BTN");
        const string items = "PopUIParentalControl/[MainPanel]/ItemPanel/Item1 (";
        // digit reads an item's title back to its value; open reads whether the item's button
        // still accepts taps, and an item already answered is no longer interactable.
        Func<int, int> digit = i => Numerals.IndexOf(Find<Text>(items + i + ")/Title").text);
        Func<int, bool> open = i => Find<Button>(items + i + ")").interactable;
        // The tap goes straight to the numbered digit button and then settles the scene, so each
        // digit is handled before the next check.
        Action<int> tap = d => { Commands.Tap("PopUIParentalControl/[MainPanel]/NumberPanel/Number1 (" + d + ")", null, null); scene.Settle(); };

        // One right digit disables only the first item; the wrong tap that follows must make all
        // three items interactable again.
        tap(digit(0));
        Assert.False(open(0));
        tap(9); // 玖 is never shown: always wrong
        Assert.True(open(0) && open(1) && open(2));
        // After the reroll every shown digit must lie in 0..8, consistent with 玖 never appearing.
        Assert.True(Enumerable.Range(0, 3).All(i => digit(i) >= 0 && digit(i) <= 8));
        tap(digit(0));
        tap(digit(1));
        tap(digit(2));
        IsTop("UISetup");
        Assert.DoesNotContain("PopUIParentalControl", Show());
    }

    [Fact]
    public void J16_RegisterFromLoginThenLogInWithTheNewAccount()
    {
        Start();
        Run("tap UILogin OnRegister");
        IsTop("UIRegister");
        Run("type UIRegister PhoneNumber_InputField 13900000009");
        // Commands.Tap does not settle, so the button label is read at the first second of its
        // countdown; Settle afterwards lets the request finish.
        Commands.Tap("UIRegister", "OnGetCode", null);
        Assert.Contains("GetCodeBTN/getCodeTxt: 60s", Show());   // the countdown on the button's label
        Settle();
        Run("type UIRegister Code_InputField " + scene.Server.LastVcode("13900000009", "1"));
        Run("tap UIRegister OnNext", "type UIRegister Password1_InputField 654321", "type UIRegister Password2_InputField 654321", "tap UIRegister OnSure");
        // A new registration returns to login with the phone filled in and nobody logged in; the
        // success dialog must be closed before the password is typed.
        IsTop("UILogin");
        Assert.Contains("PhoneNumber_InputField [input]: 13900000009", Show());
        Assert.False(UserInfo.IsLogin);
        SeesDialog("注册成功");
        Run("type UILogin Password_InputField 654321", "tap UILogin OnLogin");
        IsTop("UIMain");
    }

    [Fact]
    public void J17_ThirdPartyLoginNeedsTheAppThenLogsInOrBindsAPhoneFirst()
    {
        Start();
        Run("tap UILogin OnThirdPlatformLogin WX");
        SeesDialog("您未安装微信客户端！");
        // Each entry names an installed app and the id its sign-in returns: the first id belongs
        // to a known account and logs straight in, while the second is unknown and leads to phone
        // binding.
        PhoneApps.Installed = "WX=wx_openid_demo,QQ=qq_openid_new";
        Run("tap UILogin OnThirdPlatformLogin WX");   // WeChat's code goes through its sign-in service's stand-in
        IsTop("UIMain");
        // A third-party login stores the platform as the account type, its id as the account
        // value, the linked phone, and an empty password.
        Assert.Equal(new[] { "WX", "wx_openid_demo", "13800000003", "" }, new[] { Pref("AccountType"), Pref("AccountValue"), Pref("PhoneNumber"), Pref("PassWord") });
        Run("open UISetup", "tap UISetup OnClickBTN Quit_BTN", "tap UILogin OnThirdPlatformLogin QQ");
        IsTop("UIBindPhone");
        TypeCode("UIBindPhone", "13900000077", "4");
        Run("tap UIBindPhone OnSure");
        IsTop("UIMain");
        // The second sign-in with the same id goes straight home, which shows the binding lives on
        // the server and not in the bind screen.
        Run("open UISetup", "tap UISetup OnClickBTN Quit_BTN", "tap UILogin OnThirdPlatformLogin QQ");   // the binding is kept
        IsTop("UIMain");
        Assert.Equal("13900000077", Pref("PhoneNumber"));
    }

    [Fact]
    public void J18_AnAccountWithoutPhoneBindsOneAndGoesHome()
    {
        // A login name that is not a phone number opens UIBindPhone instead of the home screen.
        Login("parent@example.com");
        IsTop("UIBindPhone");
        TypeCode("UIBindPhone", "13900000006", "3");
        Run("tap UIBindPhone OnSure");
        IsTop("UIMain");
        // Binding replaces the stored PhoneNumber with the bound number; the profile then shows it
        // too.
        Assert.Equal("13900000006", Pref("PhoneNumber"));
        Run("open UIUserInfo");
        Assert.Contains("PhoneNumber: 13900000006", Show());
    }

    [Fact]
    public void J19_ForgottenPasswordIsResetFromLoginAndTheNewOneLogsIn()
    {
        Start();
        Run("tap UILogin OnForgetPassword");
        // Reached from login, the phone field is editable; the settings path in
        // ChangingThePasswordFromSettings locks it.
        Assert.True(Find<InputField>("UIResetPassword/PhoneNumber_InputField").interactable);
        TypeCode("UIResetPassword", "13800000002", "2");
        Run("tap UIResetPassword OnNext", "type UIResetPassword Password1_InputField abcdef", "type UIResetPassword Password2_InputField abcdef", "tap UIResetPassword OnSure");
        IsTop("UILogin");
        // After a reset the stored identity is the phone with the new password, so only the
        // password needs typing to log in.
        Assert.Equal(new[] { "Phone", "13800000002", "abcdef" }, new[] { Pref("AccountType"), Pref("AccountValue"), Pref("PassWord") });
        Run("type UILogin Password_InputField abcdef", "tap UILogin OnLogin");
        IsTop("UIMain");
    }

    [Fact]
    public void J20_LogOutFromSettingsReturnsToLoginWithThePhoneKept()
    {
        Login();
        Run("open UISetup", "tap UISetup OnClickBTN Quit_BTN");
        IsTop("UILogin");
        Assert.Contains("PhoneNumber_InputField [input]: 13800000001", Show());
        Assert.False(UserInfo.IsLogin);
        // Logging out keeps the account value, so the phone stays in the login field, but it
        // empties the saved password.
        Assert.Equal(new[] { "13800000001", "" }, new[] { Pref("AccountValue"), Pref("PassWord") });
    }

    [Fact]
    public void J21_SettingsShowTheSchoolAndSaveTheSoundToggle()
    {
        Login();
        Run("open UISetup");
        Assert.Contains("schoolNameTxt: 阳光幼儿园", Show());
        Run("set UISetup soundToggle off");
        // The default of 1 makes a missing key fail this check; only an explicitly saved 0 passes.
        Assert.Equal(0, PlayerPrefs.GetInt("_SaveSoundEnabled_", 1));   // what the music does: J56
    }

    [Fact]
    public void J22_ProfileShowsTheAccountAndTheNicknameIsChanged()
    {
        Login();
        Run("open UIUserInfo");
        string seen = Show();
        // Field labels, including SchollAddr, are matched exactly as the screen renders them.
        foreach (string s in new[] { "NickName: 小明妈妈", "PhoneNumber: 13800000001", "SchoolName: 阳光幼儿园", "SchollAddr: 幸福路1号" }) Assert.Contains(s, seen);
        Run("tap UIUserInfo OnBtn 1", "type UIUserInfo NickName_InputField 小红妈妈", "tap UIUserInfo OnBtn 0");
        Assert.Contains("NickName: 小红妈妈", Show());
        // Leaving and reopening the profile proves the nickname was saved, not just drawn on the
        // open screen.
        Run("back", "open UIUserInfo");
        Assert.Contains("NickName: 小红妈妈", Show());
    }

    [Fact]
    public void J23_ClearCacheDeletesTheDownloadsAndMarksButKeepsTheSettings()
    {
        Login();
        // The files expected to go are media, images, zips, the account's cached UI data, .apk
        // files in both letter cases, and a file under the folder named after the last part of the
        // DCIM path.
        string[] gone = { "Medias/a.mp4", "Medias/Videos/b.mp4", "Images/c.png", "Zips/d.zip", "UIDatas/13800000001UINewsList", "app_2.apk", "APP.APK", Path.GetFileName(Utility.GUFunc.GetDCIMPath()) + "/e.dat" };
        foreach (string f in gone.Concat(new[] { "keep.txt" }))
        {
            // Nested paths need their folders created before the file can be written.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(data, f)));
            File.WriteAllText(Path.Combine(data, f), "x");
        }
        Run("open UISetup", "tap UISetup OnClickBTN Clear_BTN");
        SeesDialog("清理完成");
        Assert.DoesNotContain(gone, f => File.Exists(Path.Combine(data, f)));
        // An unrelated file and the PlayerPrefs file must survive the clear, so settings are kept.
        Assert.True(File.Exists(Path.Combine(data, "keep.txt")) && File.Exists(Path.Combine(data, "PlayerPrefs.json")));
        Assert.True(ARWordModule.IsNeedClear);
    }

    /// <summary>The share goes to the phone by its bridge (ShareLibary, J58) and the answer comes back to the screen.</summary>
    [Fact]
    public void J24_AboutUsShowsShareCoinsAndSharingSavesTheQRCodeForTheMissingApps()
    {
        Login();
        Run("open UIAboutUs");
        Assert.Contains("txtShare: 今日分享获得<color=#FF0000FF>0</color>龙币，累计分享获得<color=#FF0000FF>10</color>龙币。", Show());
        Run("tap UIAboutUs OnShareEx 1");
        // Share option 1 must first write the QR image (more than 100 bytes) and then report the
        // missing app.
        Assert.True(new FileInfo(Path.Combine(data, "ImgQR.jpg")).Length > 100);
        SeesDialog("您未安装微信！");
        Run("tap UIAboutUs OnShareEx 3");
        SeesDialog("您未安装微博！");
    }

    [Fact]
    public void J25_RestTimeChoiceGoesToThePhoneAndIsShownSelected()
    {
        Login();
        Run("open UISetup", "tap UISetup OnClickBTN Time_BTN");
        const string item = "PopUIResttime/[MainPanel]/ItemPanel/Item1 (";
        Assert.Equal("不限制,15分钟,30分钟,45分钟,60分钟", string.Join(",", Enumerable.Range(0, 5).Select(i => Find<Text>(item + i + ")/Title").text)));
        // Item index 2 is the 30-minute option: 30 × 60 × 1000 = 1,800,000 milliseconds is what
        // the app writes to the parental_control_time file.
        Commands.Tap(item + "2)", null, null);
        scene.Settle();
        Assert.Equal("1800000", File.ReadAllText(Path.Combine(data, "parental_control_time")));
        // Only the chosen item is non-interactable; that is how the pop-up marks the current
        // choice.
        Assert.Equal(new[] { true, true, false, true, true }, Enumerable.Range(0, 5).Select(i => Find<Button>(item + i + ")").interactable));
    }

    // ---- rules the jobs' branches rest on ----

    /// <summary>The register and reset screens' checks on input, in order, and the server's refusals.</summary>
    [Theory]
    [InlineData("UIRegister", "OnRegister", "13900000009", "1", "13800000001", "该手机号已注册")]
    [InlineData("UIResetPassword", "OnForgetPassword", "13800000002", "2", "13900000005", "该手机号未注册")]
    public void CodeScreensCheckTheirInputAndShowTheServersRefusals(string screen, string open, string phone, string opt, string refused, string refusal)
    {
        Start();
        // A ten-digit phone is refused at OnGetCode with an inline prompt line (hence only ": "
        // before the text), not a dialog.
        Run("tap UILogin " + open, "type " + screen + " PhoneNumber_InputField 1390000000", "tap " + screen + " OnGetCode");
        Assert.Contains(": 请输入11位手机号", Show());
        // The refused number is already registered (register screen) or unknown (reset screen);
        // after the server's refusal the code button is re-enabled and relabeled for resending.
        Run("type " + screen + " PhoneNumber_InputField " + refused, "tap " + screen + " OnGetCode");
        SeesDialog(refusal);
        Assert.True(Find<Button>(screen + "/GetCodeBTN").interactable);
        Assert.Contains("getCodeTxt: 重新发送", Show());
        // The phone is valid here, so an empty code gets the code prompt; at the next step a
        // ten-digit phone gets the phone prompt even though the code is still empty, showing the
        // phone is checked first.
        Run("tap " + screen + " OnNext");
        SeesDialog("请输入6位验证码");
        Run("type " + screen + " PhoneNumber_InputField 1390000000", "tap " + screen + " OnNext");
        SeesDialog("请输入11位手机号");
        TypeCode(screen, phone, opt);
        string code = scene.Server.LastVcode(phone, opt);
        // The wrong code keeps the first five digits and swaps the last between 0 and 1: 123450
        // becomes 123451, and 123457 becomes 123450. It always differs from the real code, and the
        // screen must stay on Step1.
        Run("type " + screen + " Code_InputField " + code.Substring(0, 5) + (code[5] == '0' ? '1' : '0'), "tap " + screen + " OnNext");
        SeesDialog("验证码错误");
        Assert.True(Commands.Resolve(screen + "/Step1").activeInHierarchy);
        Run("type " + screen + " Code_InputField " + code, "tap " + screen + " OnNext");
        Assert.True(Commands.Resolve(screen + "/Step2").activeInHierarchy);
        // Three pairs are refused in turn: a five-character new password, a 19-character
        // confirmation (over the 6–18 range), and two valid but different passwords.
        foreach (string[] p in new[] { new[] { "12345", "123456", "请输入6-18位新密码" }, new[] { "123456", "1234567890123456789", "请输入6-18位确认密码" }, new[] { "123456", "654321", "两次输入的密码不一致" } })
        {
            Run("type " + screen + " Password1_InputField " + p[0], "type " + screen + " Password2_InputField " + p[1], "tap " + screen + " OnSure");
            SeesDialog(p[2]);
        }
        IsTop(screen);
    }

    [Fact]
    public void BindPhoneChecksItsInputAndShowsTheServersRefusals()
    {
        Login("parent@example.com");
        // The same ten-digit phone is refused as a toast at OnGetCode but as a dialog at OnSure.
        Run("type UIBindPhone PhoneNumber_InputField 1390000000", "tap UIBindPhone OnGetCode");
        Assert.Contains("-- toast: 请输入11位手机号", Show());
        Run("tap UIBindPhone OnSure");
        SeesDialog("请输入11位手机号");
        Run("type UIBindPhone PhoneNumber_InputField 13800000002", "tap UIBindPhone OnGetCode");
        SeesDialog("该手机号已被绑定");
        Assert.True(Find<Button>("UIBindPhone/GetCodeBTN").interactable);
        // A five-digit code is refused before any server check.
        Run("type UIBindPhone Code_InputField 12345", "tap UIBindPhone OnSure");
        SeesDialog("请输入6位验证码");
        TypeCode("UIBindPhone", "13900000006", "3");
        string code = scene.Server.LastVcode("13900000006", "3");
        Run("type UIBindPhone Code_InputField " + code.Substring(0, 5) + (code[5] == '0' ? '1' : '0'), "tap UIBindPhone OnSure");
        SeesDialog("验证码错误");
        IsTop("UIBindPhone");
        // None of the refusals changed the stored PhoneNumber, which still holds the login name.
        Assert.Equal("parent@example.com", Pref("PhoneNumber"));
    }

    /// <summary>An unknown third-party account binds a phone (opt_type 4) and becomes the stored identity; logging out forgets it.</summary>
    [Fact]
    public void UnknownThirdPartyAccountBindsAPhoneAndLoggingOutForgetsIt()
    {
        Start();
        // The library's sign-in is called directly with a platform id the server doesn't know, and
        // its result is sent to UserInfo the way a login-screen success would be.
        ThirdPlatformLoginLibary.SimpleLogin("Sina", "sina_uid_new", v => UserInfo.SendMsg("OnThirdPlatformLoginSucc", v));
        scene.Settle();
        IsTop("UIBindPhone");
        TypeCode("UIBindPhone", "13900000008", "4");
        Run("tap UIBindPhone OnSure");
        IsTop("UIMain");
        Assert.Equal(new[] { "Sina", "sina_uid_new", "13900000008", "" }, new[] { Pref("AccountType"), Pref("AccountValue"), Pref("PhoneNumber"), Pref("PassWord") });
        Run("open UISetup", "tap UISetup OnClickBTN Quit_BTN");
        IsTop("UILogin");
        // Logging out clears the third-party account value, so the relaunch below must stay on
        // login and not sign in by itself.
        Assert.Equal("", Pref("AccountValue"));
        Start();
        IsTop("UILogin");
        Assert.False(UserInfo.IsLogin);
    }

    [Fact]
    public void ChangingThePasswordFromSettingsUsesTheAccountsPhoneAndGoesHome()
    {
        Login("13800000002");
        Run("open UISetup", "tap UISetup OnClickBTN PassWord_BTN");
        // Opened from settings, the phone field is locked and filled with the account's phone, so
        // OnGetCode works with no typing.
        Assert.False(Find<InputField>("UIResetPassword/PhoneNumber_InputField").interactable);
        Assert.Contains("PhoneNumber_InputField [input]: 13800000002", Show());
        Run("tap UIResetPassword OnGetCode");
        Run("type UIResetPassword Code_InputField " + scene.Server.LastVcode("13800000002", "2"));
        Run("tap UIResetPassword OnNext", "type UIResetPassword Password1_InputField 1234567", "type UIResetPassword Password2_InputField 1234567", "tap UIResetPassword OnSure");
        // This path returns home, not to login, and stores the new password.
        IsTop("UIMain");
        Assert.Equal("1234567", Pref("PassWord"));
    }

    [Fact]
    public void AnAccountOutsideASchoolSeesNoSchoolAndAnEmptyNicknameIsRefused()
    {
        Login("13800000002");
        Run("open UISetup");
        // An account with no school shows no school line in settings and no school fields in the
        // profile.
        Assert.DoesNotContain("schoolNameTxt", Show());
        Run("open UIUserInfo");
        Assert.DoesNotContain("School", Show());
        Assert.DoesNotContain("SchollAddr", Show());
        // A type command with no text empties the field.
        Run("tap UIUserInfo OnBtn 1", "type UIUserInfo NickName_InputField", "tap UIUserInfo OnBtn 0");
        SeesDialog("请输入昵称");
        Run("back", "open UIUserInfo");
        // The refused empty nickname leaves the saved one unchanged.
        Assert.Contains("NickName: 豆豆爸爸", Show());
    }

    /// <summary>Sharing waits for the QR code; the share apps' answers "from#code" give their texts.</summary>
    [Fact]
    public void SharingWaitsForTheQRCodeAndTheShareAnswerGivesItsText()
    {
        Login();
        UIManager.OpenUI("UIAboutUs");
        // The screen is opened without settling and frames are stepped only until it is on top (at
        // most 30), so the QR download is still pending when share 2 is tapped.
        for (int i = 0; i < 30 && Top != "UIAboutUs"; i++) scene.Frame();
        Commands.Tap("UIAboutUs", "OnShareEx", "2");
        SeesDialog("二维码下载中,暂时不能分享！");
        // By this second tap the QR code has arrived, so sharing goes ahead and stops at the
        // missing app.
        Run("tap UIAboutUs OnShareEx 2");
        SeesDialog("您未安装微信！");
        foreach (string[] a in new[] { new[] { "1#0", "分享成功！" }, new[] { "3#2", "分享失败！" } })
        {
            // Share answers are "from#code" strings; 0 after the # gives the success text and 2
            // the failure text, each checked after the scene settles.
            Host.UnitySendMessage("shareLibary", "ReceiveMessage", a[0]);
            scene.Settle();
            SeesDialog(a[1]);
        }
    }

    /// <summary>The rest-time pop-up shows the phone's limit; a value that is no option is reset to no limit.</summary>
    [Theory]
    [InlineData("2700000", 3, "2700000")]
    [InlineData("1234", 0, "0")]
    public void RestTimeShowsThePhonesLimitAndResetsAnUnknownOne(string stored, int selected, string after)
    {
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "parental_control_time"), stored);
        Start();
        Run("popup PopUIResttime");
        // Every item but the selected one must be interactable; a stored 2700000 ms (45 minutes)
        // selects index 3.
        Assert.Equal(Enumerable.Range(0, 5).Select(i => i != selected), Enumerable.Range(0, 5).Select(i => Find<Button>("PopUIResttime/[MainPanel]/ItemPanel/Item1 (" + i + ")").interactable));
        // A stored 1234 matches no option, so index 0 is selected and the file is rewritten to 0,
        // while a known value is left as it was.
        Assert.Equal(after, File.ReadAllText(Path.Combine(data, "parental_control_time")));
    }
}
