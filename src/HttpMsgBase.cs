/*
 * Defines the objects that server JSON replies are read into, and the objects whose JSON becomes
 * request bodies, all handled with Unity's JsonUtility. Reply classes share status and msg from
 * HttpMsgBase. Each also keeps its items together with an idSet index, which is marked
 * NonSerialized and so never goes to or from JSON. Most Add methods merge a newly received page
 * into an accumulated object: an unseen id appends the incoming item, and a known id copies
 * selected fields onto the item already held. The three record classes append without any id
 * check. Request classes derive from Base_PMsg, which fills access_token from the current user.
 */
using UnityEngine;
using System.Collections.Generic;

// ***************************** 服务器接口返回对象BEGIN *****************************

[System.Serializable]
public class HttpMsgBase
{
    public int status = 1;
    public string msg = string.Empty;

    /// <summary>
    /// Returns ToString(), which for a class that does not override it is the type's full name.
    /// Load and Save also name the stored data by ToString.
    /// </summary>
    public string SaveName
    {
        get{
            return this.ToString();
        }
    }

    /// <summary>
    /// The argument is used only for its ToString value, to build a path under
    /// AppConfig.UIDataPath. The result is a new T read from the stored JSON, so callers must use
    /// the return value rather than the argument.
    /// </summary>
    public static T Load<T>(T data)
    {
        string path = AppConfig.UIDataPath + "/" + data.ToString();
        string json = UIDataMgr.Load(path);
        return JsonUtility.FromJson<T>(json);
    }

    /// <summary>
    /// Stores the JsonUtility form of data under its ToString name. NonSerialized fields such as
    /// every idSet and isChecked are left out of the JSON.
    /// </summary>
    public static void Save<T>(T data)
    {
        string json = JsonUtility.ToJson(data);
        UIDataMgr.Add(data.ToString(), json);
    }

    public virtual void Clear()
    {

    }

    /// <summary>
    /// Only the three record classes override this, so every other reply reports 0.
    /// </summary>
    public virtual int ItemCount()
    {
        return 0;
    }
}

[System.Serializable]
public class RecommendListMsg : HttpMsgBase
{
    /// <summary>
    /// Mirrors the reply's nested object: remain_num plus data_list.
    /// </summary>
    public DataList data = new DataList();

    /// <summary>
    /// Maps id to the same object held in data.data_list, so a change made through either is seen
    /// by both. Add keeps the two in step, and Clear empties both.
    /// </summary>
    [System.NonSerialized]
    public Dictionary<string, DataItem> idSet = new Dictionary<string,DataItem>();

    [System.Serializable]
    public class DataItem
    {
        public string id;

        public string image_url;


        public string video_name;


        public string arword_name;


        public string create_date;

        /// <summary>
        /// Excluded from JSON. Add updates a known item in place instead of replacing it, so this
        /// flag keeps its value across merges.
        /// </summary>
        [System.NonSerialized]
        public bool isChecked = false;
    }

    [System.Serializable]
    public class DataList
    {
        public int remain_num;

        public List<DataItem> data_list = new List<DataItem>();
      
    }

    /// <summary>
    /// Merges one received page. remain_num is always taken from the new page, then each item is
    /// matched by id. For example, holding ids a,b and receiving b,c gives a,b,c, with b keeping
    /// its object and position but taking the new image_url, video_name, arword_name and
    /// create_date. Two items with the same id in one page end as a single entry with the later
    /// item's values. A null id makes the dictionary throw.
    /// </summary>
    public void Add(RecommendListMsg msg)
    {
        this.data.remain_num = msg.data.remain_num;

        for (int i = 0, max = msg.data.data_list.Count; i < max; i++)
        {
            var msgItem = msg.data.data_list[i];
            DataItem item = null;
            if (!idSet.TryGetValue(msgItem.id, out item))
            {
                // The incoming object itself is stored, not a copy, so the passed page and this
                // object share the item.
                idSet.Add(msgItem.id, msgItem);
                this.data.data_list.Add(msgItem);
            }
            else
            {
                item.image_url = msgItem.image_url;
                item.video_name = msgItem.video_name;
                item.arword_name = msgItem.arword_name;
                item.create_date = msgItem.create_date;
            }
        }
    }

