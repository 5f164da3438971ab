/*
 * Shows a scrolling grid of videos for the category id passed in openParams, with two tabs,
 * recommended and all, whose loaded pages and next page numbers are kept apart in listDatas and
 * PNs. Tab changes and _Open_ call GetHttpVideos for page 1, while the scroll view's two callbacks
 * reload page 1 or fetch the tab's next page. Each successful reply is added to the list of the
 * tab that asked, and scrollViewRefresh then points currData at the active tab's list and sizes
 * the view in rows of three. A click turns a row and slot into a list index, checks the network
 * and the price, then requests play data and starts the media player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIChildrenVideoList : UIBase
{
    #region URL
    /// <summary>
    /// Indexed by getCurrToggle, so entry 0 belongs to the first toggle and entry 1 to the second.
    /// </summary>
    private   readonly static string[] URLS =
    {
        "/api/0/video/app/rec_list",    //推荐
        "/api/0/video/app/list",        //全部
    };
    #endregion

    /// <summary>
    /// Videos per scroll row: row r shows list items r*3 to r*3+2, and the same factor turns a
    /// clicked row and slot back into a list index.
    /// </summary>
    private const int lineCount = 3;
    private const float X1=0f;
    private const float X2=127f;


    #region UI组件

    /// <summary>
    /// Expected to hold two toggles, matched by index with URLS, listDatas and PNs.
    /// </summary>
    public Toggle[] toggles;
    public ScrollViewLoopUse scrollView;
    #endregion


    #region 显示数据

    /// <summary>
    /// Created in Clear and kept per tab, so switching tabs shows the pages already loaded for that
    /// tab without losing the other tab's pages.
    /// </summary>
    private VideoListMsg[] listDatas = new VideoListMsg[2];       //显示的列表消息

    /// <summary>
    /// After scrollViewRefresh this refers to one entry of listDatas, so adding a page to that
    /// entry changes what the grid reads.
    /// </summary>
    private VideoListMsg currData = new VideoListMsg();           //当前数据

    /// <summary>
    /// Next page to request per tab; it starts at 2 because page 1 comes from GetHttpVideos or the
    /// refresh callback, and it rises only after a page that returns items.
    /// </summary>
    private int[] PNs = {2,2};                                    //当前页
    #endregion


    #region 业务数据
    private string cid;
    /// <summary>
    /// Silences the button sound for the first tab selection after creation; Clear and _Open_ do
    /// not set it back, so later opens play the sound.
    /// </summary>
    private bool isFirstSelect = true;

    private VideoPlayRequestMsg videoPlayRequestMsg;
    #endregion

    /// <summary>
    /// Reads the counter of the tab selected when the request is built; the next-page callback is
    /// its only caller.
    /// </summary>
    private string GetCurrPN()
    {
        int index = getCurrToggle();
        return PNs[index].ToString();
    }
    private void AddCurrPN(int index)
    {
        PNs[index] += 1;
    }
    /// <summary>
    /// Both toggles on counts as tab 1, so _Open_ turns the other toggle off before choosing tab 0;
    /// otherwise the first toggle found on wins, and -1 means none is on.
    /// </summary>
    private int getCurrToggle()
    {
        if (toggles[0].isOn && toggles[1].isOn)
            return 1;
        for (int i = 0; i < toggles.Length;i++ )
        {
            if(toggles[i].isOn)
                return i;
        }
        return -1;
    }
    /// <summary>
    /// Falls back to the recommended URL when no toggle is on.
    /// </summary>
    private string getCurrUrl()
    {
        int index = getCurrToggle();
        if (index < 0)
            index = 0;
        return URLS[index];
    }
    /// <summary>
    /// Runs for both on and off changes but acts only when toggle 0 becomes on, so a switch between
    /// tabs loads once, from the newly selected toggle.
    /// </summary>
    public void OnChangeValue0()
    {
        if (toggles[0].isOn)
        {
            if (!isFirstSelect)
                LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
            isFirstSelect = false;
            // Refreshing first shows the tab's stored list at once; page 1 is then fetched for
            // that tab.
            scrollViewRefresh();
            GetHttpVideos();
        }
    }
    /// <summary>
    /// Same steps as OnChangeValue0, for the second tab.
    /// </summary>
    public void OnChangeValue1()
    {
        if (toggles[1].isOn)
        {
            if (!isFirstSelect)
                LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
            isFirstSelect = false;
            scrollViewRefresh();
            GetHttpVideos();
        }
    }

    protected override void _Start_()
    {
        if (scrollView)
        {
            // OnInitialized wires click handlers once the scroll view has built its pooled items;
            // OnUpdateItem fills each row as it is shown.
            scrollView.Initialize(OnUpdateItem, OnInitialized);
            // First callback reloads page 1, second loads the next page. Both send the request,
            // and show the loading panel, only when logged in.
            scrollView.SetHttpCallback(
                () =>
                {
                    if (UserInfo.IsLogin == false)
                        return;
                    LoadingPanelEx.Show(gameObject.name, true);
                    int tab = getCurrToggle();
                    HttpTask task = new HttpTask(getCurrUrl(), (string text, bool succ) =>
                    {
                        LoadingPanelEx.Show(gameObject.name, false);
                        if (succ)
                        {
                            VideoListMsg msg = JsonUtility.FromJson<VideoListMsg>(text);
                            if (msg.status == 0)
                            {
                                // Page 1 is merged by id into the list of the tab that asked, so a
                                // pull-to-refresh on a filled list updates the items it holds.
                                listDatas[tab].Add(msg);
                                UpdateGold(msg.data.pay_balance);
                                scrollViewRefresh();
                            }
                        }
                    });
                    task.AddValue("cid", cid);
                    task.AddValue("q", string.Empty);
                    task.AddValue("pn", "1");
                    task.AddValue("cat_type", "1");
                    HttpMgr.AddTask(task);
                }
                , () =>
                {
                    if (UserInfo.IsLogin == false)
                        return;
                    LoadingPanelEx.Show(gameObject.name, true);
                    int tab = getCurrToggle();
                    HttpTask task = new HttpTask(getCurrUrl(), (string text, bool succ) =>
                    {
                        LoadingPanelEx.Show(gameObject.name, false);
                        if (succ)
                        {
                            VideoListMsg msg = JsonUtility.FromJson<VideoListMsg>(text);
                            // An empty page leaves the counter, list and grid unchanged, so the
                            // same page number is asked for on the next pull.
                            if (msg.status == 0 && msg.data.list.Count != 0)
                            {
                                // The counter and the data go to the tab that asked, even if the
                                // user switched tabs during the request.
                                AddCurrPN(tab);
                                listDatas[tab].Add(msg);
                                UpdateGold(msg.data.pay_balance);
                                scrollViewRefresh();
                            }
                        }
                    });
                    task.AddValue("cid", cid);
                    task.AddValue("q", string.Empty);
                    // The page number is read here, before the reply; AddCurrPN runs only after a
                    // non-empty reply.
                    task.AddValue("pn", GetCurrPN());
                    task.AddValue("cat_type", "1");
                    HttpMgr.AddTask(task);
                });
        }
    }

    protected override void _Update_()
    {
    }

    /// <summary>
    /// openParams[0] is the category id and a second parameter marks a first open. Toggles show
    /// only for school accounts, which start on tab 0 when opened with two parameters; every other
    /// open uses tab 1. Setting isOn to its current value raises no change event, so when the
    /// wanted toggle is already on the load is called directly.
    /// </summary>
    protected override void _Open_()
    {
        BlackPanel.Show(false);
        // Clearing before reading the new cid drops lists and page counters left from an earlier
        // open.
        Clear();
        cid = openParams[0].ToString();
        bool isFrist = openParams.Length == 2;
        toggles[0].gameObject.SetActive(UserInfo.IsSchoolAccount);
        toggles[1].gameObject.SetActive(UserInfo.IsSchoolAccount);

        if (UserInfo.IsSchoolAccount && isFrist)
        {
            toggles[1].isOn = false;
            if (toggles[0].isOn)
                GetHttpVideos();
            else
                toggles[0].isOn = true;
        }
        else
        {
            toggles[0].isOn = false;
            if (toggles[1].isOn)
                GetHttpVideos();
            else
                toggles[1].isOn = true;
        }
    }

    /// <summary>
    /// Resets both page counters to 2, creates the two lists on first use, empties them and redraws
    /// so no old rows stay visible.
    /// </summary>
    private void Clear()
    {
        PNs=new int[]{2,2};
        if (listDatas[0] == null)
        {
            listDatas[0] = new VideoListMsg();
        }
        if (listDatas[1] == null)
        {
            listDatas[1] = new VideoListMsg();
        }
        listDatas[0].Clear();
        listDatas[1].Clear();
        scrollViewRefresh();
    }


    protected override void _Close_()
    {
    }

    /// <summary>
    /// With no network only a notice is shown; on mobile data the play goes ahead after the user
    /// confirms; on any other reachability it goes ahead at once.
    /// </summary>
    void OnItemClicked(int itemIndex,int realIndex)
    {
        LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MessageBox.ShowConfirm("当前无网络", string.Empty);
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            MessageBox.ShowConfirmCancelEx("当前网络非WIFI，是否继续？", string.Empty, null,
                ps =>
                {
                    RealOnItemClicked(itemIndex, realIndex);
                },null,"是","否");
        }
        else
        {
            RealOnItemClicked(itemIndex, realIndex);
        }
    }
    /// <summary>
    /// A video costs only when is_play is not "1" and psy_coin is above 0; then a balance below the
    /// price offers the charge panel, otherwise the price is confirmed before RealPlay.
    /// </summary>
    void RealOnItemClicked(int itemIndex, int realIndex)
    {
        // itemIndex is the slot within a row and realIndex the row: slot 1 of row 2 gives 1 + 2*3
        // = 7.
        int index = itemIndex + realIndex * lineCount;
        VideoListMsg.DataItem _dateitem = currData.data.list[index];
        //该视频未播放过 且 需要付费
        if (_dateitem.is_play != "1" && _dateitem.psy_coin > 0)
        {
            //余额不足
            if (UserInfo.Balance < _dateitem.psy_coin)
            {
                MessageBox.ShowConfirmCancelEx("您没有足够的龙币", string.Empty, null,
                    ps =>
                    {
                        UIManager.OpenUI("UICharge", null);
                    },null,"充值","取消");
            }
            else
            {
                MessageBox.ShowConfirmCancel(string.Format("{0}龙币，确认购买？",_dateitem.psy_coin),string.Empty, null,
                    ps =>
                    {
                        RealPlay(itemIndex, realIndex);
                    }, null);
            }
        }
        else
        {
            RealPlay(itemIndex, realIndex);
        }
    }
    /// <summary>
    /// Recomputes the same index as RealOnItemClicked and asks the server for the video by id; the
    /// reply is kept in videoPlayRequestMsg and handed to the media player with its video_uri.
    /// </summary>
    void RealPlay(int itemIndex, int realIndex)
    {
        int index = itemIndex + realIndex * lineCount;
        VideoListMsg.DataItem _dateitem = currData.data.list[index];

        // videoPlayRequestMsg is a struct, so this holds before the first response too.
        videoPlayRequestMsg.status = 1;
        LoadingPanel.Show(gameObject.name, true);
        HttpTask task = new HttpTask("/api/0/video/app/get", (string text, bool succ) =>
        {
            // Hides the loading panel one second later on both outcomes.
            LoadingPanel.DelayHide(1f);
            if (succ)
            {
                videoPlayRequestMsg = (VideoPlayRequestMsg)JsonUtility.FromJson<VideoPlayRequestMsg>(text);
                if (videoPlayRequestMsg.status == 0)
                {
                    // Marks the id under this panel's key; OnUpdateItem reads the same key into
                    // isnews.
                    UIDataMgr.SetCheck(_dateitem.id, "UIChildrenVideoList", 1);

                    // Only a first play sets is_play and lowers the local balance by the price, so
                    // replays take nothing from it.
                    if (_dateitem.is_play != "1") //是新的
                    {
                        _dateitem.is_play = "1";
                        UserInfo.Balance -= _dateitem.psy_coin;
                        UpdateGold(UserInfo.Gold.ToString());
                    }
                    // If the panel was closed while waiting, the list and player are left alone.
                    if (gameObject.activeSelf)
                    {
                        scrollViewRefresh();
                        BlackPanel.Show(true);
                        LocalMediaPlayerLibary.Play(videoPlayRequestMsg.data.video_uri, videoPlayRequestMsg);
                    }
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
        });
        task.AddValue("id", currData.data.list[index].id);
        HttpMgr.AddTask(task);
    }


    /// <summary>
    /// Gives each pooled item the click handler, then refreshes so data that arrived before
    /// initialization is shown.
    /// </summary>
    private void OnInitialized()
    {
        for (int i = 0; i < scrollView.Items.Length; ++i)
        {
            UIChildrenVideoListItem item = scrollView.Items[i] as UIChildrenVideoListItem;
            item.onItemClicked = OnItemClicked;
        }
        scrollViewRefresh();
    }

    public void OnUpdateItem(ScrollViewLoopUseItemBase _item)
    {

        UIChildrenVideoListItem item = _item as UIChildrenVideoListItem;
        if (item)
        {
            // Slices three items per row and clips at the list end: with 7 items, row 2 gives
            // start 6 and end min(9, 7) = 7, so the arrays hold one entry and the item hides its
            // other slots.
            int startIndex = _item.RealIndex * lineCount;
            int endIndex = startIndex + lineCount;
            endIndex = endIndex > currData.data.list.Count ? currData.data.list.Count : endIndex;
            string[] _imgs = new string[endIndex - startIndex];
            string[] _names = new string[endIndex - startIndex];
            bool[] isnews = new bool[endIndex - startIndex];
            bool[] isplayed = new bool[endIndex - startIndex];
            int[] psy_coins = new int[endIndex - startIndex];
            for (int i = startIndex; i < endIndex; ++i)
            {
                _imgs[i - startIndex] = currData.data.list[i].image_uri;
                _names[i - startIndex] = currData.data.list[i].video_name;
                isnews[i - startIndex] = UIDataMgr.IsCheck(currData.data.list[i].id, "UIChildrenVideoList");
                isplayed[i - startIndex] =  currData.data.list[i].is_play=="1";
                psy_coins[i - startIndex] = currData.data.list[i].psy_coin;
            }
            item.UpdateItem(_imgs, _names, isnews, isplayed, psy_coins);
        }
    }

    /// <summary>
    /// Opens the search list for 0 or the recommend list for 1, both for the same cid; other values
    /// only play the sound.
    /// </summary>
    public void OnClickBTN(int idx)
    {
        LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
        if (idx == 0)
        {
            UIManager.OpenUI("UICommonSearchList", CommonSearchType.Video, "/api/0/video/list", cid);
        }
        else if (idx == 1)
        {
            UIManager.OpenUI("UIRecommendList", CommonSearchType.Video,"/api/0/video/bp/rec_select", cid);
        }
    }
    private void GetHttpVideos()
    {
        string url = getCurrUrl();
        int tab = getCurrToggle();
        // Until the user is logged in this retries once a second through Invoke, and the tab and
        // URL are read again on each try.
        if (UserInfo.IsLogin == false)
        {
            Invoke("GetHttpVideos", 1f);
            return;
        }
        LoadingPanel.Show(gameObject.name, true);
        HttpTask task = new HttpTask(url, (string text, bool succ) =>
        {
            LoadingPanel.Show(gameObject.name, false);
            if (succ)
            {
                VideoListMsg msg = JsonUtility.FromJson<VideoListMsg>(text);
                if (msg.status == 0)
                {
                    // Stored under the tab that was selected when the request was made.
                    listDatas[tab].Add(msg);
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
        task.AddValue("cat_type", "1");
         HttpMgr.AddTask(task);
    }

    private void scrollViewRefresh()
    {
        int index = getCurrToggle();
        // Skips the -1 from getCurrToggle. Rows are rounded up: 7 items give CeilToInt(7 / 3f) = 3
        // rows. Nothing is redrawn before the scroll view is initialized.
        if (index >= 0 && index < 2)
        {
            currData = listDatas[index];
            if (scrollView != null && scrollView.IsInitialized)
                scrollView.Refresh(Mathf.CeilToInt(currData.data.list.Count / (float)lineCount));
        }
    }

    /// <summary>
    /// Stores the balance string from a reply in UserInfo.Gold.
    /// </summary>
    private void UpdateGold(string _gold)
    {
        UserInfo.Gold = _gold;
    }
    public void OnCharge()
    {
        UIManager.OpenUI("UICharge", null);
    }

    /// <summary>
    /// Coroutine that waits one frame, starts full-screen playback of url on black with aspect fit,
    /// then after the end of a frame shows a confirm box.
    /// </summary>
    private IEnumerator PlayVideo(string url)
    {
        yield return null;

        Handheld.PlayFullScreenMovie(url, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);

        yield return new WaitForEndOfFrame();

        MessageBox.ShowConfirm("PlayVideo End", string.Empty);
    }

}
