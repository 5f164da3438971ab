using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Shared history screen. openParams[0] selects a key in recordInfos, which gives the URL, the
/// column titles and the message that accumulates pages.
/// </summary>
public class UICommonRecord : UIBase
{
    public ScrollViewLoopUse scrollView;

    private string inType=string.Empty;                   //打开类型
    /// <summary>
    /// Next page for load-more. Page 1 comes from GetHttpMsgs, so paging starts at 2.
    /// </summary>
    private int currPn=2;                              //当前页数
    #region IU组件
    public Text titleTxt;
    public Text top1Txt;
    public Text top2Txt;
    public Text top3Txt;
    #endregion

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

        public RecordInfo(string _u,string _t, string _1, string _2, string _3, HttpMsgBase _m,string _p="")
        {
            URL = _u;
            Title = _t;
            top1 = _1;
            top2 = _2;
            top3 = _3;
            msg=_m;
            param = _p;
        }
    }

    //打开类型以及对应的访问URL
    private Dictionary<string, RecordInfo> recordInfos;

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
        RecordInfo tempInfo = null;
        if (recordInfos.TryGetValue(inType, out tempInfo))
        {
            return tempInfo.URL;
        }
        return string.Empty;
    }
    }

    //打开类型URL参数
    private string Param
    {
        get
        {
            RecordInfo tempInfo = null;
            if (recordInfos.TryGetValue(inType, out tempInfo))
            {
                return tempInfo.param;
            }
            return string.Empty;
        }
    }

    //得到当前打开的消息信息
    private RecordInfo GetCurrRecordInfo()
    {
        RecordInfo tempInfo = null;
        if (recordInfos.TryGetValue(inType, out tempInfo))
        {
            return tempInfo;
        }
        return null;
    }


    protected override void _Start_()
    {
        if (scrollView)
        {
            scrollView.Initialize(OnUpdateItem, OnInitialized);
            // No refresh callback; only load-more is supported. The ChargeRecordMsg parse is used
            // just for its status field, whatever type is active.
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
                            ChargeRecordMsg msg = JsonUtility.FromJson<ChargeRecordMsg>(text);
                            if (msg.status == 0)
                            {
                                // The page counter advances only when the page returned items, so
                                // an empty last page is requested again on the next pull.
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
        // inType is kept from the previous opening unless exactly one parameter is given; an
        // unknown key leaves titles unchanged and requests go to an empty URL.
        if (openParams != null && openParams.Length == 1)
        {
            inType = openParams[0].ToString();
        }
        InitTxts();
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
        // All record types are emptied, not only the current one, so switching types never shows
        // stale rows.
        foreach (RecordInfo val in recordInfos.Values)
        {
            val.msg.Clear();
        }
        UpdateByType();
    }

    private void InitTxts()
    {
        RecordInfo tempInfo = GetCurrRecordInfo();
        if (tempInfo != null)
        {
            titleTxt.text = tempInfo.Title;
            top1Txt.text = tempInfo.top1;
            top2Txt.text = tempInfo.top2;
            top3Txt.text = tempInfo.top3;
        }
    }

    private void OnInitialized()
    {
        for (int i = 0; i < scrollView.Items.Length; ++i)
        {
            scrollView.Items[i].onItemClicked = (int wrapIndex, int realIndex) =>
            {
                LocalAudioPlayer.PlayEFT(1);
            };
        }
        UpdateByType();
    }

    private void OnUpdateItem(ScrollViewLoopUseItemBase _item)
    {
        UIChargeRecordItem item = _item as UIChargeRecordItem;
        if (item)
        {
            RecordInfo tempInfo = GetCurrRecordInfo();
            if (tempInfo == null)
                return;
            switch (inType)
            {
                case "ChargeRecord":
                    ChargeRecordMsg cmsg = (ChargeRecordMsg)tempInfo.msg;
                    var citem = cmsg.data.list[item.RealIndex];
                    item.UpdateItem(citem.create_date, citem.money, citem.detail, null);
                    break;
                case "ConsumeRecord":
                    ConsumeRecordMsg msg = (ConsumeRecordMsg)tempInfo.msg;
                    var mitem = msg.data.list[item.RealIndex];
                    // A target_type of "-1" is shown as an income (+); anything else is shown as
                    // spending (-).
                    var title = (mitem.target_type == "-1") ? "+" : "-";
                    item.UpdateItem(mitem.create_date, (title + mitem.coin_amount), mitem.title, null);
                    break;
                case "ChildrenVideoRecord1":
                case "ChildrenVideoRecord2":
                case "ChildrenVideoRecord3":
                case "ARWordRecord":
                    VideoARWordPlayRecordMsg msg2 = (VideoARWordPlayRecordMsg)tempInfo.msg;
                    var item2 = msg2.data[item.RealIndex];
                    item.UpdateItem(item2.create_date, item2.pay_desc, item2.details, null);
                    break;
                default:
                    break;
            }
        }
    }

    private void UpdateByType()
    {
        RecordInfo tempInfo = GetCurrRecordInfo();
        if (scrollView.IsInitialized && tempInfo != null)
            scrollView.Refresh(tempInfo.msg.ItemCount());
    }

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
    /// Parses the response as the message type for inType, appends it to that type's store and
    /// returns the number of new rows. It returns 0 for an unknown type, which stops paging.
    /// </summary>
    private  int AddMsgs(string text)
    {
        int count = 0;
        RecordInfo tempInfo = GetCurrRecordInfo();
        if (tempInfo != null)
        {
            switch (inType)
            {
                case "ChargeRecord":
                    ChargeRecordMsg cmsg = JsonUtility.FromJson<ChargeRecordMsg>(text);
                    count = cmsg.data.list.Count;
                    ChargeRecordMsg _cmsg = (ChargeRecordMsg)tempInfo.msg;
                    _cmsg.Add(cmsg);
                    break;
                case "ConsumeRecord":
                    ConsumeRecordMsg msg = JsonUtility.FromJson<ConsumeRecordMsg>(text);
                    count = msg.data.list.Count;
                    ConsumeRecordMsg _msg = (ConsumeRecordMsg)tempInfo.msg;
                    _msg.Add(msg);
                    break;
                case "ChildrenVideoRecord1":
                case "ChildrenVideoRecord2":
                case "ChildrenVideoRecord3":
                case "ARWordRecord":
                    VideoARWordPlayRecordMsg msg2 = JsonUtility.FromJson<VideoARWordPlayRecordMsg>(text);
                    count = msg2.data.Count;
                    VideoARWordPlayRecordMsg _msg2 = (VideoARWordPlayRecordMsg)tempInfo.msg;
                    _msg2.Add(msg2);
                    break;
                default:
                    break;
            }
        }
        return count;
    }
}
