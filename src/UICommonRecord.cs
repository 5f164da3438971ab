/*
 * Shows one of several paged record lists, charge, consume, video play or AR word play, picked by
 * a key in openParams[0]. recordInfos maps each key to its URL, headings, sp_type value and a
 * message object that gathers the loaded pages, and the URL, Param and GetCurrRecordInfo lookups
 * all go through inType. _Open_ sets the key, fills the headings, empties all stored pages and
 * fetches page 1, while the scroll view's next-page callback fetches page currPn and advances it
 * only when the page has items. AddMsgs parses each reply with the type for the key and appends
 * it, and OnUpdateItem reads one entry per row back out by the same key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UICommonRecord : UIBase
{
    public ScrollViewLoopUse scrollView;

    /// <summary>
    /// Key into recordInfos; it starts empty, which matches no entry, and keeps its old value when
    /// _Open_ gets other than one parameter.
    /// </summary>
    private string inType=string.Empty;                   //打开类型
    /// <summary>
    /// Next page for the load-more callback; page 1 always comes from GetHttpMsgs.
    /// </summary>
    private int currPn=2;                              //当前页数
    #region IU组件
    public Text titleTxt;
    public Text top1Txt;
    public Text top2Txt;
    public Text top3Txt;
    #endregion

    /// <summary>
    /// Holds what differs per record type; its msg object lives as long as the panel and is emptied
    /// in Clear on each open.
    /// </summary>
    public class RecordInfo
    {
        public string URL;             //url

        public string Title;       //标题
        public string top1;        //top标题1
        public string top2;        //top标题2
        public string top3;        //top标题3

        public string param;       //URL参数

        //消息对象
        public HttpMsgBase msg;

        /// <summary>
        /// _param defaults to empty; only the three video record entries set one, and it is sent as
        /// sp_type.
        /// </summary>
        public RecordInfo(string _url,string _title, string _top1, string _top2, string _top3, HttpMsgBase _msg,string _param="")
        {
            URL = _url;
            Title = _title;
            top1 = _top1;
            top2 = _top2;
            top3 = _top3;
            msg=_msg;
            param = _param;
        }
    }

    //打开类型以及对应的访问URL
    private Dictionary<string, RecordInfo> recordInfos;

    /// <summary>
    /// The three video record keys share one URL and differ only in the sp_type they send: "1", "2"
    /// and "3".
    /// </summary>
    public UICommonRecord()
    {
        recordInfos = new Dictionary<string, RecordInfo>
        {
            { "ChargeRecord", new RecordInfo("/api/0/pay/recharge_list", "充值记录", "时间", "金额", "详情", new ChargeRecordMsg())},
            { "ConsumeRecord", new RecordInfo("/api/0/pay/consum_list", "消费记录", "时间", "龙币", "详情", new ConsumeRecordMsg())},
            { "ChildrenVideoRecord1", new RecordInfo("/api/0/video/app/history", "视频播放记录", "时间", "龙币", "详情", new VideoARWordPlayRecordMsg(),"1")},
            { "ChildrenVideoRecord2", new RecordInfo("/api/0/video/app/history", "视频播放记录", "时间", "龙币", "详情", new VideoARWordPlayRecordMsg(),"2")},
            { "ChildrenVideoRecord3", new RecordInfo("/api/0/video/app/history", "视频播放记录", "时间", "龙币", "详情", new VideoARWordPlayRecordMsg(),"3")},
            { "ARWordRecord", new RecordInfo("/api/0/arw/app/history", "AR单词播放记录", "时间", "龙币", "详情", new VideoARWordPlayRecordMsg())},
        };
    }

    //打开类型URL
    private string URL { get
    {
        // An unknown inType gives an empty string, so a request is built with an empty path.
        RecordInfo recordInfo = null;
        if (recordInfos.TryGetValue(inType, out recordInfo))
        {
            return recordInfo.URL;
        }
        return string.Empty;
    }
    }

    //打开类型URL参数
    private string Param
    {
        get
        {
            RecordInfo recordInfo = null;
            if (recordInfos.TryGetValue(inType, out recordInfo))
            {
                return recordInfo.param;
            }
            return string.Empty;
        }
    }

    //得到当前打开的消息信息
    private RecordInfo GetCurrRecordInfo()
    {
        // Returns null for an unknown inType; every caller checks for null and then does nothing.
        RecordInfo recordInfo = null;
        if (recordInfos.TryGetValue(inType, out recordInfo))
        {
            return recordInfo;
        }
        return null;
    }


    protected override void _Start_()
    {
        if (scrollView)
        {
            scrollView.Initialize(OnUpdateItem, OnInitialized);
            // The refresh callback is null, so only the load-more direction fetches here.
            scrollView.SetHttpCallback(null
                , () =>
                {
                    if (UserInfo.IsLogin == false)
                        return;
                    LoadingPanelEx.Show(gameObject.name, true);
                    HttpTask task = new HttpTask(URL, (string text, bool succ) =>
                    {
                        if (succ)
                        {
                            // Parsed as ChargeRecordMsg only to read status, whatever the key;
                            // AddMsgs parses the text again with the type for the key.
                            ChargeRecordMsg msg = JsonUtility.FromJson<ChargeRecordMsg>(text);
                            if (msg.status == 0)
                            {
                                // AddMsgs returns the new page's item count; the counter advances
                                // and the list redraws only when it is above 0, so an empty page
                                // is asked for again next time.
                                if (AddMsgs(text) != 0)
                                {
                                    currPn++;
                                    UpdateByType();
                                }
                            }
                        }
                        else
                        {
                            MessageBox.ShowOnlyText(text);
                        }
                        // Hidden on both success and failure.
                        LoadingPanelEx.Show(gameObject.name, false);
                    });
                    // currPn is read when the request is built, before the reply can advance it.
                    task.AddValue("pn", currPn.ToString());
                    task.AddValue("sp_type", Param);
                    HttpMgr.AddTask(task);
                });
        }
    }

    protected override void _Update_()
    {
    }

    protected override void _Open_()
    {
        // inType changes only with exactly one parameter; otherwise the previous key is used
        // again.
        if (openParams != null && openParams.Length == 1)
        {
            inType = openParams[0].ToString();
        }
        InitTxts();
        // Empties the message of every record type, not only the current one, and redraws to the
        // emptied count before page 1 arrives.
        Clear();

        GetHttpMsgs();
    }


    protected override void _Close_()
    {
    }

    //清空数据
    private void Clear()
    {
        currPn = 2;
        foreach (RecordInfo recordInfo in recordInfos.Values)
        {
            recordInfo.msg.Clear();
        }
        UpdateByType();
    }

    private void InitTxts()
    {
        RecordInfo recordInfo = GetCurrRecordInfo();
        if (recordInfo != null)
        {
            titleTxt.text = recordInfo.Title;
            top1Txt.text = recordInfo.top1;
            top2Txt.text = recordInfo.top2;
            top3Txt.text = recordInfo.top3;
        }
    }

    private void OnInitialized()
    {
        for (int i = 0; i < scrollView.Items.Length; ++i)
        {
            // A click on a record only plays the button sound.
            scrollView.Items[i].onItemClicked = (int wrapIndex, int realIndex) =>
            {
                LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
            };
        }
        UpdateByType();
    }

    /// <summary>
    /// Expects UIChargeRecordItem rows; any other item type is skipped. RealIndex is used directly
    /// as the entry index, one entry per row.
    /// </summary>
    private void OnUpdateItem(ScrollViewLoopUseItemBase _item)
    {
        UIChargeRecordItem item = _item as UIChargeRecordItem;
        if (item)
        {
            RecordInfo recordInfo = GetCurrRecordInfo();
            if (recordInfo == null)
                return;
            switch (inType)
            {
                case "ChargeRecord":
                    ChargeRecordMsg chargeRecords = (ChargeRecordMsg)recordInfo.msg;
                    var chargeItem = chargeRecords.data.list[item.RealIndex];
                    item.UpdateItem(chargeItem.create_date, chargeItem.money, chargeItem.detail, null);
                    break;
                case "ConsumeRecord":
                    ConsumeRecordMsg consumeRecords = (ConsumeRecordMsg)recordInfo.msg;
                    var consumeItem = consumeRecords.data.list[item.RealIndex];
                    // A target_type of "-1" is shown as a gain: coin_amount "10" becomes "+10";
                    // any other type becomes "-10".
                    var sign = (consumeItem.target_type == "-1") ? "+" : "-";
                    item.UpdateItem(consumeItem.create_date, (sign + consumeItem.coin_amount), consumeItem.title, null);
                    break;
                case "ChildrenVideoRecord1":
                case "ChildrenVideoRecord2":
                case "ChildrenVideoRecord3":
                case "ARWordRecord":
                    VideoARWordPlayRecordMsg playRecords = (VideoARWordPlayRecordMsg)recordInfo.msg;
                    // Play records hold their entries directly in data, while charge and consume
                    // records hold them in data.list.
                    var playItem = playRecords.data[item.RealIndex];
                    item.UpdateItem(playItem.create_date, playItem.pay_desc, playItem.details, null);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// The row count comes from the message's ItemCount; before the scroll view is initialized
    /// nothing happens, and OnInitialized calls this again.
    /// </summary>
    private void UpdateByType()
    {
        RecordInfo recordInfo = GetCurrRecordInfo();
        if (scrollView.IsInitialized && recordInfo != null)
            scrollView.Refresh(recordInfo.msg.ItemCount());
    }

    /// <summary>
    /// Until the user is logged in this retries once a second through Invoke; it stops early when
    /// ShowIsGettingFristMsgEx(URL) returns true.
    /// </summary>
    private void GetHttpMsgs()
    {
        if (UserInfo.IsLogin == false)
        {
            Invoke("GetHttpMsgs", 1f);
            return;
        }
        if (ShowIsGettingFristMsgEx(URL))
            return;
        HttpTask task = new HttpTask(URL, (string text, bool succ) =>
        {
            if (succ)
            {
                // Parsed as HttpMsgBase only to read status; AddMsgs does the typed parse.
                HttpMsgBase msg = JsonUtility.FromJson<HttpMsgBase>(text);
                if (msg.status == 0)
                {
                    AddMsgs(text);
                    UpdateByType();
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
            LoadingPanelEx.Show(gameObject.name, false);
        });
        task.AddValue("pn", "1");
        task.AddValue("sp_type", Param);
        HttpMgr.AddTask(task);
    }

    /// <summary>
    /// Parses text as the page type for inType, appends it to the stored message and returns the
    /// page's item count; an unknown key adds nothing and returns 0.
    /// </summary>
    private  int AddMsgs(string text)
    {
        int count = 0;
        RecordInfo recordInfo = GetCurrRecordInfo();
        if (recordInfo != null)
        {
            switch (inType)
            {
                case "ChargeRecord":
                    ChargeRecordMsg chargePage = JsonUtility.FromJson<ChargeRecordMsg>(text);
                    count = chargePage.data.list.Count;
                    ChargeRecordMsg chargeRecords = (ChargeRecordMsg)recordInfo.msg;
                    chargeRecords.Add(chargePage);
                    break;
                case "ConsumeRecord":
                    ConsumeRecordMsg consumePage = JsonUtility.FromJson<ConsumeRecordMsg>(text);
                    count = consumePage.data.list.Count;
                    ConsumeRecordMsg consumeRecords = (ConsumeRecordMsg)recordInfo.msg;
                    consumeRecords.Add(consumePage);
                    break;
                case "ChildrenVideoRecord1":
                case "ChildrenVideoRecord2":
                case "ChildrenVideoRecord3":
                case "ARWordRecord":
                    VideoARWordPlayRecordMsg playPage = JsonUtility.FromJson<VideoARWordPlayRecordMsg>(text);
                    count = playPage.data.Count;
                    VideoARWordPlayRecordMsg playRecords = (VideoARWordPlayRecordMsg)recordInfo.msg;
                    playRecords.Add(playPage);
                    break;
                default:
                    break;
            }
        }
        return count;
    }
}
