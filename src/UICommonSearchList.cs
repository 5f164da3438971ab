/*
 * Runs a paged keyword search and shows the results as rows of three. OnEditEnd, whether typed or
 * reached from a history entry, clears everything and sends page 1 through SendSearchMsg. Further
 * pages come from the scroll view's pull callback set in _Start_. Every reply is appended to
 * commonSearchListMsg before the rows are redrawn. A tap runs OnItemClicked, then
 * RealOnItemClicked for the price check, then RealPlay, which calls PlayVideo or PlayARWord. These
 * ask the server for the item, mark it seen and played, take its price from the local balance, and
 * open it. url, currSearchType and currPN are shared by all these steps and reset on each open.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keyword search over videos or AR words, three results per row. Opened with one parameter, the
/// search type as an int (0 videos, 1 AR words), or with (CommonSearchType, url, cid) from the list
/// screens. A result is unlocked and played as on the video list or the AR word list.
/// </summary>
public class UICommonSearchList : UIBase
{
    /// <summary>
    /// Search URL per CommonSearchType when the opener gives none.
    /// </summary>
    private readonly static string[] URLS =
    {
        "/api/0/video/list",        //视频
        "/api/0/arw/list",          //AR单词
    };

    /// <summary>
    /// Results per row. The row count, the slice each row shows, and the index of a tapped result
    /// all use this value, so they must agree.
    /// </summary>
    private const int lineCount = 3;

    public ScrollViewLoopUse scrollView;
    public InputField inputField;
    public HistoryPanel historyPanel;

    /// <summary>
    /// Holds every page fetched for the current query; Clear and OnEditEnd empty it.
    /// </summary>
    CommonSearchListMsg commonSearchListMsg = new CommonSearchListMsg();
    CommonSearchType currSearchType;
    /// <summary>
    /// Set on open. Both the first search and every later page are posted to it.
    /// </summary>
    string url;

    /// <summary>
    /// Next page number; page 1 comes from the search itself, so paging starts at 2.
    /// </summary>
    private int currPN = 2;
    private string GetCurrPN()
    {
        return currPN.ToString();
    }
    private void AddCurrPN()
    {
        currPN++;
    }

    VideoPlayRequestMsg videoPlayRequestMsg;

    /// <summary>
    /// The row count rounds up. For example, 7 results give ceil(7 / 3.0) = 3 rows. Before the
    /// scroll view is initialized nothing happens here; its initialized callback calls this again.
    /// </summary>
    private void scrollViewRefresh()
    {
        if (scrollView != null && scrollView.IsInitialized)
        {
            scrollView.Refresh(Mathf.CeilToInt(commonSearchListMsg.data.list.Count / (float)lineCount));
        }
    }

    protected override void _Start_()
    {
        // A history entry fills the input and takes the same path as a finished edit.
        historyPanel.OnClick = delegate (string strQ)
        {
            inputField.text = strQ;
            OnEditEnd();
        };
        if (scrollView)
        {
            // Runs once the scroll view has built its row items. Every row is given the tap
            // handler, and the cast means every row must be a UIChildrenVideoListItem.
            scrollView.Initialize(OnUpdateItem, delegate ()
            {
                for (int i = 0; i < scrollView.Items.Length; i++)
                {
                    UIChildrenVideoListItem item = (UIChildrenVideoListItem)scrollView.Items[i];
                    item.onItemClicked = OnItemClicked;
                }
                scrollViewRefresh();
            });

            // The second callback fetches the next page on a pull. It does nothing when no user is
            // logged in or the input is empty.
            scrollView.SetHttpCallback(null,
                delegate ()
                {
                    if (!UserInfo.IsLogin)
                        return;

                    string q = inputField.text;
                    if (string.IsNullOrEmpty(q))
                        return;

                    LoadingPanelEx.Show(gameObject.name, true);
                    // A failed request, a nonzero status or an empty page leaves the list
                    // unchanged and only hides the loading panel.
                    var task = new HttpTask(url, delegate (string text, bool succ)
                    {
                        if (succ)
                        {
                            CommonSearchListMsg datas = JsonUtility.FromJson<CommonSearchListMsg>(text);
                            // An empty page leaves currPN as it is, so the same page is asked for
                            // again on the next pull.
                            if (datas.status == 0 && datas.data.list.Count != 0)
                            {
                                AddCurrPN();
                                commonSearchListMsg.Add(datas);
                                UpdateGold(datas.data.pay_balance);
                                scrollViewRefresh();
                            }
                        }
                        LoadingPanelEx.Show(gameObject.name, false);
                    });

                    CommonSearch_PMsg postJson = new CommonSearch_PMsg();
                    postJson.q = q;
                    // pn is the value before AddCurrPN, so the first pull asks for page 2 and the
                    // next one for page 3.
                    postJson.pn = GetCurrPN();
                    task.postJson = postJson;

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
        BlackPanel.Show(false);
        // The one-parameter form passes the type as an int, which unboxes to the enum as well.
        currSearchType = (CommonSearchType)openParams[0];
        if (openParams.Length > 1)
        {
            // The opener's URL replaces the default for this type.
            url = openParams[1].ToString();
        }
        else
        {
            url = URLS[(int)currSearchType];
        }
        // The history key joins the object name with the type name, so video and AR word searches
        // keep separate histories.
        historyPanel.LoadSelf(gameObject.name + currSearchType.ToString());

        // Clears the previous query's text, results and page counter so none carry over to this
        // opening.
        Clear();
    }

    protected override void _Close_()
    {

    }

    public void Clear()
    {
        if (!string.IsNullOrEmpty(inputField.text))
        {
            inputField.text = string.Empty;
        }

        currPN = 2;
        commonSearchListMsg.Clear();

        // Refresh(0) runs only once the scroll view has items.
        if (scrollView.Items != null && scrollView.Items.Length > 0)
        {
            scrollView.Refresh(0);
        }
    }

    /// <summary>
    /// A request is sent only when a user is logged in; otherwise a message is shown. A reply with
    /// a nonzero status changes nothing, and a failed request shows the returned text.
    /// </summary>
    void SendSearchMsg(string q = "", string pn = "1")
    {
        if (!UserInfo.IsLogin)
        {
            MessageBox.ShowOnlyText("您尚未登录");
            return;
        }

        LoadingPanelEx.Show(gameObject.name, true);
        var task = new HttpTask(url, delegate (string text, bool succ)
        {
            if (succ)
            {
                CommonSearchListMsg datas = JsonUtility.FromJson<CommonSearchListMsg>(text);
                if (datas.status == 0)
                {
                    // OnEditEnd has already emptied the list, so this adds page 1.
                    commonSearchListMsg.Add(datas);
                    UpdateGold(datas.data.pay_balance);
                    scrollViewRefresh();
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }

            LoadingPanelEx.Show(gameObject.name, false);
        });

        CommonSearch_PMsg postJson = new CommonSearch_PMsg();
        postJson.q = q;
        postJson.pn = pn;
        task.postJson = postJson;

        HttpMgr.AddTask(task);
    }

    public void OnEditChangeValue()
    {

    }

    public void OnEditEnd()
    {
        // A new query starts from page 1 with an empty list.
        currPN = 2;
        commonSearchListMsg.Clear();

        if (scrollView.Items != null && scrollView.Items.Length > 0)
        {
            scrollView.Refresh(0);
        }

        string q = inputField.text;

        if (!string.IsNullOrEmpty(q))
        {
            // Only non-empty queries are stored in the history and sent. An empty one just leaves
            // the list cleared.
            historyPanel.AddText(q);

            SendSearchMsg(q, "1");
        }
    }

    public void OnUpdateItem(ScrollViewLoopUseItemBase _item)
    {
        // Rows that are not UIChildrenVideoListItem are left as they are.
        UIChildrenVideoListItem item = _item as UIChildrenVideoListItem;
        if (item)
        {
            // Row n shows results 3n to 3n+2, cut at the end of the list.
            int startIndex = _item.RealIndex * lineCount;
            int endIndex = startIndex + lineCount;
            // The last row can hold fewer than three results. For example, with 7 results row 2
            // starts at 6, its end of 9 is cut to 7, and it gets one slot.
            endIndex = endIndex > commonSearchListMsg.data.list.Count ? commonSearchListMsg.data.list.Count : endIndex;
            string[] _imgs = new string[endIndex - startIndex];
            string[] _names = new string[endIndex - startIndex];
            bool[] isnews = new bool[endIndex - startIndex];
            bool[] isplayed = new bool[endIndex - startIndex];
            int[] psy_coins = new int[endIndex - startIndex];
            for (int i = startIndex; i < endIndex; ++i)
            {
                CommonSearchListMsg.DataItem dataitem = commonSearchListMsg.data.list[i];
                // The seen-mark keys "UIARWordList" and "UIChildrenVideoList" are the same ones
                // that PlayARWord and PlayVideo set after a play.
                if (currSearchType == CommonSearchType.ARWord)
                {
                    _imgs[i - startIndex] = dataitem.image_url;
                    _names[i - startIndex] = dataitem.arword_name;
                    isnews[i - startIndex] = UIDataMgr.IsCheck(dataitem.id, "UIARWordList");
                }
                else
                {
                    _imgs[i - startIndex] = dataitem.image_uri;
                    _names[i - startIndex] = dataitem.video_name;
                    isnews[i - startIndex] = UIDataMgr.IsCheck(dataitem.id, "UIChildrenVideoList");
                }
                // Only the string "1" counts as played; any other value counts as not played.
                isplayed[i - startIndex] = dataitem.is_play == "1";
                psy_coins[i - startIndex] = dataitem.psy_coin;
            }
            item.UpdateItem(_imgs, _names, isnews, isplayed, psy_coins);
        }
    }

    /// <summary>
    /// Videos check the network first, as the video list does; AR words go straight to the coin
    /// check, as the AR word list does.
    /// </summary>
    void OnItemClicked(int itemIndex, int realIndex)
    {
        LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
        if (currSearchType == CommonSearchType.ARWord)
        {
            RealOnItemClicked(itemIndex, realIndex);
        }
        else if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MessageBox.ShowConfirm("当前无网络", string.Empty);
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            // Only the "是" button goes on to RealOnItemClicked.
            MessageBox.ShowConfirmCancelEx("当前网络非WIFI，是否继续？", string.Empty, null,
                ps =>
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
        // Turns a row and slot back into a list index. For example, row 2, slot 1 gives 1 + 2 * 3
        // = 7.
        int index = itemIndex + realIndex * lineCount;
        // A price prompt appears only for an item not yet played that costs more than 0. Played or
        // free items go straight to RealPlay.
        CommonSearchListMsg.DataItem _dateitem = commonSearchListMsg.data.list[index];
        //未播放过 且 需要付费
        if (_dateitem.is_play != "1" && _dateitem.psy_coin > 0)
        {
            //余额不足
            if (UserInfo.Balance < _dateitem.psy_coin)
            {
                // When the balance is short, the only way on is to open UICharge; the item is not
                // played.
                MessageBox.ShowConfirmCancelEx("您没有足够的龙币", string.Empty, null,
                    ps =>
                    {
                        UIManager.OpenUI("UICharge", null);
                    }, null, "充值", "取消");
            }
            else
            {
                // The local balance is lowered only later, in PlayVideo or PlayARWord, after the
                // server answers with status 0.
                MessageBox.ShowConfirmCancel(string.Format("{0}龙币，确认购买？", _dateitem.psy_coin), string.Empty, null,
                    ps =>
                    {
                        RealPlay(index);
                    }, null);
            }
        }
        else
        {
            RealPlay(index);
        }
    }

    void RealPlay(int index)
    {
        if (currSearchType == CommonSearchType.ARWord)
        {
            PlayARWord(index);
        }
        else
        {
            PlayVideo(index);
        }
    }

    void PlayVideo(int index)
    {
        CommonSearchListMsg.DataItem _dateitem = commonSearchListMsg.data.list[index];

        videoPlayRequestMsg.status = 1;
        LoadingPanel.Show(gameObject.name, true);
        HttpTask task = new HttpTask("/api/0/video/app/get", (string text, bool succ) =>
        {
            // The loading panel hides after one second, whether or not the request succeeded.
            LoadingPanel.DelayHide(1f);
            if (succ)
            {
                videoPlayRequestMsg = JsonUtility.FromJson<VideoPlayRequestMsg>(text);
                if (videoPlayRequestMsg.status == 0)
                {
                    UIDataMgr.SetCheck(_dateitem.id, "UIChildrenVideoList", 1);

                    // is_play is set locally, so the price is taken only once. Later taps skip
                    // both the prompt and the deduction.
                    if (_dateitem.is_play != "1") //是新的
                    {
                        _dateitem.is_play = "1";
                        UserInfo.Balance -= _dateitem.psy_coin;
                        UpdateGold(UserInfo.Gold.ToString());
                    }
                    // Playback only starts if the screen is still shown when the reply arrives.
                    if (gameObject.activeSelf)
                    {
                        scrollViewRefresh();
                        BlackPanel.Show(true);
                        // The player gets the whole reply together with the video address.
                        LocalMediaPlayerLibary.Play(videoPlayRequestMsg.data.video_uri, videoPlayRequestMsg);
                    }
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
        });
        task.AddValue("id", _dateitem.id);
        HttpMgr.AddTask(task);
    }

    void PlayARWord(int index)
    {
        CommonSearchListMsg.DataItem _dateitem = commonSearchListMsg.data.list[index];

        LoadingPanel.Show(gameObject.name, true);
        HttpTask task = new HttpTask("/api/0/arw/app/get", (string text, bool succ) =>
        {
            // Here the loading panel hides at once, unlike the delayed hide in PlayVideo.
            LoadingPanel.Show(gameObject.name, false);
            if (succ)
            {
                ARWordsPlayRequestMsg msg = JsonUtility.FromJson<ARWordsPlayRequestMsg>(text);
                if (msg.status == 0)
                {
                    UIDataMgr.SetCheck(_dateitem.id, "UIARWordList", 1);
                    //角标处理
                    if (_dateitem.is_play != "1")
                    {
                        _dateitem.is_play = "1";
                        UserInfo.Balance -= _dateitem.psy_coin;
                        UpdateGold(UserInfo.Gold + "");
                    }
                    scrollViewRefresh();
                    // Unlike PlayVideo, this opens the AR module whether or not the screen is
                    // still shown.
                    UIManager.OpenUI("ARWordModule", new string[] { msg.data.arword_url, msg.data.image_url });
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
        });
        // The AR word request sends the id under "ar_id", while the video request uses "id".
        task.AddValue("ar_id", _dateitem.id);
        HttpMgr.AddTask(task);
    }

    private void UpdateGold(string _gold)
    {
        UserInfo.Gold = _gold;
    }
}
