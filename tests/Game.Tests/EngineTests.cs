using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The engine behaviours that the scripts rest on, through the scripts themselves.</summary>
public class EngineTests : IDisposable
{
    readonly string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    public EngineTests()
    {
        Host.PersistentDataPath = data;
        Host.Reset();
    }

    public void Dispose()
    {
        Host.Reset();
    }

    static void RunUntil(Func<bool> done, float deltaTime = 0.1f, int frames = 600)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            Host.Frame(deltaTime);
            Thread.Sleep(5);
        }
    }

    [Fact]
    public void HttpMgrAnswersTimesOutAndSendsALoginElsewhereBackToLogin()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        var forms = new List<string>();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                forms.Add(new StreamReader(ctx.Request.InputStream).ReadToEnd());
                if (ctx.Request.Url.AbsolutePath == "/slow") continue;
                byte[] body = Encoding.UTF8.GetBytes(ctx.Request.Url.AbsolutePath == "/401" ? "{\"status\":401,\"msg\":\"error\"}" : "{\"status\":0}");
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }) { IsBackground = true }.Start();
        AppConfig.HttpRequestUrl = "http://127.0.0.1:" + port;

        new GameObject("HttpMgr").AddComponent<HttpMgr>();
        Host.Frame();
        var results = new Dictionary<string, string>();
        foreach (string path in new[] { "/ok", "/401", "/slow" })
        {
            HttpTask task = new HttpTask(path, "token1", (text, succ) => results[path] = succ + ":" + text);
            task.AddValue("pn", "2");
            task.timeOut = path == "/slow" ? 2 : 20; // the answered ones are not timed out on a busy machine
            HttpMgr.AddTask(task);
        }
        RunUntil(() => results.Count == 3);
        listener.Close();

        Assert.Equal("True:{\"status\":0}", results["/ok"]);
        Assert.Equal("False:", results["/401"]);
        Assert.Equal("False:请求超时", results["/slow"]);
        Assert.Contains("access_token=token1&pn=2", forms);
    }

    [Fact]
    public void UserInfoSavesThroughPlayerPrefsAcrossARestart()
    {
        UserInfo info = new GameObject("UserInfo").AddComponent<UserInfo>();
        Host.Frame();
        info.AccountType = "Phone";
        info.AccountValue = "13800000001";
        Host.Frame();

        Host.Reset();
        info = new GameObject("UserInfo").AddComponent<UserInfo>();
        Host.Frame();

        Assert.Same(info, UserInfo.Self);
        Assert.Equal("Phone", info.AccountType);
        Assert.Equal("13800000001", info.AccountValue);
        Assert.False(UserInfo.IsLogin);
    }

    [Theory]
    [InlineData("30", 30, "", 25, "25")]
    [InlineData("30/2027-01-01", 30, "2027-01-01", 25, "25/2027-01-01")]
    [InlineData("2027-01-01", 0, "2027-01-01", 25, "2027-01-01")]
    public void GoldHoldsBalanceAndVip(string gold, int balance, string vip, int newBalance, string newGold)
    {
        UserInfo.Gold = gold;
        Assert.Equal(balance, UserInfo.Balance);
        Assert.Equal(vip, UserInfo.Vip);
        UserInfo.Balance = newBalance;
        Assert.Equal(newGold, UserInfo.Gold);
    }

    [Fact]
    public void AutoLoginWithoutNetworkRetriesByInvoke()
    {
        Host.InternetReachability = NetworkReachability.NotReachable;
        try
        {
            UserInfo info = new GameObject("UserInfo").AddComponent<UserInfo>();
            Host.Frame();
            info.AccountType = "Phone";
            info.AccountValue = "13800000001";
            info.PassWord = "123456";
            info.AutoLogin();
            Assert.True(info.IsInvoking("AutoLogin"));
            UserInfo.autoLoginSpace = 0.5f;
            RunUntil(() => false, 0.2f, 10);
            Assert.True(info.IsInvoking("AutoLogin"));
            Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            RunUntil(() => !info.IsInvoking("AutoLogin"));
            Assert.False(info.IsInvoking("AutoLogin"));
        }
        finally
        {
            Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            UserInfo.autoLoginSpace = 15;
        }
    }
}
