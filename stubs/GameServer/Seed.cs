// Stand-in for the game's server: the data it keeps in memory, read from seed.json (field names as in that file).
using System;
using System.Collections.Generic;

namespace GameServer
{
    public class Seed
    {
        public Settings settings = new Settings();
        public List<User> users = new List<User>();
        public List<Cat> video_cats = new List<Cat>(), ar_cats = new List<Cat>();
        public List<Video> videos = new List<Video>();
        public List<Word> words = new List<Word>();
        public List<Msg> messages = new List<Msg>();
        public List<Article> articles = new List<Article>();
        public List<Product> products = new List<Product>();
        public List<Pop> popups = new List<Pop>();
    }

    public class Settings
    {
        public int page_size = 3, new_user_coin, sign_days = 7, sign_coin, activity_flag, rec_per_day = 3, share_today, share_total;
        public string func_vip = "0", version = "", version_code = "", appstore = "", sign_begin = "", sign_end = "";
        public bool force_ver;
    }

    public class School { public string id, name, address; }

    public class User
    {
        public string phone = "", email = "", password = "", nick = "";
        public School school;
        public int coins;
        public bool new_user;
        public List<string> third = new List<string>();   // "<thridAccountType>:<thridAccount>"

        // Run-time state, not in the seed.
        public string token, push_cid, day = "";
        public int minutes, sign_count;
        public DateTime? sign_last;
        public HashSet<string> played = new HashSet<string>(), bought = new HashSet<string>();
        public Dictionary<string, int> used = new Dictionary<string, int>();
        public List<object> charges = new List<object>(), consumes = new List<object>();
        public List<KeyValuePair<string, object>> plays = new List<KeyValuePair<string, object>>();
    }

    public class Cat { public string id, type = "1", name, desc = ""; }

    public class Video
    {
        public string id, cid = "", type = "1", name, date = "";
        public int psy_coin, down_coin;
        public bool rec;
        public List<Question> questions = new List<Question>();
    }

    public class Question
    {
        public string id, content, answer;
        public List<Item> items = new List<Item>();
    }

    public class Item { public string key, val; }

    public class Word
    {
        public string id, cid, name, en, date = "";
        public int psy_coin;
        public bool rec;
    }

    public class Msg { public string id, sid = "", type = "NEWS", target = "", cid = "", title, content = "", images = "", date = ""; public User owner; }

    public class Article { public string id, title, summary, link, date; public int browse; }

    public class Product
    {
        public string id, type = "1", name, desc = "", price, present, apple = "";
        public float rate = 1f;
        public int give, coins;
    }

    public class Pop { public string id, title, summary, content, style = "1", link = ""; }

    public class Order { public string id; public User user; public Product product; public int coins; public bool paid; }
}
