/*
 * Checks two behaviours the scripts depend on: an HTTP task sent to a listener that takes the
 * connection but never replies, and the combined "balance/date" string of UserInfo. The
 * constructor points the persistent data path at a fresh temp folder and resets the host, and
 * Dispose resets it again.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The engine behaviours that the scripts rest on, through the scripts themselves.</summary>
public class EngineTests : IDisposable
{
    /// <summary>
    /// A new GUID in "N" form (no dashes) gives each test instance its own data folder.
    /// </summary>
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

    /// <summary>
    /// Runs frames of deltaTime, checking done before each one, for at most the given number of
    /// frames. The 5 ms sleep gives background work, such as the socket request, real time to
    /// progress between frames. With the defaults that is up to 600 frames of 0.1 s, which is 60 s
    /// of host time.
    /// </summary>
    static void RunUntil(Func<bool> done, float deltaTime = 0.1f, int frames = 600)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            Host.Frame(deltaTime);
            Thread.Sleep(5);
        }
    }

    [Fact]
    public void AnHttpTaskWithNoAnswerFailsAsTimedOutOnlyOnceItsTimeIsUp()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);   // takes the request and never answers
        listener.Start();
        AppConfig.HttpRequestUrl = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        new GameObject("HttpMgr").AddComponent<HttpMgr>();
        Host.Frame();
        string result = null;
        HttpMgr.AddTask(new HttpTask("/slow", "token1", (text, succ) => result = succ + ":" + text) { timeOut = 2 });
        // Frames of zero length: 200 of them pass about one real second but no host time, so the 2
        // s time-out cannot fire yet.
        RunUntil(() => result != null, 0f, 200);
        Assert.Null(result);
        // Now 0.1 s frames: about 20 of them reach the 2 s time-out.
        RunUntil(() => result != null);
        listener.Stop();
        Assert.Equal("False:请求超时", result);
    }

    /// <summary>Setting the balance keeps the VIP date after it ("balance/vip").</summary>
    [Fact]
    public void SettingTheBalanceKeepsTheVipDateAfterIt()
    {
        // Only the part before the slash changes. With "30/2027-01-01" and balance 25, the result
        // is "25/2027-01-01".
        UserInfo.Gold = "30/2027-01-01";
        UserInfo.Balance = 25;
        Assert.Equal("25/2027-01-01", UserInfo.Gold);
    }
}