    /// <summary>
    /// remain_num is left unchanged.
    /// </summary>
    public override void Clear()
    {
        this.idSet.Clear();
        this.data.data_list.Clear();
    }
}

[System.Serializable]
public class ARWordsClassifyMsg : HttpMsgBase
{
    [System.NonSerialized]
    public Dictionary<string, DataItem> idSet = new Dictionary<string, DataItem>();

    /// <summary>
    /// The reply's item array is read straight into this list, with no nested data object.
    /// </summary>
    public List<DataItem> data = new List<DataItem>();

    [System.Serializable]
    public class DataItem
    {
        public string id;
        public string image_url;
        public string cat_name;

    }

    /// <summary>
    /// Same id merge as RecommendListMsg.Add. For a known id, only cat_name and image_url are
    /// refreshed.
    /// </summary>
    public void Add(ARWordsClassifyMsg msg)
    {
        for (int i = 0, max = msg.data.Count; i < max; i++)
        {
            var msgItem = msg.data[i];
            DataItem item = null;
            if (!idSet.TryGetValue(msgItem.id, out item))
            {
                idSet.Add(msgItem.id, msgItem);
                this.data.Add(msgItem);
            }
            else
            {
                item.cat_name = msgItem.cat_name;
                item.image_url = msgItem.image_url;
            }
        }
    }

    public override void Clear()
    {
        this.idSet.Clear();
        this.data.Clear();
    }
}

[System.Serializable]
public class ARWordsListMsg : HttpMsgBase
{
    public Data data = new Data();

    [System.NonSerialized]
    public Dictionary<string, DataItem> idSet = new Dictionary<string,DataItem>();

    [System.Serializable]
    public class DataItem
    {
        // AR字ID
        public string id;

        // 视频背景图上传地址
        public string image_url;

        // 是否已经收藏
        public string is_play;

        // 是否已经观看
        public int is_watch;

        // N太币
        public int psy_coin;

        // 文件名
        public string arword_name;
    }

    [System.Serializable]
    public class Data
    {
        // 账户余额1-金币,2-游戏币
        public string pay_balance;

        // 结果集对象
        public List<DataItem> list = new List<DataItem>();
    }

    /// <summary>
    /// Merges list items by id. The incoming pay_balance is not copied. For a known id, image_url,
    /// is_play, is_watch, psy_coin and arword_name are overwritten, and the item keeps its place in
    /// data.list.
    /// </summary>
    public void Add(ARWordsListMsg msg)
    {     
        for (int i = 0, max = msg.data.list.Count; i < max; i++)
        {
            var msgItem = msg.data.list[i];
            DataItem item = null;
            if (!idSet.TryGetValue(msgItem.id, out item))
            {
                idSet.Add(msgItem.id, msgItem);
                this.data.list.Add(msgItem);
            }
            else
            {
                item.image_url = msgItem.image_url;
                item.is_play = msgItem.is_play;
                item.is_watch = msgItem.is_watch;
                item.psy_coin = msgItem.psy_coin;
                item.arword_name = msgItem.arword_name;
            }
        }
    }

    public override void Clear()
    {
        this.data.list.Clear();
        this.idSet.Clear();
    }
}


[System.Serializable]
public class NewsListMsg : HttpMsgBase
{
    public List<DataItem> data = new List<DataItem>();

    [System.NonSerialized]
    public Dictionary<string, DataItem> idSet = new Dictionary<string,DataItem>();

    [System.Serializable]
    public class DataItem
    {
        public string content;

        public string id;
        
        public string image_urls;
       
        public string sid;
        
        public string target;
     
        public string title;

        public string type;

        public string create_date;


        public string cid;

        public string is_play;

        public int psy_coin;

