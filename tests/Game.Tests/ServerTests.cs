using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The game server stand-in's rules the jobs rest on, through the app's own HttpTask/HttpMgr in the started scene.</summary>
[Collection("Host")]
public class ServerTests : SceneTest
{
    public ServerTests()
    {
        StartScene();
    }

    /// <summary>Sends a form post as the scripts do and runs frames until its answer: null text for a failure.</summary>
    string Send(string path, string token, params string[] form)
    {
        string answer = null;
        bool done = false;
        var task = new HttpTask(path, token, (text, succ) => { answer = succ ? text : null; done = true; });
        for (int i = 0; i + 1 < form.Length; i += 2) task.AddValue(form[i], form[i + 1]);
        HttpMgr.AddTask(task);
        for (int i = 0; i < 900 && !done; i++) scene.Frame();
        Assert.True(done, path + " got no answer");
        return answer;
    }

    T Send<T>(string path, string token, params string[] form)
    {
        string text = Send(path, token, form);
        Assert.NotNull(text);
        return JsonUtility.FromJson<T>(text);
    }

    string Token(string name, string password = "123456")
    {
        return Send<LoginMsg>("/api/0/auth/app/login", "", "login_name", name, "password", password).data.access_token;
    }

    [Fact]
    public void ANewerLoginMakesTheOlderTokenAnswer401AndTheAppShowsLoginElsewhereOverUILogin()
    {
        Assert.Equal("账号或密码错误", Send<LoginMsg>("/api/0/auth/app/login", "", "login_name", "13800000001", "password", "654321").msg);
        Login();
        Assert.Equal("UIMain", UIManager.GetCurrShowUIName());
        string older = UserInfo.Self.Accesstoken, newer = Token("13800000001");
        Assert.NotEqual(older, newer);

        Assert.Null(Send("/api/1/app/home", older));
        scene.Settle();
        Assert.Equal("UILogin", UIManager.GetCurrShowUIName());
        Assert.Contains("-- dialog: 您的账号在另一地方被登录", Show());
        Assert.Equal(0, Send<UIMainMsg>("/api/1/app/home", newer).status);
        Assert.Null(Send("/api/1/app/home", ""));
        Assert.Equal(0, Send<HttpMsgNormal>("/api/0/auth/logout", newer).status);
        Assert.Null(Send("/api/1/app/home", newer));
    }

    [Fact]
    public void VphoneAndRegisterAcceptOnlyTheCodeVcodeSent()
    {
        const string phone = "13900000001";
        Assert.Equal(0, Send<HttpCommonMsg>("/api/0/auth/vcode", "", "opt_type", "1", "phone_no", phone).status);
        string code = scene.Server.LastVcode(phone, "1");
        Assert.Matches("^[0-9]{6}$", code);
        string wrong = code == "000000" ? "111111" : "000000";
        Assert.Equal("验证码错误", Send<HttpCommonMsg>("/api/0/auth/vphone", "", "opt_type", "1", "phone_no", phone, "vcode", wrong).msg);
        string ident = Send<HttpCommonMsg>("/api/0/auth/vphone", "", "opt_type", "1", "phone_no", phone, "vcode", code).data.identity_code;
        Assert.False(string.IsNullOrEmpty(ident));
        Assert.Equal("验证码错误", Send<HttpCommonMsg>("/api/0/auth/vphone", "", "opt_type", "1", "phone_no", phone, "vcode", code).msg);

        string[] register = { "opt_type", "1", "phone_no", phone, "new_pws", "654321", "repeat_pws", "654321", "source_type", "1", "identity_code" };
        Assert.NotEqual(0, Send<HttpResetPSMsg>("/api/0/auth/app/register", "", register.Concat(new[] { "x" + ident }).ToArray()).status);
        Assert.Equal(0, Send<HttpResetPSMsg>("/api/0/auth/app/register", "", register.Concat(new[] { ident }).ToArray()).status);
        Assert.False(string.IsNullOrEmpty(Token(phone, "654321")));
    }

    [Fact]
    public void APaidVideoChargesItsCoinsOnceAndIsRefusedWithoutThem()
    {
        string token = Token("13800000001");
        for (int i = 0; i < 2; i++)
            Assert.EndsWith("/files/video/2.mp4", Send<VideoPlayRequestMsg>("/api/0/video/app/get", token, "id", "2").data.video_uri);
        VideoListMsg list = Send<VideoListMsg>("/api/0/video/app/list", token, "cid", "1", "pn", "1");
        Assert.Equal("45", list.data.pay_balance);
        Assert.Equal("1", list.data.list.Single(v => v.id == "2").is_play);

        Assert.Equal("龙币不足，请充值", Send<VideoPlayRequestMsg>("/api/0/video/app/get", Token("13800000002"), "id", "2").msg);
    }

    [Fact]
    public void ListsPageByPn()
    {
        string token = Token("13800000001");
        var pages = Enumerable.Range(1, 3).Select(pn => string.Join(",",
            Send<VideoListMsg>("/api/0/video/app/list", token, "cid", "1", "q", "", "pn", pn.ToString(), "cat_type", "1").data.list.Select(v => v.video_name))).ToArray();
        Assert.Equal(new[] { "小兔子乖乖,两只老虎,数鸭子", "拔萝卜", "" }, pages);
    }

    [Fact]
    public void AnARWordPackageDownloadsAndZipMgrUnzipsIt()
    {
        string token = Token("13800000001");
        string url = Send<ARWordsPlayRequestMsg>("/api/0/arw/app/get", token, "ar_id", "101").data.arword_url;
        bool? unzipped = null;
        ZipMgr.AddTask(new ZipTask(url, (succ, text) => unzipped = succ));
        for (int i = 0; i < 600 && unzipped == null; i++) scene.Frame();
        Assert.True(unzipped);
        string folder = Path.Combine(AppConfig.ZipFilePath, "101");
        Assert.Equal("JM_CN=兔子\r\nJM_EL=rabbit", File.ReadAllText(Path.Combine(folder, "word.txt")));
        Assert.True(File.Exists(Path.Combine(folder, "word.ab")));
        Assert.True(new FileInfo(Path.Combine(folder, "word.mp3")).Length > 0);
    }
}
