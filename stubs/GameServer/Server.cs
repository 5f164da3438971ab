// Stand-in for the game's server. It answers every /api/... call the app makes (form posts with access_token first,
// JSON bodies for thridLogin/thridBindPhone) in the JSON shapes the app's message classes read, keeps its state in
// memory (seeded from seed.json) and serves the files its replies point at, on http://127.0.0.1:<port>/ only.
// It also stands in for WeChat's sign-in service (/sns/oauth2/access_token), which the engine stand-in's WWW sends here.
// Billing never pays by itself: orders stay unpaid until a test calls MarkPaid (or AcceptReceipt for an Apple purchase).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class Server : IDisposable
    {
        static readonly JsonSerializerSettings json = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
        static readonly object unauthorized = new { status = 401, msg = "error 401: 登录已失效" };

        readonly object gate = new object();
        readonly Seed db;
        readonly Settings set;
        readonly Random rnd = new Random();
        readonly string secret = Guid.NewGuid().ToString("N");
        readonly Dictionary<string, User> tokens = new Dictionary<string, User>();
        readonly Dictionary<string, string> codes = new Dictionary<string, string>(), sent = new Dictionary<string, string>(), idents = new Dictionary<string, string>();
        readonly Dictionary<string, Order> orders = new Dictionary<string, Order>();
        readonly Dictionary<string, byte[]> uploads = new Dictionary<string, byte[]>();
        readonly HashSet<string> receipts = new HashSet<string>();
        int seq;
        HttpListener listener;

        /// <summary>The server's clock (sign-in days, daily counts, record dates).</summary>
        public Func<DateTime> Clock { get; set; } = () => DateTime.Now;

        /// <summary>"http://127.0.0.1:&lt;port&gt;" once started.</summary>
        public string Url { get; private set; }

        /// <summary>The order created last by to_pay/init_pay or init_applepay.</summary>
        public string LastOrderId { get; private set; }

        public Server(string seedFile = null)
        {
            seedFile = seedFile ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
            db = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(seedFile));
            set = db.settings;
            foreach (var m in db.messages)
                m.id = m.id ?? (++seq).ToString();
        }

        public void Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://127.0.0.1:" + port;
            listener = new HttpListener();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "GameServer" }.Start();
        }

        public void Stop()
        {
            if (listener == null) return;
            try { listener.Close(); } catch (ObjectDisposedException) { }
            listener = null;
        }

        public void Dispose() { Stop(); }

        /// <summary>The 6-digit code last "sent" by /api/0/auth/vcode to this phone for this opt_type, or null.</summary>
        public string LastVcode(string phone, string optType)
        {
            lock (gate) return sent.TryGetValue(phone + "|" + optType, out var c) ? c : null;
        }

        /// <summary>The minutes of use the app has reported for the account (phone or e-mail).</summary>
        public int Minutes(string login)
        {
            lock (gate) return db.users.Where(u => u.phone == login || u.email == login).Select(u => u.minutes).FirstOrDefault();
        }

        /// <summary>The billing side reports the order paid: its coins reach the buyer once. False for an unknown or paid order.</summary>
        public bool MarkPaid(string orderId)
        {
            lock (gate)
            {
                if (orderId == null || !orders.TryGetValue(orderId, out var o) || o.paid) return false;
                o.paid = true;
                o.user.coins += o.coins;
                o.user.charges.Insert(0, new { create_date = Now(), detail = o.product.name, money = o.product.price });
                if (o.coins > 0) Income(o.user, "充值" + o.product.name, o.coins);
                return true;
            }
        }

        /// <summary>Apple's side: the receipt of a purchase its user completed (only a test's own call); one verify that brings it pays its order.</summary>
        public void AcceptReceipt(string receipt)
        {
            lock (gate) receipts.Add(receipt);
        }

        void Loop()
        {
            var l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext c;
                try { c = l.GetContext(); }
                catch (Exception) { break; }
                ThreadPool.QueueUserWorkItem(_ => Handle(c));
            }
        }

        void Handle(HttpListenerContext c)
        {
            try
            {
                var req = c.Request;
                string path = req.Url.AbsolutePath;
                byte[] body;
                using (var ms = new MemoryStream()) { req.InputStream.CopyTo(ms); body = ms.ToArray(); }
                if (path.StartsWith("/files/"))
                {
                    Files(c, path.Substring(7), body);
                    return;
                }
                var p = new Dictionary<string, string>();
                var q = req.QueryString;
                foreach (string k in q) if (k != null) p[k] = q[k];
                string text = Encoding.UTF8.GetString(body);
                if ((req.ContentType ?? "").Contains("json"))
                    foreach (var kv in JObject.Parse(text)) p[kv.Key] = (string)kv.Value;
                else
                {
                    var f = HttpUtility.ParseQueryString(text);
                    foreach (string k in f) if (k != null) p[k] = f[k];
                }
                object reply;
                lock (gate) reply = Api(path, p);
                if (reply == null) Send(c, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                else Send(c, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply, json)));
            }
            catch (Exception e)
            {
                Console.WriteLine("[GameServer] " + e);
                try { c.Response.StatusCode = 500; c.Response.Close(); } catch (Exception) { }
            }
        }

        static void Send(HttpListenerContext c, int code, string type, byte[] data)
        {
            c.Response.StatusCode = code;
            c.Response.ContentType = type;
            c.Response.ContentLength64 = data.Length;
            c.Response.OutputStream.Write(data, 0, data.Length);
            c.Response.Close();
        }

        void Files(HttpListenerContext c, string name, byte[] body)
        {
            string ext = Path.GetExtension(name).ToLowerInvariant();
            if (name.StartsWith("upload/"))
            {
                if (c.Request.HttpMethod == "PUT" || c.Request.HttpMethod == "POST")
                {
                    lock (gate) uploads[name] = body;
                    Send(c, 200, "text/plain", new byte[0]);
                    return;
                }
                byte[] got;
                lock (gate) uploads.TryGetValue(name, out got);
                if (got == null) Send(c, 404, "text/plain", new byte[0]);
                else Send(c, 200, ext == ".png" ? "image/png" : "image/jpeg", got);
                return;
            }
            Word w;
            lock (gate) w = db.words.FirstOrDefault(x => "arw/" + x.id + ".zip" == name);
            if (w != null) { Send(c, 200, "application/zip", Media.WordZip(w)); return; }
            switch (ext)
            {
                case ".png": case ".jpg": case ".jpeg":
                    bool seeded;
                    lock (gate) seeded = Images().Contains(name);
                    if (seeded) { Send(c, 200, "image/png", Media.Png(name)); return; }
                    break;
                case ".mp4": Send(c, 200, "video/mp4", Media.Video()); return;
                case ".wav": Send(c, 200, "audio/wav", Media.Wav()); return;
                case ".mp3": Send(c, 200, "audio/mpeg", Media.Mp3()); return;
                case ".apk": Send(c, 200, "application/vnd.android.package-archive", Media.Zip("AndroidManifest.xml", Encoding.UTF8.GetBytes(set.version_code))); return;
                case ".html": Send(c, 200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes("<html><body><h1>" + name + "</h1></body></html>")); return;
            }
            Send(c, 404, "text/plain", new byte[0]);
        }

        /// <summary>The image files that the seed's replies point at.</summary>
        IEnumerable<string> Images()
        {
            return db.videos.Select(x => "v" + x.id).Concat(db.words.Select(x => "w" + x.id)).Concat(db.video_cats.Concat(db.ar_cats).Select(x => "c" + x.id))
                .Concat(db.articles.Select(x => "a" + x.id)).Append("qr").Select(x => "img/" + x + ".png")
                .Concat(db.messages.SelectMany(m => Ids(m.images))).Concat(db.popups.Select(x => x.link));
        }

        // ---- helpers ----

        static object Ok(object data) { return new { status = 0, msg = "", data }; }
        static object Err(string msg) { return new { status = 1, msg }; }
        string Now() { return Clock().ToString("yyyy-MM-dd HH:mm:ss"); }
        string F(string rel) { return Url + "/files/" + rel; }
        string Abs(string s) { return s == "" || s.StartsWith("http") ? s : F(s); }
        string Img(string kind, string id) { return F("img/" + kind + id + ".png"); }
        static string Flag(bool b) { return b ? "1" : "0"; }

        IEnumerable<T> Page<T>(IEnumerable<T> src, string pn)
        {
            int n;
            if (!int.TryParse(pn, out n) || n < 1) n = 1;
            return src.Skip((n - 1) * set.page_size).Take(set.page_size);
        }

        static bool Has(string text, string q) { return q == "" || (text ?? "").Contains(q); }
        static string[] Ids(string s) { return s.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries); }
        User ByPhone(string phone) { return phone == "" ? null : db.users.FirstOrDefault(u => u.phone == phone); }

        string NewToken(User u)
        {
            if (u.token != null) tokens.Remove(u.token);
            u.token = Guid.NewGuid().ToString("N");
            tokens[u.token] = u;
            return u.token;
        }

        bool UseCode(string phone, string opt, string code)
        {
            string k = phone + "|" + opt;
            if (code == "" || !codes.TryGetValue(k, out var c) || c != code) return false;
            codes.Remove(k);
            return true;
        }

        void Income(User u, string title, int coins)
        {
            u.consumes.Insert(0, new { create_date = Now(), detail = title, coin_amount = coins.ToString(), record_type = "0", target_type = "-1", title });
        }

        /// <summary>Charges a price once per key; false when the balance is short.</summary>
        bool Charge(User u, HashSet<string> paid, string key, int price, string title, string what, out bool charged)
        {
            charged = false;
            if (paid.Contains(key)) return true;
            if (u.coins < price) return false;
            u.coins -= price;
            paid.Add(key);
            charged = price > 0;
            if (charged)
                u.consumes.Insert(0, new { create_date = Now(), detail = what, coin_amount = price.ToString(), record_type = "1", target_type = "1", title });
            return true;
        }

        int Left(User u, string kind)
        {
            string d = Clock().ToString("yyyyMMdd");
            if (u.day != d) { u.day = d; u.used.Clear(); }
            return set.rec_per_day - (u.used.TryGetValue(kind, out var n) ? n : 0);
        }

        int Streak(User u)
        {
            var today = Clock().Date;
            if (u.sign_last == today) return u.sign_count;
            if (u.sign_last == today.AddDays(-1) && u.sign_count < set.sign_days) return u.sign_count;
            return 0;
        }

        object VideoItem(User u, Video v)
        {
            bool play = u.played.Contains("v" + v.id);
            return new { id = v.id, image_uri = Img("v", v.id), is_play = Flag(play), is_watch = play ? 1 : 0, psy_coin = v.psy_coin, video_name = v.name,
                is_buydown = Flag(u.bought.Contains("v" + v.id)), down_coin = v.down_coin, video_type = v.type };
        }

        object VideoData(Video v)
        {
            return new { cid = v.cid, id = v.id, image_uri = Img("v", v.id), video_name = v.name, video_uri = F("video/" + v.id + ".mp4"),
                questions = v.questions.Select(q => new { id = q.id, vid = v.id, content = q.content, answer = q.answer, voice_uri = F("audio/q" + q.id + ".wav"),
                    correct_dub = F("audio/right.wav"), wrong_dub = F("audio/wrong.wav"), items = q.items }) };
        }

        object WordItem(User u, Word w)
        {
            bool play = u.played.Contains("w" + w.id);
            return new { id = w.id, image_url = Img("w", w.id), is_play = Flag(play), is_watch = play ? 1 : 0, psy_coin = w.psy_coin, arword_name = w.name };
        }

        object NewsItem(User u, Msg m)
        {
            var v = m.type.StartsWith("VIDEO") ? db.videos.FirstOrDefault(x => x.id == m.target) : null;
            var w = m.type == "AR_WORD" ? db.words.FirstOrDefault(x => x.id == m.target) : null;
            return new { content = m.content, id = m.id, image_urls = string.Join(",", Ids(m.images).Select(Abs)), sid = m.sid, target = m.target, title = m.title, type = m.type,
                create_date = m.date, cid = m.cid, is_play = Flag(u.played.Contains(v != null ? "v" + v.id : "w" + m.target)),
                psy_coin = v != null ? v.psy_coin : w != null ? w.psy_coin : 0 };
        }

        IEnumerable<Msg> News(User u, bool schoolOnly)
        {
            string sid = u.school == null ? null : u.school.id;
            return db.messages.Where(m => m.owner != null ? !schoolOnly && m.owner == u
                : schoolOnly ? sid != null && m.sid == sid : m.sid == "" || m.sid == sid);
        }

        void AddMsg(Msg m)
        {
            m.id = (++seq).ToString();
            m.date = Now();
            db.messages.Insert(0, m);
        }

        object Play(User u, string kind, string key, string name, int price, string what)
        {
            bool charged;
            if (!Charge(u, u.played, key, price, name, what, out charged)) return Err("龙币不足，请充值");
            u.plays.Insert(0, new KeyValuePair<string, object>(kind, new { create_date = Now(), details = name, pay_desc = (charged ? price : 0).ToString() }));
            return null;
        }

        object Records(User u, string kind, string pn)
        {
            return Ok(Page(u.plays.Where(x => x.Key == kind).Select(x => x.Value), pn));
        }

        object Products(User u, string type, int mode)
        {
            if (type == "") type = "1";
            return Ok(new { pay_balance = u.coins.ToString(), list = db.products.Where(x => x.type == type).Select(x => new {
                apple_product_id = x.apple, id = x.id, price = x.price, product_desc = x.desc, product_name = x.name,
                giveCoin = mode == 2 ? x.give.ToString() : null, presentPrice = mode == 1 ? x.present : x.price, discountRate = mode == 1 ? x.rate : 1f }) });
        }

        string Sign(string token, string price, string product, string salt)
        {
            using (var h = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
                return Convert.ToHexString(h.ComputeHash(Encoding.UTF8.GetBytes(token + "|" + price + "|" + product + "|" + salt))).ToLowerInvariant();
        }

        Order NewOrder(User u, Product x)
        {
            var o = new Order { id = Clock().ToString("yyyyMMddHHmmss") + (++seq).ToString("D5"), user = u, product = x,
                coins = x.coins + (set.activity_flag >= 4 && x.type == "1" ? x.give : 0) };
            orders[o.id] = o;
            LastOrderId = o.id;
            return o;
        }

        object Recommend<T>(User u, string kind, IEnumerable<T> items, Func<T, object> row, string pn)
        {
            return Ok(new { remain_num = Math.Max(0, Left(u, kind)), data_list = Page(items, pn).Select(row) });
        }

        object Submit(User u, string kind, IEnumerable<string> ids, Func<string, bool> mark)
        {
            var list = ids.ToArray();
            if (list.Length == 0) return Err("未选择推荐");
            if (list.Length > Left(u, kind)) return Err("今天推荐数量已用完");
            u.used[kind] = (u.used.TryGetValue(kind, out var n) ? n : 0) + list.Count(mark);
            return Ok("");
        }

        // ---- endpoints ----

        object Api(string path, Dictionary<string, string> p)
        {
            Func<string, string> G = k => p.TryGetValue(k, out var s0) && s0 != null ? s0.Trim() : "";
            string phone = G("phone_no"), opt = G("opt_type"), pn = G("pn"), q = G("q");
            User u;
            switch (path)
            {
                case "/api/0/auth/vcode":
                    if (phone.Length != 11 || !phone.All(char.IsDigit)) return Err("请输入正确的手机号");
                    if ("1234".IndexOf(opt) < 0 || opt.Length != 1) return Err("参数错误");
                    if (opt == "1" && ByPhone(phone) != null) return Err("该手机号已注册");
                    if (opt == "2" && ByPhone(phone) == null) return Err("该手机号未注册");
                    if (opt == "3" && ByPhone(phone) != null) return Err("该手机号已被绑定");
                    string code = rnd.Next(1000000).ToString("D6");
                    codes[phone + "|" + opt] = sent[phone + "|" + opt] = code;
                    Console.WriteLine("[GameServer] vcode " + code + " -> " + phone + " (opt_type " + opt + ")");
                    return Ok(new { send_status = "1" });
                case "/api/0/auth/vphone":
                    if (!UseCode(phone, opt, G("vcode"))) return Err("验证码错误");
                    string ident = Guid.NewGuid().ToString("N");
                    idents[phone + "|" + opt] = ident;
                    return Ok(new { identity_code = ident });
                case "/api/0/auth/app/register":
                case "/api/0/auth/resetp":
                {
                    bool reg = path.EndsWith("register");
                    string pw = G("new_pws"), key = phone + "|" + (reg ? "1" : "2");
                    if (pw.Length < 6 || pw.Length > 18 || pw != G("repeat_pws")) return Err("请输入6-18位密码，两次一致");
                    if (G("identity_code") == "" || !idents.TryGetValue(key, out var id) || id != G("identity_code")) return Err("验证已失效，请重新获取验证码");
                    u = ByPhone(phone);
                    if (reg && u != null) return Err("该手机号已注册");
                    if (!reg && u == null) return Err("该手机号未注册");
                    idents.Remove(key);
                    if (reg) db.users.Add(u = new User { phone = phone, nick = "用户" + phone.Substring(7), new_user = true });
                    u.password = pw;
                    return Ok("");
                }
                case "/api/0/auth/app/login":
                {
                    string name = G("login_name"), pw = G("password");
                    u = name == "" ? null : db.users.FirstOrDefault(x => x.phone == name || x.email == name);
                    if (u == null || pw == "" || u.password != pw) return Err("账号或密码错误");
                    return Ok(new { access_token = NewToken(u), is_bind_phone = u.phone == "", sid = Flag(u.school != null), residenceTime = "10" });
                }
                case "/api/1/auth/app/thridLogin":
                {
                    string acc = G("thridAccountType") + ":" + G("thridAccount");
                    u = G("thridAccount") == "" ? null : db.users.FirstOrDefault(x => x.third.Contains(acc));
                    if (u == null || u.phone == "")
                        return new { status = 1, msg = "请先绑定手机号", data = new { access_token = "", phone = "", respCode = "-1", residenceTime = "10" } };
                    return Ok(new { access_token = NewToken(u), phone = u.phone, respCode = "0", residenceTime = "10" });
                }
                case "/api/1/auth/app/thridBindPhone":
                {
                    phone = G("phoneNo");
                    if (G("thridAccount") == "") return Err("参数错误");
                    if (!UseCode(phone, "4", G("vcode"))) return Err("验证码错误");
                    u = ByPhone(phone);
                    if (u == null) db.users.Add(u = new User { phone = phone, nick = "用户" + phone.Substring(7), new_user = true });
                    string acc = G("thridAccountType") + ":" + G("thridAccount");
                    foreach (var x in db.users) x.third.Remove(acc);
                    u.third.Add(acc);
                    return Ok(new { access_token = NewToken(u) });
                }
                case "/sns/oauth2/access_token":
                {
                    // WeChat's sign-in service: a code from the phone's WeChat is "wx" and the signed-in openid in hex.
                    string wxCode = G("code"), openid = null;
                    // The appid, secret and grant_type parameters are never read, and the same
                    // code yields the same openid on every call. WeChat's own service rejects a
                    // wrong appid or secret, and it accepts each code only once before expiring
                    // it.
                    try { if (wxCode.StartsWith("wx")) openid = Encoding.UTF8.GetString(Convert.FromHexString(wxCode.Substring(2))); }
                    catch (FormatException) { }
                    if (string.IsNullOrEmpty(openid)) return new { errcode = 40029, errmsg = "invalid code" };
                    return new { access_token = Guid.NewGuid().ToString("N"), expires_in = 7200, refresh_token = Guid.NewGuid().ToString("N"),
                        openid, scope = "snsapi_userinfo", unionid = "u" + openid };
                }
                case "/api/0/version/app":
                    return Ok(new { apk_url = F("app_" + set.version_code + ".apk"), appstore = set.appstore, version = set.version, version_code = set.version_code, forceVer = set.force_ver });
            }

            if (!tokens.TryGetValue(G("access_token"), out u)) return path.StartsWith("/api/") ? unauthorized : null;
            string id0 = G("id");
            Video v;
            Word w;
            Product pr;
            object r;
            switch (path)
            {
                // account
                case "/api/0/auth/logout":
                    tokens.Remove(u.token);
                    u.token = null;
                    return Ok("");
                case "/api/0/auth/app/bind_phone":
                    if (ByPhone(phone) != null) return Err("该手机号已被绑定");
                    if (!UseCode(phone, "3", G("vcode"))) return Err("验证码错误");
                    u.phone = phone;
                    return Ok("");
                case "/api/1/auth/app/residence_time":
                    u.minutes += int.TryParse(G("residenceTime"), out var min) ? min : 0;
                    return Ok("");
                case "/api/0/app/user_info":
                    return Ok(new { nick_name = u.nick, phone_no = u.phone, school_address = u.school?.address ?? "", school_name = u.school?.name ?? "" });
                case "/api/0/app/modify_nickename":
                    if (G("nick_name") == "") return Err("昵称不能为空");
                    u.nick = G("nick_name");
                    return Ok("");
                case "/api/0/push/app/register":
                    u.push_cid = G("cid");
                    return Ok("");

                // home and activities
                case "/api/1/app/home":
                    return Ok(new {
                        arwords = db.ar_cats.Select(c => new { amount = db.words.Count(x => x.cid == c.id), cid = c.id }),
                        videos = db.video_cats.Select(c => new { amount = db.videos.Count(x => x.cid == c.id), cid = c.id }),
                        video_supports = new[] { "1", "2", "3" }.Select(t => new { amount = db.videos.Count(x => x.type == t), video_type = t }),
                        pay_balance = u.coins.ToString(), func_vip = set.func_vip, activityFlag = set.activity_flag, childMessages = db.articles.Count });
                case "/api/1/activity/app/newRegist":
                {
                    int give = u.new_user ? set.new_user_coin : 0;
                    u.new_user = false;
                    u.coins += give;
                    if (give > 0) Income(u, "新用户奖励", give);
                    return Ok(new { giveCoin = give });
                }
                case "/api/1/message/app/popupMessageList":
                    return Ok(db.popups.Select(x => new { summary = x.summary, popupStyle = x.style, link = Abs(x.link), id = x.id, title = x.title, content = x.content }));
                case "/api/1/activity/app/goSign":
                    return Ok(new { giveCoin = set.sign_coin, signDays = set.sign_days, signCount = Streak(u), todayFlag = u.sign_last == Clock().Date, beginTime = set.sign_begin, endTime = set.sign_end });
                case "/api/1/activity/app/sign":
                    if (u.sign_last == Clock().Date) return Err("今日已签到");
                    u.sign_count = Streak(u) + 1;
                    u.sign_last = Clock().Date;
                    if (u.sign_count >= set.sign_days)
                    {
                        u.coins += set.sign_coin;
                        Income(u, "连续签到" + u.sign_count + "天奖励", set.sign_coin);
                    }
                    return Ok("");
                case "/api/1/activity/app/viewQR":
                    return Ok(new { QR_CODE = Img("qr", ""), SHARE_URL = F("share.html") });
                case "/api/1/activity/app/showShare":
                    return Ok(new { todayShareCoin = set.share_today, shareTotalCoin = set.share_total });

                // news and school messages
                case "/api/0/message/app/school":
                case "/api/0/message/app/all":
                    return Ok(Page(News(u, path.EndsWith("school")), pn).Select(m => NewsItem(u, m)));
                case "/api/0/school_message/get":
                {
                    var m = News(u, false).FirstOrDefault(x => x.id == id0);
                    if (m == null) return Err("消息不存在");
                    return Ok(new { content = m.content, id = m.id, image_uris = Ids(m.images).Select(Abs), title = m.title });
                }
                case "/api/0/school_message/index":
                    return Ok(Math.Max(0, Left(u, "news")));
                case "/api/0/school_message/rec_random":
                {
                    int left = Math.Max(0, Left(u, "news"));
                    var got = new HashSet<string>(News(u, false).Where(m => m.owner != null).Select(m => m.type + m.target));
                    var items = db.videos.Where(x => x.type == "1" && !got.Contains("VIDEO_1" + x.id)).Select(x => new { id = x.id, name = x.name, rec_type = 0 })
                        .OrderBy(_ => rnd.Next()).Take(1).Concat(db.words.Where(x => !got.Contains("AR_WORD" + x.id))
                        .Select(x => new { id = x.id, name = x.name, rec_type = 1 }).OrderBy(_ => rnd.Next()).Take(1)).Take(left);
                    return Ok(new { remain_num = left, data_list = items.ToList() });
                }
                case "/api/0/school_message/rec_submit":
                    return Submit(u, "news", Ids(G("v_ids")).Select(s => "v" + s).Concat(Ids(G("ar_ids")).Select(s => "w" + s)), s => {
                        var vv = db.videos.FirstOrDefault(x => "v" + x.id == s);
                        var ww = db.words.FirstOrDefault(x => "w" + x.id == s);
                        if (vv != null) AddMsg(new Msg { owner = u, type = "VIDEO_" + vv.type, target = vv.id, cid = vv.cid, title = vv.name, content = "推荐视频：" + vv.name });
                        if (ww != null) AddMsg(new Msg { owner = u, type = "AR_WORD", target = ww.id, cid = ww.cid, title = ww.name, content = "推荐单词：" + ww.name });
                        return vv != null || ww != null;
                    });
                case "/api/0/sts/get":
                {
                    string ext = G("file_ext") == "" ? "jpg" : G("file_ext");
                    return Ok(new { access_key_id = "STS.standin", access_key_secret = "standin", expiration = Clock().ToUniversalTime().AddHours(1).ToString("yyyy-MM-ddTHH:mm:ssZ"),
                        security_token = Guid.NewGuid().ToString("N"), uri = F("upload/" + (++seq) + "." + ext) });
                }
                case "/api/0/school_message/publish_message":
                    if (u.school == null) return Err("非学校账号不能发布消息");
                    if (G("title") == "" || G("content") == "") return Err("标题和内容不能为空");
                    AddMsg(new Msg { sid = u.school.id, title = G("title"), content = G("content"), images = G("images") });
                    return Ok(new { images = G("images") });

                // parenting articles
                case "/api/1/childMessage/app/list":
                    return Ok(Page(db.articles.Where(a => Has(a.title, G("title"))), pn).Select(a => new { id = a.id, summary = a.summary, title = a.title,
                        imageUri = Img("a", a.id), link = Abs(a.link),
                        createDate = new DateTimeOffset(DateTime.Parse(a.date)).ToUnixTimeMilliseconds().ToString(), browseCount = a.browse }));
                case "/api/1/childMessage/app/addUpBrowseCount":
                {
                    var a = db.articles.FirstOrDefault(x => x.id == id0);
                    if (a == null) return Err("文章不存在");
                    a.browse++;
                    return Ok("");
                }

                // videos
                case "/api/0/video/app/cate_list":
                    return Ok(db.video_cats.Where(c => G("cat_type") == "" || c.type == G("cat_type")).Select(c => new { cat_desc = c.desc, cat_name = c.name, id = c.id, image_uri = Img("c", c.id) }));
                case "/api/0/video/app/rec_list":
                case "/api/0/video/app/list":
                {
                    bool rec = path.EndsWith("rec_list");
                    var list = db.videos.Where(x => (G("cid") == "" || x.cid == G("cid")) && (G("cat_type") == "" || x.type == G("cat_type")) && Has(x.name, q) && (!rec || x.rec));
                    return Ok(new { pay_balance = u.coins.ToString(), list = Page(list, pn).Select(x => VideoItem(u, x)) });
                }
                case "/api/1/video/app/more_search":
                    if (q == "") return Err("请输入搜索内容");
                    return Ok(new { pay_balance = u.coins.ToString(), list = Page(db.videos.Where(x => x.type != "1" && Has(x.name, q)), pn).Select(x => VideoItem(u, x)) });
                case "/api/0/video/app/get":
                case "/api/0/video/get":
                    v = db.videos.FirstOrDefault(x => x.id == id0);
                    if (v == null) return Err("视频不存在");
                    return Play(u, v.type, "v" + v.id, v.name, v.psy_coin, "视频播放") ?? Ok(VideoData(v));
                case "/api/0/video/app/download":
                {
                    v = db.videos.FirstOrDefault(x => x.id == id0);
                    if (v == null || v.type != "3") return Err("该视频不能下载");
                    bool charged;
                    if (!Charge(u, u.bought, "v" + v.id, v.down_coin, v.name, "视频下载", out charged)) return Err("龙币不足，请充值");
                    return Ok(VideoData(v));
                }
                case "/api/0/video/list":
                    return Ok(new { pay_balance = u.coins.ToString(), list = Page(db.videos.Where(x => Has(x.name, q)), pn).Select(x => VideoItem(u, x)) });
                case "/api/0/arw/list":
                    return Ok(new { pay_balance = u.coins.ToString(), list = Page(db.words.Where(x => Has(x.name + x.en, q)), pn).Select(x => WordItem(u, x)) });
                case "/api/0/video/app/history":
                    return Records(u, G("sp_type"), pn);
                case "/api/0/video/bp/rec_select":
                    return Recommend(u, "bpv", db.videos.Where(x => !x.rec && (G("cat_id") == "" || x.cid == G("cat_id")) && Has(x.name, q)),
                        x => new { id = x.id, image_url = Img("v", x.id), video_name = x.name, arword_name = "", create_date = x.date }, pn);
                case "/api/0/video/bp/rec_submit":
                    return Submit(u, "bpv", Ids(G("ids")), s => { v = db.videos.FirstOrDefault(x => x.id == s && !x.rec); return v != null && (v.rec = true); });

                // AR words
                case "/api/0/arw/cats":
                    return Ok(db.ar_cats.Select(c => new { id = c.id, image_url = Img("c", c.id), cat_name = c.name }));
                case "/api/0/arw/app/reclist":
                case "/api/0/arw/app/list":
                {
                    bool rec = path.EndsWith("reclist");
                    var list = db.words.Where(x => (G("cat_id") == "" || x.cid == G("cat_id")) && Has(x.name + x.en, q) && (!rec || x.rec));
                    return Ok(new { pay_balance = u.coins.ToString(), list = Page(list, pn).Select(x => WordItem(u, x)) });
                }
                case "/api/0/arw/app/get":
                    w = db.words.FirstOrDefault(x => x.id == G("ar_id"));
                    if (w == null) return Err("未找到该单词");
                    return Play(u, "ar", "w" + w.id, w.name, w.psy_coin, "AR单词") ?? Ok(new { arword_url = F("arw/" + w.id + ".zip"), image_url = Img("w", w.id) });
                case "/api/1/arw/app/get":
                    w = db.words.FirstOrDefault(x => x.id == id0);
                    if (w == null) return Err("未找到该单词");
                    return Ok(new { ar_id = w.id, is_play = Flag(u.played.Contains("w" + w.id)), psy_coin = w.psy_coin });
                case "/api/0/arw/app/history":
                    return Records(u, "ar", pn);
                case "/api/0/arw/bp/rec_select":
                    return Recommend(u, "bpw", db.words.Where(x => !x.rec && (G("cat_id") == "" || x.cid == G("cat_id")) && Has(x.name + x.en, q)),
                        x => new { id = x.id, image_url = Img("w", x.id), video_name = "", arword_name = x.name, create_date = x.date }, pn);
                case "/api/0/arw/bp/rec_submit":
                    return Submit(u, "bpw", Ids(G("ids")), s => { w = db.words.FirstOrDefault(x => x.id == s && !x.rec); return w != null && (w.rec = true); });

                // payment
                case "/api/0/pay/products":
                case "/api/0/pay/apple_products":
                    return Products(u, G("productType") == "" ? G("p_type") : G("productType"), 0);
                case "/api/1/activity/app/discount":
                    return Products(u, G("productType") == "" ? G("p_type") : G("productType"), 1);
                case "/api/1/activity/app/rechageGive":
                    return Products(u, G("productType") == "" ? G("p_type") : G("productType"), 2);
                case "/api/1/pay/to_pay":
                {
                    pr = db.products.FirstOrDefault(x => x.id == G("product_id"));
                    if (pr == null || pr.price != G("p_price")) return Err("商品或价格有误");
                    string salt = Guid.NewGuid().ToString("N");
                    return Ok(new { pay_balance = u.coins.ToString(), param = new { access_token = u.token, p_price = pr.price, product_id = pr.id, salt,
                        sign = Sign(u.token, pr.price, pr.id, salt) } });
                }
                case "/api/0/pay/init_pay":
                {
                    pr = db.products.FirstOrDefault(x => x.id == G("product_id"));
                    if (pr == null || pr.price != G("p_price") || G("sign") != Sign(u.token, G("p_price"), G("product_id"), G("salt"))) return Err("订单签名有误");
                    string way = G("pay_way_code");
                    if (way != "0" && way != "1") return Err("不支持的支付方式");
                    var o = NewOrder(u, pr);
                    string nonce = Guid.NewGuid().ToString("N");
                    if (way == "0")
                        r = "app_id=standin&out_trade_no=" + o.id + "&total_amount=" + pr.price + "&subject=" + pr.name + "&sign=" + Sign(o.id, pr.price, pr.id, nonce);
                    else
                        r = new { appid = "wx_standin", noncestr = nonce, package = "Sign=WXPay", partnerid = "standin", prepayid = o.id,
                            sign = Sign(o.id, pr.price, pr.id, nonce), timestamp = new DateTimeOffset(Clock()).ToUnixTimeSeconds().ToString() };
                    return Ok(new { pay_way_code = way, order_info = r });
                }
                case "/api/0/pay/init_applepay":
                    pr = db.products.FirstOrDefault(x => x.id == G("product_id"));
                    if (pr == null || pr.price != G("p_price")) return Err("商品或价格有误");
                    return Ok(new { order_no = NewOrder(u, pr).id });
                case "/api/0/pay/apple/verify":
                    if (!receipts.Remove(G("receipt")) || !orders.TryGetValue(G("order_no"), out var ao) || ao.user != u || !MarkPaid(ao.id)) return Err("收据验证失败");
                    return Ok("");
                case "/api/0/pay/recharge_list":
                    return Ok(new { pay_balance = u.coins.ToString(), list = Page(u.charges, pn) });
                case "/api/0/pay/consum_list":
                    return Ok(new { pay_balance = u.coins.ToString(), list = Page(u.consumes, pn) });
            }
            return null;
        }
    }
}
