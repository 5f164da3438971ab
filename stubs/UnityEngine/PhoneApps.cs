// Stand-in for the third-party apps on the phone (WeChat, QQ, Weibo, Taobao) and the accounts signed in
// to them. It is not the apps or their sign-in services: it says which are installed and hands back what
// a login SDK gives the app once its user agrees. The phone stand-ins (AndroidDevice) answer from it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine.StandIn
{
    public static class PhoneApps
    {
        static Dictionary<string, string> apps = new Dictionary<string, string>();

        /// <summary>
        /// The installed apps, "WX=&lt;openid&gt;,QQ=&lt;openid&gt;,Sina=&lt;uid&gt;,TaoBao": a login app with the account
        /// signed in there. Set by the start; empty (the default): none.
        /// </summary>
        public static string Installed
        {
            get { return string.Join(",", apps.Select(a => a.Value == "" ? a.Key : a.Key + "=" + a.Value)); }
            set
            {
                apps = (value ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(a => a[0].Trim(), a => a.Length > 1 ? a[1].Trim() : "");
            }
        }

        public static bool Has(string app)
        {
            return apps.ContainsKey(app);
        }

        /// <summary>
        /// What the login SDK of WX, QQ or Sina answers ThirdPlatformLoginLibary once its user agrees, or null when
        /// the app is not installed: "WX#0#&lt;code&gt;" (a code for WeChat's OAuth service), "QQ#token#expiry#openid",
        /// "Sina#uid#token#expiry#refresh".
        /// </summary>
        public static string LoginAnswer(string platform)
        {
            string account;
            if (!apps.TryGetValue(platform, out account)) return null;
            string token = Guid.NewGuid().ToString("N");
            switch (platform)
            {
                case "WX": return "WX#0#" + WeChatCode(account);
                case "QQ": return "QQ#" + token + "#7776000#" + account;
                case "Sina": return "Sina#" + account + "#" + token + "#7776000#" + Guid.NewGuid().ToString("N");
                default: return null;
            }
        }

        /// <summary>A WeChat authorization code for openid: "wx" and the openid's UTF-8 bytes in hex, as the sign-in service's stand-in reads it back.</summary>
        public static string WeChatCode(string openid)
        {
            return "wx" + Convert.ToHexString(Encoding.UTF8.GetBytes(openid)).ToLowerInvariant();
        }
    }
}
