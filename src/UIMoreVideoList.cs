/*
 * Shows a scrollable, paged list of videos for one category, fetched over HTTP and merged into
 * currData, and lets the user pay for, play or download an entry. _Open_ reads the category index,
 * resets paging and the list, and requests page 1 through GetHttpVideos, which retries every
 * second until the user is logged in. The scroll view's two HTTP callbacks request page 1 and page
 * PN; each status-0 reply is merged into currData, updates the stored gold string and refreshes
 * the view. A click passes a network check, a price and balance check and, for downloads, an album
 * permission check before RealPlay or RealDownLoad calls the server. Download progress is kept in
 * the static dlPros table keyed by video id, and the row items poll it every frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIMoreVideoList : UIBase
{
    const int lineCount = 1;

    public ScrollViewLoopUse scrollView;
    /// <summary>
    /// Set from the first open parameter. It picks the cat_type sent with every list request and
    /// decides whether rows offer downloads.
    /// </summary>
    private int catTypeIdx;

    /// <summary>
    /// catTypeIdx comes from the open parameter and indexes cat_type. 0 gives "3" and 1 gives "2"; any
    /// other value throws.
    /// </summary>
    private string Getcurr_cat_type()
    {
        return cat_type[catTypeIdx];
    }


    /// <summary>
    /// Sent as cid with every list request and handed to the search and recommend screens; _Open_
    /// resets it to an empty string and nothing in this class assigns it anything else.
    /// </summary>
    private string cid;


    /// <summary>
    /// Holds every page received. currData.data.list is indexed by the scroll view's RealIndex, and
    /// its Count sets the row count in scrollViewRefresh.
    /// </summary>
    VideoListMsg currData = new VideoListMsg();
    VideoPlayRequestMsg videoPlayRequestMsg;

    /// <summary>
    /// Next page number for the load-more callback. It starts at 2 because page 1 comes from
    /// GetHttpVideos or the first refresh callback, and it only advances after a non-empty page, so
    /// an empty reply means the same number is asked for again.
    /// </summary>
    private int PN = 2;
    private string GetCurrPN()
    {
        return PN.ToString();
    }
    private void AddCurrPN()
    {
        PN++;
    }
    private string getCurrUrl()
    {
        return "/api/0/video/app/list";
    }

    /// <summary>
    /// True only for catTypeIdx 0, whose cat_type is "3"; rows use it to show or hide the download
    /// button.
    /// </summary>
    bool IsCanDownloadVideo
    {
        get
        {
            return Getcurr_cat_type() == "3";
        }
    }
    protected override void _Start_()
    {        
        // With no scroll view assigned, no callbacks are wired; pages still load into currData but
        // scrollViewRefresh skips them.
        if (scrollView)
        {
            // OnUpdateItem fills a pooled row from currData by its RealIndex; OnInitialized
            // attaches click handlers to the pooled items.
            scrollView.Initialize(OnUpdateItem, OnInitialized);

            // First delegate asks for page 1, second for page PN; both do nothing when the user is
            // not logged in.
            scrollView.SetHttpCallback(
                delegate ()
                {
                    if (!UserInfo.IsLogin)
                        return;
                    LoadingPanelEx.Show(gameObject.name, true);

                    var task = new HttpTask(getCurrUrl(), delegate (string text, bool succ)
                    {
                        if (succ)
                        {
                            VideoListMsg msg = JsonUtility.FromJson<VideoListMsg>(text);
                            if (msg.status == 0)
                            {
                                // The page-1 reply goes through currData.Add like any other page,
                                // and PN is left as it is.
                                currData.Add(msg);
                                UpdateGold(msg.data.pay_balance);
                                scrollViewRefresh();
                            }
                        }
                        LoadingPanelEx.Show(gameObject.name, false);
                    });
                    task.AddValue("cid", cid);
                    task.AddValue("q", string.Empty);
                    task.AddValue("pn", "1");
                    task.AddValue("cat_type", Getcurr_cat_type());

                    HttpMgr.AddTask(task);
                }
                ,
                delegate ()
                {
                    if (!UserInfo.IsLogin)
                        return;
                    LoadingPanelEx.Show(gameObject.name, true);

                    var task = new HttpTask(getCurrUrl(), delegate (string text, bool succ)
                    {
                        if (succ)
                        {
                            VideoListMsg msg = JsonUtility.FromJson<VideoListMsg>(text);
                            if (msg.status == 0 && msg.data.list.Count != 0)
                            {
                                // PN moves forward only here; e.g. a pull at PN 2 that returns
                                // items leaves PN at 3 for the next pull.
                                AddCurrPN();
                                currData.Add(msg);
                                UpdateGold(msg.data.pay_balance);
                                scrollViewRefresh();
                            }

                        }
                        LoadingPanelEx.Show(gameObject.name, false);
                    });
                    task.AddValue("cid", cid);
                    task.AddValue("q", string.Empty);
                    task.AddValue("pn", GetCurrPN());
                    task.AddValue("cat_type", Getcurr_cat_type());

                    HttpMgr.AddTask(task);
                }
                );
        }
    }
    
    protected override void _Update_()
    {

    }

    protected override void _Open_()
    {
        // The parameter is converted through its string form, so a number or a numeric string both
        // work; a non-numeric value makes Convert throw here.
        catTypeIdx = Convert.ToInt32(openParams[0].ToString());

        cid = string.Empty;
        // Clear runs before the request, so the previous category's rows and page counter are gone
        // before page 1 arrives.
        Clear();

        GetHttpVideos();

    }

    void Clear()
    {

        // Back to 2 because the page-1 request that follows does not use PN.
        PN = 2;
        currData.Clear();
        scrollViewRefresh();
    }

    protected override void _Close_()
    {

    }

    /// <summary>
    /// itemIndex identifies the row button (0 play, 1 download, see RealOnItemClicked), and
    /// realIndex is the position in currData.data.list. On a carrier data network the action runs
    /// only after the user confirms.
    /// </summary>
    void OnItemClicked(int itemIndex, int realIndex)
    {
        LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MessageBox.ShowConfirm("当前无网络", string.Empty, null, null, "确定");
            return;
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            MessageBox.ShowConfirmCancelEx("当前网络非WIFI，是否继续？", string.Empty, null,
                delegate (object[] ps)
                {
                    RealOnItemClicked(itemIndex, realIndex);
                }, null, "是", "否");
        }
        else
        {
            RealOnItemClicked(itemIndex, realIndex);
        }
    }

    void RealOnItemClicked(int itemIndex, int realIndex)
    {
        // Drops clicks whose index no longer fits the list, e.g. when the list was cleared while
        // the cellular confirmation was open.
        if (realIndex < 0 || realIndex >= currData.data.list.Count)
        {
            return;
        }
        VideoListMsg.DataItem dataitem = currData.data.list[realIndex];
        // Play: payment is asked only if the item is unpaid and has a positive price; e.g. is_play
        // "0", psy_coin 5 and Balance 3 offer the top-up screen, while a Balance of 5 or more asks
        // to confirm the purchase.
        if (itemIndex == 0)
        {
            //播放正式请求

            if(dataitem.is_play != "1" && dataitem.psy_coin > 0)
            {
                // 支付过了就不在支付
                if (UserInfo.Balance < dataitem.psy_coin)
                {
                    // With too little balance, the only offered step is opening UICharge; nothing
                    // is played.
                    MessageBox.ShowConfirmCancelEx("您没有足够的龙币", string.Empty, null, delegate (object[] ps)
                    {
                        UIManager.OpenUI("UICharge", null);
                    }, null, "充值", "取消"
                        );
                }
                else
                {
                    MessageBox.ShowConfirmCancel(string.Format("{0}龙币，确认购买？", dataitem.psy_coin), string.Empty, null, delegate (object[] ps)
                    {
                        RealPlay(realIndex);
                    }, null);
                }
            }
            else
            {
                RealPlay(realIndex);
            }
        }
        else if (itemIndex == 1)
        {
            //下载正式请求
            if(!Utility.GUFunc.CheckPermission("album"))
            {
                // Without album permission the download stops here; the message depends on the
                // platform, and other platforms get none.
                if (Application.platform == RuntimePlatform.Android)
                    MessageBox.ShowConfirm("请在应用权限管理中，允许蛋计划访问你的手机相册", string.Empty, null, null, "我知道了");
                else if(Application.platform == RuntimePlatform.IPhonePlayer)
                    MessageBox.ShowConfirm("请在iPhone的“设置－隐私－照片”选项中，允许蛋计划访问你的手机相册", string.Empty, null, null, "我知道了");

                return;
            }
            
            // Same rule as play, using is_buydown and down_coin.
            if (dataitem.is_buydown != "1" && dataitem.down_coin > 0)
            {
                // 支付过了就不在支付
                if (UserInfo.Balance < dataitem.down_coin)
                {
                    MessageBox.ShowConfirmCancelEx("您没有足够的龙币", string.Empty, null, delegate (object[] ps)
                    {
                        UIManager.OpenUI("UICharge", null);
                    }, null, "充值", "取消"
                        );
                }
                else
                {
                    MessageBox.ShowConfirmCancel(string.Format("{0}龙币，确认购买？", dataitem.down_coin), string.Empty, null, delegate (object[] ps)
                    {
                        RealDownLoad(realIndex);
                    }, null);
                }
            }
            else
            {
                RealDownLoad(realIndex);
            }
        }
    }

    /// <summary>
    /// The item is captured before the request, so the reply updates that object rather than
    /// looking the index up again. On status 0 it records the id with UIDataMgr.SetCheck, and on
    /// the first play of the item sets is_play to "1" and subtracts psy_coin from UserInfo.Balance
    /// locally, so later clicks skip the payment prompt.
    /// </summary>
    void RealPlay(int realIndex)
    {
        VideoListMsg.DataItem _dateitem = currData.data.list[realIndex];

        videoPlayRequestMsg.status = 1;
        LoadingPanel.Show(gameObject.name, true);
        var task = new HttpTask("/api/0/video/app/get", delegate (string text, bool succ)
        {
            // The loading panel is hidden after a delay whether or not the request succeeded; a
            // failure shows the response text.
            LoadingPanel.DelayHide(1f);
            if (succ)
            {
                videoPlayRequestMsg = JsonUtility.FromJson<VideoPlayRequestMsg>(text);
                if (videoPlayRequestMsg.status == 0)
                {
                    UIDataMgr.SetCheck(_dateitem.id, "UIMoreVideoList", 1);

                    if (_dateitem.is_play != "1")
                    {
                        _dateitem.is_play = "1";
                        UserInfo.Balance -= _dateitem.psy_coin;
                        UpdateGold(UserInfo.Gold.ToString());
                    }
                        

                    scrollViewRefresh();

                    // BlackPanel is shown before playback starts with the returned video_uri and
                    // the full reply.
                    BlackPanel.Show(true);
                    LocalMediaPlayerLibary.Play(videoPlayRequestMsg.data.video_uri, videoPlayRequestMsg);
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
        });

        task.AddValue("id", currData.data.list[realIndex].id);

        HttpMgr.AddTask(task);
    }
    /// <summary>
    /// On status 0 a first paid download sets is_buydown and subtracts down_coin from the local
    /// balance, then an MDLTask is queued under the video name. Its progress goes through SetPro
    /// into dlPros, where any row showing this id reads it. If MediaDownloadMgr.AddTask returns
    /// false, a different message replaces the start notice.
    /// </summary>
    void RealDownLoad(int realIndex)
    {
        VideoListMsg.DataItem _dateitem = currData.data.list[realIndex];
        videoPlayRequestMsg.status = 1;

        LoadingPanel.Show(gameObject.name, true);
        var task = new HttpTask("/api/0/video/app/download", delegate (string text, bool succ)
        {
            LoadingPanel.Show(gameObject.name, false);
            if (succ)
            {
                videoPlayRequestMsg = JsonUtility.FromJson<VideoPlayRequestMsg>(text);

                if (videoPlayRequestMsg.status == 0)
                {
                    if (_dateitem.is_buydown != "1")
                    {
                        _dateitem.is_buydown = "1";
                        UserInfo.Balance -= _dateitem.down_coin;
                        UpdateGold(UserInfo.Gold.ToString());
                    }

                    scrollViewRefresh();

                    if (MediaDownloadMgr.AddTask(new MDLTask(MediaType.VideoEx, videoPlayRequestMsg.data.video_uri, delegate (string textdl)
                    {
                        // Only the "succ" result shows the finished notice.
                        if (textdl == "succ")
                        {
                            MessageBox.ShowOnlyText(string.Format("视频《{0}》已下载", _dateitem.video_name));
                        }
                    })
                    {
                        OnProgress = delegate (float pro)
                        {
                            SetPro(_dateitem.id, pro);
                        },
                        SaveName = _dateitem.video_name
                    }))
                    {
                        MessageBox.ShowOnlyText(string.Format("开始下载视频《{0}》", _dateitem.video_name));
                    }
                    else
                    {
                        MessageBox.ShowOnlyText(string.Format("视频下载中", _dateitem.video_name));
                    }

                }

            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
        });

        task.AddValue("id", currData.data.list[realIndex].id);

        HttpMgr.AddTask(task);
    }

    /// <summary>
    /// Given to scrollView.Initialize: routes each pooled row's clicks to OnItemClicked, then
    /// refreshes so data that arrived before initialization is shown.
    /// </summary>
    void OnInitialized()
    {
        for (int i = 0; i < scrollView.Items.Length; i++)
        {
            UIMoreVideoListItem item = (UIMoreVideoListItem)scrollView.Items[i];
            item.onItemClicked = OnItemClicked;
        }

        scrollViewRefresh();
    }

    public void OnUpdateItem(ScrollViewLoopUseItemBase _item)
    {
        UIMoreVideoListItem item = (UIMoreVideoListItem)_item;
        if (item)
        {
            // RealIndex must be below currData.data.list.Count, which scrollViewRefresh passes as
            // the row count.
            item.UpdateItem(currData.data.list[_item.RealIndex], IsCanDownloadVideo);

        }
    }

    /// <summary>
    /// idx 0 opens the search screen and idx 1 the recommendation screen, each with the video
    /// search type, its endpoint and cid; other values do nothing.
    /// </summary>
    public void OnClickBTN(int idx)
    {
        LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);

        if (idx == 0)
        {
            UIManager.OpenUI("UICommonSearchList", CommonSearchType.Video, "/api/0/video/list",
                cid);
        }
        else if (idx == 1)
        {
            UIManager.OpenUI("UIRecommendList", CommonSearchType.Video, "/api/0/video/bp/rec_select",
                cid);
        }
    }

    /// <summary>
    /// Loads page 1 of the current category. Unlike the scroll callbacks it sends no q field, and
    /// it shows the response text when the request fails.
    /// </summary>
    void GetHttpVideos()
    {
        var url = getCurrUrl();
        if (!UserInfo.IsLogin)
        {
            // Invoke finds the method by this name string, so renaming GetHttpVideos means
            // changing the string too. It retries every second until login.
            this.Invoke("GetHttpVideos", 1);
            return;
        }

        LoadingPanelEx.Show(gameObject.name, true);
        var task = new HttpTask(url, delegate (string text, bool succ)
        {
            LoadingPanelEx.Show(gameObject.name, false);
            if (succ)
            {
                VideoListMsg msg = JsonUtility.FromJson<VideoListMsg>(text);
                if (msg.status == 0)
                {
                    currData.Add(msg);

                    UpdateGold(msg.data.pay_balance);

                    scrollViewRefresh();

                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
        });
        task.AddValue("cid", cid);
        task.AddValue("pn", "1");
        task.AddValue("cat_type", Getcurr_cat_type());

        HttpMgr.AddTask(task);
    }

    /// <summary>
    /// Does nothing before the scroll view is initialized; OnInitialized calls it again so earlier
    /// data still appears.
    /// </summary>
    void scrollViewRefresh()
    {
        if (scrollView != null && scrollView.IsInitialized)
        {
            scrollView.Refresh(currData.data.list.Count);
        }
    }

    /// <summary>
    /// Only stores the string in UserInfo.Gold; price checks use UserInfo.Balance.
    /// </summary>
    void UpdateGold(string _gold)
    {
        UserInfo.Gold = _gold;
    }

    public void OnRecord()
    {
        // The record key is a fixed prefix plus cat_type, e.g. catTypeIdx 1 gives
        // "ChildrenVideoRecord2".
        UIManager.OpenUI("UICommonRecord", new string[] { "ChildrenVideoRecord" + Getcurr_cat_type() });

    }
    /// <summary>
    /// Static, so progress outlives this screen and is shared with UIMoreVideoSearchList, which
    /// also writes through SetPro. No entry is ever removed here.
    /// </summary>
    public static Dictionary<string, float> dlPros = new Dictionary<string, float>();
    /// <summary>
    /// An unknown id reads as 0, which rows treat as no download running.
    /// </summary>
    public static float GetPro(string id)
    {
        if (dlPros.ContainsKey(id))
            return dlPros[id];
        return 0;
    }
    /// <summary>
    /// Inserts or overwrites the progress for one id.
    /// </summary>
    public static void SetPro(string id, float progress)
    {
        if (dlPros.ContainsKey(id) == false)
            dlPros.Add(id, progress);
        else
            dlPros[id] = progress;
    }

    public static void CheckDownloaded(string id, string video_name)
    {

    }

    /// <summary>
    /// Order matters: the open parameter indexes this array, and IsCanDownloadVideo tests for the
    /// first entry.
    /// </summary>
    static string[] cat_type = new string[] { "3", "2"};
}
