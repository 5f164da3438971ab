using System;
using System.IO;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// What the tests on the started scene share: a data folder of the test's own, the log (the console) kept,
/// the start's taps and what a person sees; Dispose ends the app, resets what the tests set and removes the folder.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string data;
    protected readonly StringWriter log = new StringWriter();
    readonly TextWriter stdout = Console.Out;
    protected Scene scene;
    /// <summary>A game server stand-in of the test's own (Server), or null.</summary>
    protected GameServer.Server own;

    protected SceneTest()
    {
        data = Path.Combine(Path.GetTempPath(), GetType().Name + "-" + Guid.NewGuid().ToString("N"));
        Console.SetOut(log);
    }

    public void Dispose()
    {
        if (scene != null) scene.Dispose();
        if (own != null) own.Dispose();
        AndroidDevice.QRCodeText = AndroidDevice.AlbumFolder = PhoneApps.Installed = string.Empty;
        AndroidDevice.FreeStorage = -1;
        Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        UINews.leftGoodNewsCount = 0; // a static: it ends with the app's process
        Host.Reset();
        Console.SetOut(stdout);
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }

    /// <summary>Starts the app on the data folder, on the server at url (else a server stand-in of the scene's own), and settles.</summary>
    protected void StartScene(string url = null, RuntimePlatform platform = RuntimePlatform.Android)
    {
        scene = Scene.Start(url, data, platform);
        Settle();
    }

    /// <summary>Runs frames until the requests settle.</summary>
    protected void Settle() { scene.Settle(); }

    /// <summary>What a person sees: the top screen, its texts, pop-ups, the dialog and the toast.</summary>
    protected string Show() { return new Commands(scene, TextWriter.Null).Show(); }

    /// <summary>Taps (Commands.Tap) and runs frames until the requests settle; returns what a person sees.</summary>
    protected string Tap(string path, string method = null, string arg = null)
    {
        Commands.Tap(path, method, arg);
        Settle();
        return Show();
    }

    protected string Open(string screen, params object[] args)
    {
        UIManager.OpenUI(screen, args);
        Settle();
        return Show();
    }

    protected string Back()
    {
        Host.PressBack();
        Settle();
        return Show();
    }

    /// <summary>Types the account and password into UILogin and taps its login; returns what a person sees.</summary>
    protected string Login(string account = "13800000001", string password = "123456")
    {
        Commands.Type("UILogin", "PhoneNumber_InputField", account);
        Commands.Type("UILogin", "Password_InputField", password);
        return Tap("UILogin", "OnLogin");
    }

    /// <summary>Runs the start's command lines; one it can't carry out fails the test.</summary>
    protected void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            var said = new StringWriter();
            new Commands(scene, said).Run(line);
            Assert.False(said.ToString().StartsWith("! "), line + "\n" + said + log);
        }
    }

    /// <summary>Starts a game server stand-in of the test's own on the seed as edit changes its text (kept in the data folder).</summary>
    protected GameServer.Server Server(Func<string, string> edit)
    {
        string file = Path.Combine(data, "seed.json");
        Directory.CreateDirectory(data);
        File.WriteAllText(file, edit(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json"))));
        own = new GameServer.Server(file);
        own.Start();
        return own;
    }

    /// <summary>The same on the seed with settings changed by (old, new) pairs ("\"force_ver\": false", "\"force_ver\": true"...).</summary>
    protected GameServer.Server Server(params string[] edits)
    {
        return Server(seed =>
        {
            for (int i = 0; i + 1 < edits.Length; i += 2)
            {
                Assert.Contains(edits[i], seed);
                seed = seed.Replace(edits[i], edits[i + 1]);
            }
            return seed;
        });
    }

    protected static string Top { get { return UIManager.GetCurrShowUIName(); } }

    protected static T Find<T>(string path) { return Commands.Resolve(path).GetComponent<T>(); }

    /// <summary>The toast on screen, or null.</summary>
    protected static string Toast
    {
        get
        {
            MessageBox mb = MessageBox.Self;
            return mb && mb.rtOnlyTxt.gameObject.activeInHierarchy ? mb.txtOnlytext.text : null;
        }
    }
}
