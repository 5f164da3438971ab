// Stands in for Unity's player: it starts the app as the player would on a phone. It builds the
// scene and the prefabs that Unity would load (Scene, Prefabs), points the app at its game server,
// runs the frame loop at about 30 frames a second and takes a person's taps from standard input,
// one command a line (Commands), printing what the screen shows after each.
//   dotnet run --project stubs/Player [-- --server URL] [--data DIR] [--platform Android|IPhonePlayer]
//                                     [--qrcode TEXT] [--album DIR] [--storage MB] [--apps LIST]
// Settings: --server / GAME_SERVER_URL (else the game server stand-in runs on 127.0.0.1 at a free
// port), --data / UNITY_DATA_PATH (Application.persistentDataPath; default a folder under the home
// folder), --platform (Android by default), --qrcode (the card held up to the phone's camera when
// the QR scanner opens; none: the user backs out), --album (the folder of the phone's album).
// --storage MB: the free storage the phone reports (default: what the data folder's disk has).
// --apps WX=<openid>,QQ=<openid>,Sina=<uid>,TaoBao: the third-party apps on the phone, with the account signed
// in to each login app (default: none).
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            string data = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
            RuntimePlatform platform = RuntimePlatform.Android;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--server") server = args[i + 1];
                else if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--qrcode") AndroidDevice.QRCodeText = args[i + 1];
                else if (args[i] == "--album") AndroidDevice.AlbumFolder = args[i + 1];
                else if (args[i] == "--apps") PhoneApps.Installed = args[i + 1];
                else if (args[i] == "--storage") AndroidDevice.FreeStorage = long.Parse(args[i + 1]) * 1048576;
                else if (args[i] == "--platform") platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[i + 1], true);
                else { Console.Error.WriteLine("usage: Player [--server URL] [--data DIR] [--platform Android|IPhonePlayer] [--qrcode TEXT] [--album DIR] [--storage MB] [--apps LIST]"); return 2; }
            }
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            using (Scene scene = Scene.Start(server, data, platform, realTime: true))
            {
                var commands = new Commands(scene, Console.Out);
                scene.Settle();
                Console.Write(commands.Show());
                var lines = new BlockingCollection<string>();
                new Thread(() =>
                {
                    string line;
                    while ((line = Console.ReadLine()) != null) lines.Add(line);
                    lines.CompleteAdding();
                }) { IsBackground = true }.Start();
                while (!Host.QuitRequested)
                {
                    string line;
                    if (lines.TryTake(out line))
                    {
                        Console.WriteLine("> " + line);
                        if (!commands.Run(line)) break;
                    }
                    else if (lines.IsCompleted) break;
                    else scene.Frame();
                }
            }
            return 0;
        }
    }
}