        /// <summary>
        /// Returns the text before the first comma of image_urls. For example, "a.jpg,b.jpg" gives
        /// "a.jpg", a value without commas is returned whole, and an empty value gives an empty
        /// string. image_urls must not be null.
        /// </summary>
        public string ImageUrl
        {
            get
            {
                string[] imageAry = image_urls.Split(new[] { ',' });
                if (imageAry != null && imageAry.Length > 0)
                    return imageAry[0];
                else
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// For a known id, every field except id is overwritten, so an update replaces the stored
    /// item's content while keeping its position in data.
    /// </summary>
    public void Add(NewsListMsg msg)
    {     
        for (int i = 0, max = msg.data.Count; i < max; i++)
        {
            var msgItem = msg.data[i];
            DataItem item = null;
            if (!idSet.TryGetValue(msgItem.id, out item))
            {
                idSet.Add(msgItem.id, msgItem);
                this.data.Add(msgItem);
            }
            else
            {
                item.content = msgItem.content;
                item.image_urls = msgItem.image_urls;
                item.target = msgItem.target;
                item.sid = msgItem.sid;
                item.title = msgItem.title;
                item.type = msgItem.type;
                item.create_date =msgItem.create_date;

                item.cid = msgItem.cid;
                item.is_play = msgItem.is_play;
                item.psy_coin = msgItem.psy_coin;
            }
        }
    }

    public override void Clear()
    {
        this.data.Clear();
        this.idSet.Clear();
    }
}

[System.Serializable]
public class VideoClassifyMsg : HttpMsgBase
{
    [System.NonSerialized]
    public Dictionary<string, DataItem> idSet = new Dictionary<string, DataItem>();

    public List<DataItem> data = new List<DataItem>();

    [System.Serializable]
    public class DataItem
    {
        public string cat_desc;

        public string cat_name;

        public string id;

     
        public string image_uri;
    }

    /// <summary>
    /// Same id merge. For a known id, cat_desc, cat_name and image_uri are refreshed.
    /// </summary>
    public void Add(VideoClassifyMsg msg)
    {
        for (int i = 0, max = msg.data.Count; i < max; i++)
        {
            var msgItem = msg.data[i];
            DataItem item = null;
            if (!idSet.TryGetValue(msgItem.id, out item))
            {
                idSet.Add(msgItem.id, msgItem);
                this.data.Add(msgItem);
            }
            else
            {
                item.cat_desc = msgItem.cat_desc;
                item.cat_name = msgItem.cat_name;
                item.image_uri = msgItem.image_uri;
            }
        }
    }

    public override void Clear()
    {
        this.data.Clear();
        this.idSet.Clear();
    }
}

[System.Serializable]
public class VideoListMsg : HttpMsgBase
{
    public Data data = new Data();

    [System.NonSerialized]
    public Dictionary<string, DataItem> idSet = new Dictionary<string,DataItem>();

    [System.Serializable]
    public class DataItem
    {
        // AR片ID
        public string id;

        // 视频背景图上传地址
        public string image_uri;

        // 是否已经收藏
        public string is_play;

        // 是否已经观看
        public int is_watch;

        // N太币
        public int psy_coin;

        // 文件名
        public string video_name;

        // 购买动画   0：未购买；1：已购买
        public string is_buydown;

        // 购买动画价格
        public int down_coin;

    }

    [System.Serializable]
    public class Data
    {
        // 账户余额1-金币,2-游戏币
        public string pay_balance;

        // 结果集对象
        public List<DataItem> list = new List<DataItem>();
    }

    /// <summary>
    /// Merges by id. For a known id, image_uri, is_play, is_watch, psy_coin and video_name are
    /// refreshed, while is_buydown and down_coin keep the values from the item first added under
    /// that id. pay_balance is not merged.
    /// </summary>
    public void Add(VideoListMsg msg)
    {
        for (int i = 0, max = msg.data.list.Count; i < max; i++)
        {
            var msgItem = msg.data.list[i];
            DataItem item = null;
            if (!idSet.TryGetValue(msgItem.id, out item))
            {
                idSet.Add(msgItem.id, msgItem);
                this.data.list.Add(msgItem);
            }
            else
            {
                item.image_uri = msgItem.image_uri;
                item.is_play = msgItem.is_play;
                item.is_watch = msgItem.is_watch;
                item.psy_coin = msgItem.psy_coin;
                item.video_name = msgItem.video_name;
            }
        }
    }

    public override void Clear()
    {
        this.data.list.Clear();
        this.idSet.Clear();
    }
}

[System.Serializable]
public class CommonSearchListMsg : HttpMsgBase
{
    public Data data = new Data();

    [System.NonSerialized]
    public Dictionary<string, DataItem> idSet = new Dictionary<string, DataItem>();

    /// <summary>
    /// Holds both image_uri and image_url, and both video_name and arword_name, so one item can
    /// carry either set of names.
    /// </summary>
    [System.Serializable]
    public class DataItem
    {

        // ID
        public string id;

        // 视频背景图上传地址
        public string image_uri;

        // 视频背景背景
        public string image_url;

        // 是否已经收藏
        public string is_play;

        // 是否已经观看
        public int is_watch;

        // N太币
        public int psy_coin;

        // 文件名
        public string video_name;

        // 文件名
        public string arword_name;

        // 购买动画   0：未购买；1：已购买
        public string is_buydown;

        // 购买动画价格
        public int down_coin;
    }

    [System.Serializable]
    public class Data
    {
        // 账户余额1-金币,2-游戏币
        public string pay_balance;

        // 结果集对象
        public List<DataItem> list = new List<DataItem>();
    }

    /// <summary>
    /// Merges by id. For a known id, only image_uri, is_play, is_watch, psy_coin and video_name are
    /// refreshed; image_url, arword_name, is_buydown and down_coin stay as first added.
    /// </summary>
    public void Add(CommonSearchListMsg msg)
    {
        for (int i = 0, max = msg.data.list.Count; i < max; i++)
        {
            var msgItem = msg.data.list[i];
            DataItem item = null;
            if (!idSet.TryGetValue(msgItem.id, out item))
            {
                idSet.Add(msgItem.id, msgItem);
                this.data.list.Add(msgItem);
            }
            else
            {
                item.image_uri = msgItem.image_uri;
                item.is_play = msgItem.is_play;
                item.is_watch = msgItem.is_watch;
                item.psy_coin = msgItem.psy_coin;
                item.video_name = msgItem.video_name;
            }
        }
    }

    public override void Clear()
    {
        this.data.list.Clear();
        this.idSet.Clear();
    }
}

[System.Serializable]
public class MoreVideoSearchListMsg : HttpMsgBase
{
    public Data data = new Data();

    [System.NonSerialized]
    public Dictionary<string, DataItem> idSet = new Dictionary<string, DataItem>();

    [System.Serializable]
    public class DataItem
    {

        // ID
        public string id;

        // 视频背景图上传地址
        public string image_uri;

        // 是否已经收藏
        public string is_play;

        // N太币
        public int psy_coin;

        // 文件名
        public string video_name;

        // 购买动画   0：未购买；1：已购买
        public string is_buydown;

        // 购买动画价格
        public int down_coin;

        // 视频类型   1:视频 2：广告
        public string video_type;
    }

    [System.Serializable]
    public class Data
    {
        // 账户余额1-金币,2-游戏币
        public string pay_balance;

        // 结果集对象
        public List<DataItem> list = new List<DataItem>();
    }

    /// <summary>
    /// Merges by id. For a known id, every field except id is refreshed, including is_buydown,
    /// down_coin and video_type.
    /// </summary>
    public void Add(MoreVideoSearchListMsg msg)
    {
        for (int i = 0, max = msg.data.list.Count; i < max; i++)
        {
            var msgItem = msg.data.list[i];
            DataItem item = null;
            if (!idSet.TryGetValue(msgItem.id, out item))
            {
                idSet.Add(msgItem.id, msgItem);
                this.data.list.Add(msgItem);
            }
            else
            {
                item.image_uri = msgItem.image_uri;
                item.is_play = msgItem.is_play;
                item.psy_coin = msgItem.psy_coin;
                item.video_name = msgItem.video_name;
                item.is_buydown = msgItem.is_buydown;
                item.down_coin = msgItem.down_coin;
                item.video_type = msgItem.video_type;
            }
        }
    }

    public override void Clear()
    {
        this.data.list.Clear();
        this.idSet.Clear();
    }
}

[System.Serializable]
public class ChargeListMsg : HttpMsgBase
{
    public Data data = new Data();

    [System.NonSerialized]
    public Dictionary<string, DataItem> idSet = new Dictionary<string, DataItem>();

    [System.Serializable]
    public class DataItem
    {
        // 苹果商品id
        public string apple_product_id;

        // 对象ID
        public string id;

        // 价格
        public string price;

        // 描述
        public string product_desc;

        // 名称
        public string product_name;

        // 赠送金币数
        public string giveCoin;

        // 优惠价格
        public string presentPrice;

        // 优惠折扣
        public float discountRate;

        // 收费类型  0： 金币充值 ；1：VIP充值
        [System.NonSerialized]
        public string type = "0";
    }

    [System.Serializable]
    public class Data
    {
        // 账户余额1-金币,2-游戏币
        public string pay_balance;

        // 结果集对象
        public List<DataItem> list = new List<DataItem>();
    }

    /// <summary>
    /// Stamps every incoming item with the given type before merging, because type is NonSerialized
    /// and never comes from JSON. For example, Add(page, "1") tags the page's new items "1". For a
    /// known id, only price, product_desc and product_name are refreshed, so that item's type,
    /// giveCoin, presentPrice and discountRate stay as first added.
    /// </summary>
    public void Add(ChargeListMsg msg,string type = "0")
    {
        for (int i = 0, max = msg.data.list.Count; i < max; i++)
        {
            var msgItem = msg.data.list[i];
            msgItem.type = type;
            DataItem item = null;
            if (!idSet.TryGetValue(msgItem.id, out item))
            {
                idSet.Add(msgItem.id, msgItem);
                this.data.list.Add(msgItem);
            }
            else
            {
                item.price = msgItem.price;
                item.product_desc = msgItem.product_desc;
                item.product_name = msgItem.product_name;
            }
        }
    }

    public override void Clear()
    {
        this.idSet.Clear();
        this.data.list.Clear();
    }
}

[System.Serializable]
public class ChargeRecordMsg : HttpMsgBase
{
    public Data data = new Data();

    [System.NonSerialized]
    public Dictionary<string, DataItem> idSet = new Dictionary<string, DataItem>();

    [System.Serializable]
    public class DataItem
    {
        // 创建日期
        public string create_date;

        // 描述
        public string detail;

        // 消费金额
        public string money;
    }

    [System.Serializable]
    public class Data
    {
        // 账户余额1-金币,2-游戏币
        public string pay_balance;

        // 结果集对象
        public List<DataItem> list = new List<DataItem>();
    }

    /// <summary>
    /// Appends every item in order with no id check, so receiving the same page twice repeats its
    /// rows. idSet is never filled here, and Clear only empties it.
    /// </summary>
    public void Add(ChargeRecordMsg msg)
    {     
        for (int i = 0, max = msg.data.list.Count; i < max; i++)
        {
            var msgItem = msg.data.list[i];
            this.data.list.Add(msgItem);
        }
    }

    public override void Clear()
    {
        this.idSet.Clear();
        this.data.list.Clear();
    }

    /// <summary>
    /// Reports the accumulated row count. For example, after appending pages of 10 and 7 rows it
    /// returns 17, where the base class would return 0.
    /// </summary>
    public override int ItemCount()
    {
        return this.data.list.Count;
    }
}

[System.Serializable]
public class ConsumeRecordMsg : HttpMsgBase
{
    public Data data = new Data();

    [System.NonSerialized]
    public Dictionary<string, DataItem> idSet = new Dictionary<string, DataItem>();

    [System.Serializable]
    public class DataItem
    {
        // 创建日期
        public string create_date;

        // 描述
        public string detail;

        // 消费金额
        public string coin_amount;

        //  0 金币消费 1解锁消费记录
        public string record_type;

        // 记录目标类型 1-动画关联动画完播,2-专辑关联动画完播,3-热点关联动画完播,4-动画关联视频完播,5-专辑关联视频完播,6-热点关联动画完播
        public string target_type;

        // 标题
        public string title;
    }

    [System.Serializable]
    public class Data
    {
        // 账户余额1-金币,2-游戏币
        public string pay_balance;

        // 结果集对象
        public List<DataItem> list = new List<DataItem>();
    }

    /// <summary>
    /// Appends the same way as ChargeRecordMsg.Add, without removing duplicates.
    /// </summary>
    public void Add(ConsumeRecordMsg msg)
    {     
        for (int i = 0, max = msg.data.list.Count; i < max; i++)
        {
            var msgItem = msg.data.list[i];
            this.data.list.Add(msgItem);
        }
    }

    public override void Clear()
    {
        this.idSet.Clear();
        this.data.list.Clear();
    }

    /// <summary>
    /// Counts every appended row, repeated pages included.
    /// </summary>
    public override int ItemCount()
    {
        return this.data.list.Count;
    }
}

[System.Serializable]
public class VideoARWordPlayRecordMsg : HttpMsgBase
{
    [System.NonSerialized]
    public Dictionary<string, DataItem> idSet = new Dictionary<string, DataItem>();

    public List<DataItem> data = new List<DataItem>();

    [System.Serializable]
    public class DataItem
    {
        public string create_date;

        public string details;

        public string pay_desc;
    }

    /// <summary>
    /// Append-only, like the other record classes. Here the items sit in a top-level data list
    /// rather than under a nested Data object.
    /// </summary>
    public void Add(VideoARWordPlayRecordMsg msg)
    {
        for (int i = 0, max = msg.data.Count; i < max; i++)
        {
            var msgItem = msg.data[i];
            this.data.Add(msgItem);
        }
    }

    public override void Clear()
    {
        this.idSet.Clear();
        this.data.Clear();
    }

    /// <summary>
    /// Returns the size of the top-level data list.
    /// </summary>
    public override int ItemCount()
    {
        return this.data.Count;
    }
}

[System.Serializable]
public class ChildEducationMsg : HttpMsgBase
{
    public List<DataItem> data = new List<DataItem>();

    [System.NonSerialized]
    public Dictionary<string, DataItem> idSet = new Dictionary<string,DataItem>();

    [System.Serializable]
    public class DataItem
    {
        public string id;

        // 简介
        public string summary;

        // 标题
        public string title;

        // 图片
        public string imageUri;

        // 链接
        public string link;

        // 创建日期
        public string createDate;

        // 浏览次数
        public int browseCount;
    }

    /// <summary>
    /// Merges by id. For a known id, every field except id is refreshed.
    /// </summary>
    public void Add(ChildEducationMsg msg)
    {   
        for (int i = 0, max = msg.data.Count; i < max; i++)
        {
            var msgItem = msg.data[i];
            // createDate is converted before the merge, so new and refreshed items both hold the
            // converted form. Because the incoming object itself may be stored, the caller's page
            // is changed as well.
            msgItem.createDate = Utility.GUFunc.ConvertStringToDateString(msgItem.createDate);
            DataItem item = null;
            if (!idSet.TryGetValue(msgItem.id, out item))
            {
                idSet.Add(msgItem.id, msgItem);
                this.data.Add(msgItem);
            }
            else
            {
                item.summary = msgItem.summary;
                item.title = msgItem.title;
                item.imageUri = msgItem.imageUri;
                item.link = msgItem.link;
                item.createDate = msgItem.createDate;
                item.browseCount = msgItem.browseCount;
            }
        }
    }

    public override void Clear()
    {
        this.data.Clear();
        this.idSet.Clear();
    }
}

[System.Serializable]
public class PopMessageListMsg : HttpMsgBase
{
    public List<DataItem> data = new List<DataItem>();

    [System.NonSerialized]
    public Dictionary<string, DataItem> idSet = new Dictionary<string, DataItem>();

    [System.Serializable]
    public class DataItem
    {
        // 消息简介
        public string summary;

        // 弹出样式  1 为单纯的文案， 2 p图片；3 文字图片
        public string popupStyle;

        // p图片的情况，图片的连接
        public string link;

        // AR消息的ID
        public string id;

        // 标题
        public string title;

        // 内容
        public string content;

    }

    /// <summary>
    /// Same id merge. For a known id, summary, popupStyle, link, title and content are refreshed.
    /// </summary>
    public void Add(PopMessageListMsg msg)
    {     
        for (int i = 0, max = msg.data.Count; i < max; i++)
        {
            var msgItem = msg.data[i];
            DataItem item = null;
            if (!idSet.TryGetValue(msgItem.id, out item))
            {
                idSet.Add(msgItem.id, msgItem);
                this.data.Add(msgItem);
            }
            else
            {
                item.summary = msgItem.summary;
                item.popupStyle = msgItem.popupStyle;
                item.link = msgItem.link;
                item.title = msgItem.title;
                item.content = msgItem.content;
            }
        }
    }

    /// <summary>
    /// Applies the Add merge to one item. An unseen id appends newItem itself; a known id receives
    /// newItem's summary, popupStyle, link, title and content.
    /// </summary>
    public void AddEx(DataItem newItem)
    {
        DataItem item = null;
        if (!idSet.TryGetValue(newItem.id, out item))
        {
            idSet.Add(newItem.id, newItem);
            this.data.Add(newItem);
        }
        else
        {
            item.summary = newItem.summary;
            item.popupStyle = newItem.popupStyle;
            item.link = newItem.link;
            item.title = newItem.title;
            item.content = newItem.content;
        }
        
    }

    public override void Clear()
    {
        this.data.Clear();
        this.idSet.Clear();
    }
}
// ***************************** 服务器接口返回对象 END *****************************

// ***************************** 客户端发送的对象BEGIN *****************************

[System.Serializable]
public class Base_PMsg
{
    /// <summary>
    /// Written into the JSON of every subclass. It stays empty when there is no current user or the
    /// user's token is empty.
    /// </summary>
    public string access_token = string.Empty;

    public Base_PMsg()
    {
        // UserInfo.Self must test true and carry a non-empty token. The token is read only here,
        // at construction, so an object built before login keeps an empty token.
        if (UserInfo.Self && !string.IsNullOrEmpty(UserInfo.Self.Accesstoken))
        {
            access_token = UserInfo.Self.Accesstoken;
        }
    }

    /// <summary>
    /// JsonUtility.ToJson serializes the object's runtime type, so a subclass's own fields appear
    /// alongside access_token. Field names become JSON keys exactly as written.
    /// </summary>
    public byte[] GetBytes_UTF8()
    {
        return System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(this));
    }

}

/// <summary>
/// Field names, spelled as they stand, are the JSON keys sent, so renaming one changes the request
/// body.
/// </summary>
[System.Serializable]
public class ThridLogin_PMsg : Base_PMsg
{
    public string thridAccount = string.Empty;

    public string thridAccountType = string.Empty;
}

/// <summary>
/// Carries phoneNo and vcode together with the same third-party account fields as ThridLogin_PMsg.
/// </summary>
[System.Serializable]
public class ThirdBindPhone_PMsg : Base_PMsg
{
    public string phoneNo = string.Empty;

    public string thridAccount = string.Empty;

    public string thridAccountType = string.Empty;

    public string vcode = string.Empty;
}

/// <summary>
/// pn and q are strings, so a page number is sent as JSON text, for example "2" rather than 2.
/// </summary>
[System.Serializable]
public class CommonSearch_PMsg : Base_PMsg
{
    // 页数
    public string pn = string.Empty;

    // 搜索关键字
    public string q = string.Empty;
}
// ***************************** 客户端发送的对象 END *****************************
