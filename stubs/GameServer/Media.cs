// Stand-in for the game's server: the files it serves, made in code (PNG drawn from its name, silent WAV and MP3, a video blob,
// AR word packages and the update APK as zips).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace GameServer
{
    static class Media
    {
        static uint[] crcTable;

        /// <summary>A 24x24 RGB PNG whose pixels are drawn from its name: images differ, and they don't shrink under 1 KB when saved again.</summary>
        public static byte[] Png(string name)
        {
            const int w = 24;
            uint x = 2166136261;
            foreach (char ch in name) x = (x ^ ch) * 16777619;
            var raw = new byte[w * (1 + w * 3)];
            for (int i = 0; i < raw.Length; i++)
            {
                x ^= x << 13; x ^= x >> 17; x ^= x << 5;
                raw[i] = (byte)(i % (1 + w * 3) == 0 ? 0 : x);
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.NoCompression, true))
                zs.Write(raw, 0, raw.Length);
            var ms = new MemoryStream();
            ms.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            Chunk(ms, "IHDR", new byte[] { 0, 0, 0, w, 0, 0, 0, w, 8, 2, 0, 0, 0 });
            Chunk(ms, "IDAT", z.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
            data.CopyTo(body, 4);
            BE(s, (uint)data.Length);
            s.Write(body, 0, body.Length);
            BE(s, Crc(body));
        }

        static void BE(Stream s, uint v)
        {
            s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
        }

        static uint Crc(byte[] b)
        {
            if (crcTable == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            uint crc = 0xFFFFFFFF;
            foreach (var x in b)
                crc = crcTable[(crc ^ x) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFF;
        }

        /// <summary>0.1 s of silence, 8 kHz mono 16-bit PCM.</summary>
        public static byte[] Wav()
        {
            const int n = 1600;
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + n); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(n); w.Write(new byte[n]);
            return ms.ToArray();
        }

        /// <summary>Five silent MPEG-1 Layer III frames (128 kbit/s, 44.1 kHz, mono; empty side info).</summary>
        public static byte[] Mp3()
        {
            const int frame = 417;
            var b = new byte[frame * 5];
            for (int i = 0; i < b.Length; i += frame)
            {
                b[i] = 0xFF; b[i + 1] = 0xFB; b[i + 2] = 0x90; b[i + 3] = 0xC0;
            }
            return b;
        }

        /// <summary>An MP4 "ftyp" box followed by a "free" box: 2 KB of bytes with no picture.</summary>
        public static byte[] Video()
        {
            var b = new byte[2048];
            new byte[] { 0, 0, 0, 0x18, (byte)'f', (byte)'t', (byte)'y', (byte)'p', (byte)'i', (byte)'s', (byte)'o', (byte)'m', 0, 0, 2, 0,
                (byte)'i', (byte)'s', (byte)'o', (byte)'m', (byte)'m', (byte)'p', (byte)'4', (byte)'1' }.CopyTo(b, 0);
            int free = b.Length - 0x18;
            new byte[] { (byte)(free >> 24), (byte)(free >> 16), (byte)(free >> 8), (byte)free, (byte)'f', (byte)'r', (byte)'e', (byte)'e' }.CopyTo(b, 0x18);
            return b;
        }

        /// <summary>A zip of (name, bytes) pairs.</summary>
        public static byte[] Zip(params object[] entries)
        {
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                for (int i = 0; i + 1 < entries.Length; i += 2)
                {
                    using (var s = zip.CreateEntry((string)entries[i]).Open())
                    {
                        var data = (byte[])entries[i + 1];
                        s.Write(data, 0, data.Length);
                    }
                }
            }
            return ms.ToArray();
        }

        /// <summary>An AR word package as ARWordModule reads it: word.ab, word.mp3, rabbit.mp3 and word.txt.</summary>
        public static byte[] WordZip(Word w)
        {
            return Zip("word.ab", Encoding.UTF8.GetBytes("UnityFS stand-in asset bundle: " + w.en),
                "word.mp3", Mp3(), "rabbit.mp3", Mp3(),
                "word.txt", Encoding.UTF8.GetBytes("JM_CN=" + w.name + "\r\nJM_EL=" + w.en));
        }
    }
}
