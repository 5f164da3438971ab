/*
 * Lists news in two toggle tabs: index 0 is the school feed and index 1 is the all feed. Each tab
 * has its own accumulated list and its own next page number. Opening clears both lists and selects
 * tab 1, loading page 1 directly if it is already on. The looping scroll view calls back to reload
 * page 1, to append the next page and to bind rows by their real index. Clicking a row opens a
 * detail page, a video list or an AR word list. In the all tab, videos and AR words first pass
 * network and coin checks, and a successful play request marks the item played and deducts its
 * price from the balance.
 */
using UnityEngine;

public class UINewsList : UIBase
{
    /// <summary>
    /// Indexed by tab. getCurrUrl uses index 0 when no toggle is on.
    /// </summary>
    private static string[] URLS = { "/api/0/message/app/school", "/api/0/message/app/all" };

    public ScrollViewLoopUse scrollView;
    public UnityEngine.UI.Toggle[] toggles;

    private NewsListMsg newsListMsgAll = new NewsListMsg();
    private NewsListMsg newsListMsgSchool = new NewsListMsg();
    /// <summary>
    /// Next page number to request for each tab. It starts at 2 because the page-1 paths load the
    /// first page and reset it to 2.
    /// </summary>
    private int[] currPNs = { 2, 2 };
    /// <summary>
    /// The first selection plays no click sound. The flag is never set back to true, so only the
    /// panel's first selection is silent.
    /// </summary>
    private bool isFirstSelect = true;

    private VideoPlayRequestMsg videoPlayRequestMsg;

    private const float X1 = 0f;
    private const float X2 = 127f;

    #region UnityFuns
    protected override void _Start_()
    {
        if (scrollView)
        {
            // UpdateByType only refreshes once IsInitialized is true, so calls made earlier do
            // nothing.
            scrollView.Initialize(OnUpdateItem, OnInitialized);
            // The first delegate requests page 1 and replaces the tab's list. The second requests
            // the tab's next page and appends it.
            scrollView.SetHttpCallback(/*setAdd*/
            delegate
            {
                if (!UserInfo.IsLogin)
                {
                    return;
                }
                LoadingPanelEx.Show(gameObject.name, true);
                // The tab is captured before sending, so the reply fills the tab that asked even
                // if the user has switched since.
                int currToggleIdx = getCurrToggle();
                HttpTask task = new HttpTask(getCurrUrl(), delegate (string text, bool succ)
                {
                    if (succ)
                    {
                        NewsListMsg msg = JsonUtility.FromJson<NewsListMsg>(text);
                        if (msg.status == 0)
                        {
                            // Page 1 replaces the tab's list, and its page counter starts again.
                            if (currToggleIdx == 0)
                            {
                                newsListMsgSchool.Clear();
                                newsListMsgSchool.Add(msg);
                                currPNs[0] = 2;
                            }
                            else if (currToggleIdx == 1)
                            {
                                newsListMsgAll.Clear();
                                newsListMsgAll.Add(msg);
                                currPNs[1] = 2;
                            }
                            UpdateByType();
                        }
                    }
                    LoadingPanelEx.Show(gameObject.name, false);
                });
                task.AddValue("pn", "1");
                HttpMgr.AddTask(task);
            }
            , /*setAddMin*/
            delegate
            {
                if (!UserInfo.IsLogin)
                {
                    return;
                }
                LoadingPanelEx.Show(gameObject.name, true);
                int currToggleIdx = getCurrToggle();
                HttpTask task = new HttpTask(getCurrUrl(), delegate (string text, bool succ)
                {
                    if (succ)
                    {
                        NewsListMsg msg = JsonUtility.FromJson<NewsListMsg>(text);
                        // An empty page leaves the counter as it is, so the same page is asked for
                        // again. For example, if page 3 comes back empty, the next load asks for 3
                        // again.
                        if (msg.status == 0 && msg.data.Count != 0)
                        {
                            // The counter moves on only after a non-empty page arrives: receiving
                            // page 2 sets it to 3.
                            AddCurrPN(currToggleIdx);
                            if (currToggleIdx == 0)
                            {
                                newsListMsgSchool.Add(msg);
                            }
                            else if (currToggleIdx == 1)
                            {
                                newsListMsgAll.Add(msg);
                            }
                            UpdateByType();
                        }
                        else
                        {
                         
                        }
                    }
                    LoadingPanelEx.Show(gameObject.name, false);
                });
                // GetCurrPN reads the tab that is selected at send time.
                task.AddValue("pn", GetCurrPN());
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
        Clear();

        
        // Both toggles are visible only for school accounts; tab 1 is selected below either way.
        toggles[0].gameObject.SetActive(UserInfo.IsSchoolAccount);
        toggles[1].gameObject.SetActive(UserInfo.IsSchoolAccount);

        // Turning tab 0 off makes getCurrToggle resolve to 1. If tab 1 is already on, the list is
        // loaded here; otherwise this method only switches the toggle on and sends no request.
        toggles[0].isOn = false;
        if (toggles[1].isOn)
        {
            GetHttpMsgs();
        }
        else
        {
           toggles[1].isOn = true;
        }
    }

    protected override void _Close_()
    {

    }
    #endregion
    private void Clear()
    {
        // Both page counters are reset and both lists emptied, and the view is redrawn empty.
        currPNs = new int[] { 2, 2 };
        newsListMsgSchool.Clear();
        newsListMsgAll.Clear();
        UpdateByType();
    }

    private void OnInitialized()
    {
        // A handler is attached to each pooled row. realIndex is looked up in the current tab's
        // list at click time.
        for(int i=0;i<scrollView.Items.Length;i++)
        {
            scrollView.Items[i].onItemClicked =
            delegate (int wrapIndex, int realIndex)
            {
                LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
                int currToggle = getCurrToggle();
                NewsListMsg.DataItem dataitem = null;
                // In the school tab, VIDEO_1 opens the children video list and AR_WORD the AR word
                // list, each with cid and "1"; any other type opens the full article.
                if (currToggle == 0)
                {
                    dataitem = newsListMsgSchool.data[realIndex];
                    if (dataitem.type == "VIDEO_1")
                    {
                        UIManager.OpenUI("UIChildrenVideoList", dataitem.cid, "1");
                    }
                    else if(dataitem.type == "AR_WORD")
                    {
                        UIManager.OpenUI("UIARWordsList", dataitem.cid, "1");
                    }
                    else
                    {
                        UIManager.OpenUI("UINewsFullInfo", dataitem.id);
                    }
                }
                else if(currToggle == 1)
                {
                    // In the all tab, VIDEO_1 to VIDEO_3 and AR_WORD go through the paid play
                    // flow; any other type opens the full article.
                    dataitem = newsListMsgAll.data[realIndex];
                    if (dataitem.type == "VIDEO_1" || dataitem.type == "VIDEO_2" || dataitem.type == "VIDEO_3")
                    {
                        PlayVideo(realIndex);
                    }
                    else if (dataitem.type == "AR_WORD")
                    {
                        PlayARWord(realIndex);
                    }
                    else
                    {
                         UIManager.OpenUI("UINewsFullInfo", dataitem.id);
                    }
                }
                // The row is marked read as soon as it is clicked, before any purchase or playback
                // finishes, and the redraw hides its unread marker.
                if (dataitem != null)
                {
                    UIDataMgr.SetCheck(dataitem.id, "UINewsList", 1);
                    UpdateByType();
                }
            };
        }
        UpdateByType();
    }

    private void OnUpdateItem(ScrollViewLoopUseItemBase _item)
    {
        UINewsListItem item = (UINewsListItem)_item;
        if (item)
        {
            int currToggle = getCurrToggle();
            if (currToggle == 0)
            {
                NewsListMsg.DataItem dataitem = newsListMsgSchool.data[item.RealIndex];
                // School rows pass has_coin false and psy_coin -1, so they always show the view
                // label.
                item.UpdateItem(dataitem.title, dataitem.content, dataitem.create_date, 
                    dataitem.ImageUrl, IsCheck(dataitem.id), false, false, -1);
            }
            else if(currToggle == 1)
            {
                NewsListMsg.DataItem dataitem = newsListMsgAll.data[item.RealIndex];
                // Coin and play state are shown only for video and AR word types.
                item.UpdateItem(dataitem.title, dataitem.content, dataitem.create_date,
                    dataitem.ImageUrl, IsCheck(dataitem.id),
                    dataitem.type == "VIDEO_1" || dataitem.type == "VIDEO_2" 
                    || dataitem.type == "VIDEO_3" || dataitem.type == "AR_WORD", 
                    dataitem.is_play == "1", dataitem.psy_coin);
            }
        }
    }

    private string GetCurrPN()
    {
        int currToggle = getCurrToggle();
        // With no tab selected, page "1" is sent.
        if (currToggle >= 0)
        {
            return currPNs[currToggle].ToString();
        }
        return "1";
    }

    private void AddCurrPN(int currToggle)
    {
        // A negative index, meaning no tab is selected, changes nothing.
        if (currToggle>=0)
        {
            currPNs[currToggle] += 1;
        }
    }

    public void OnChangeValue0()
    {
        if (toggles[0].isOn)
        {
            if(!this.isFirstSelect)
            {
                LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
            }
            this.isFirstSelect = false;
            UpdateByType();
            GetHttpMsgs();
        }
    }

    public void OnChangeValue1()
    {
        if (toggles[1].isOn)
        {
            if (!this.isFirstSelect)
            {
                LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
            }
            this.isFirstSelect = false;
            UpdateByType();
            GetHttpMsgs();
        }
    }

    private int getCurrToggle()
    {
        // When both toggles are on, tab 1 wins; otherwise the first toggle that is on is used, and
        // -1 is returned when none is on.
        if (toggles[0].isOn && toggles[1].isOn)
        {
            return 1;
        }
        for (int i = 0; i < toggles.Length; i++)
        {
            if (toggles[i].isOn)
            {
                return i;
            }
        }
        return -1;
    }

    private string getCurrUrl()
    {
        int currToggle = getCurrToggle();
        if(currToggle<0)
        {
            currToggle = 0;
        }
        return URLS[currToggle];
    }

    private void UpdateByType()
    {
        int currToggle = getCurrToggle();
        // The scroll view is resized to the current tab's list count. With no tab selected, or
        // before the view is initialized, nothing happens.
        if (scrollView != null && scrollView.IsInitialized)
        {
            if (currToggle == 0)
            {
                scrollView.Refresh(newsListMsgSchool.data.Count);
            }
            else if (currToggle == 1)
            {
                scrollView.Refresh(newsListMsgAll.data.Count);
            }
        }
    }

    private void GetHttpMsgs()
    {
		if (!UserInfo.IsLogin)
        {
            this.Invoke("GetHttpMsgs", 1f);
            return;
        }
        LoadingPanel.Show(gameObject.name, true);
        // Captured before sending for the same reason as in the scroll callbacks.
        int currToggleIdx = getCurrToggle();
        HttpTask task = new HttpTask(getCurrUrl(), delegate (string text, bool succ)
        {
            LoadingPanel.Show(gameObject.name, false);
            if (succ)
            {
                NewsListMsg msg = JsonUtility.FromJson<NewsListMsg>(text);
                if (msg.status == 0)
                {
                    // Page 1 replaces the tab's list, and its page counter starts again.
                    if(currToggleIdx ==0)
                    {
                        newsListMsgSchool.Clear();
                        newsListMsgSchool.Add(msg);
                        currPNs[0] = 2;
                    }
                    else if(currToggleIdx == 1)
                    {
                        newsListMsgAll.Clear();
                        newsListMsgAll.Add(msg);
                        currPNs[1] = 2;
                    }
                    UpdateByType();
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
        });
        task.AddValue("pn", "1");
        HttpMgr.AddTask(task);
    }

    private bool IsCheck(string _id)
    {
        // Any non-zero stored check value counts as read.
        return !(UIDataMgr.GetCheck(_id, "UINewsList") == 0);
    }

    private void PlayVideo(int realIndex)
    {
        // With no network only a notice is shown; on carrier data the user is asked first;
        // otherwise the flow goes straight to the coin check.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MessageBox.ShowConfirm("当前无网络");
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            MessageBox.ShowConfirmCancelEx("当前网络非WIFI，是否继续？", string.Empty, null,
                delegate (object[] ps)
                {
                    CheckPlayVideo(realIndex);
                }, null, "是", "否");
        }
        else
        {
            CheckPlayVideo(realIndex);
        }
    }

    private void CheckPlayVideo(int realIndex)
    {
        NewsListMsg.DataItem dataitem = newsListMsgAll.data[realIndex];
        // An item already played or with a price of 0 or less plays directly. If the balance is
        // below the price, the charge page is offered; otherwise a purchase confirmation is shown.
        // For example, at price 5 a balance of 3 gets the charge prompt and a balance of 8 gets
        // the confirmation.
        if (dataitem.is_play == "1" || dataitem.psy_coin <= 0)
        {
            RealPlayVideo(realIndex);
        }
        else if(UserInfo.Balance<dataitem.psy_coin)
        {
            MessageBox.ShowConfirmCancelEx("您没有足够的龙币", string.Empty, null,
            delegate (object[] ps)
            {
                UIManager.OpenUI("UICharge", null);
            }, null, "充值", "取消");
        }
        else
        {
            MessageBox.ShowConfirmCancel(string.Format("{0}龙币，确认购买？", dataitem.psy_coin), string.Empty, null,
                delegate (object[] ps)
                {
                    RealPlayVideo(realIndex);
                });
        }
    }

    private void RealPlayVideo(int realIndex)
    { 
        NewsListMsg.DataItem dataitem = newsListMsgAll.data[realIndex];
        // The status is set to 1 before the request so that a stale success is not taken as
        // current; videoPlayRequestMsg is a struct, so it is never null.
        videoPlayRequestMsg.status = 1;
        LoadingPanel.Show(gameObject.name, true);
        HttpTask task = new HttpTask("/api/0/video/app/get", delegate (string text, bool succ)
        {
            // In every reply case the loading panel is hidden after a one-second delay.
            LoadingPanel.DelayHide(1f);
            if (succ)
            {
                videoPlayRequestMsg = JsonUtility.FromJson<VideoPlayRequestMsg>(text);
                if (videoPlayRequestMsg.status == 0)
                {
                    // The video is marked checked under "UIChildrenVideoList", keyed by its target
                    // id.
                    UIDataMgr.SetCheck(dataitem.target, "UIChildrenVideoList", 1);
                    // The price is taken off once, on the first successful play; is_play "1" then
                    // skips the price on later plays. For example, a balance of 10 and a price of
                    // 4 leave 6.
                    if (dataitem.is_play!="1")
                    {
                        dataitem.is_play = "1";
                        UserInfo.Balance -= dataitem.psy_coin;
                        UserInfo.Gold = UserInfo.Gold.ToString();
                    }
                    // If the panel closed while the request was pending, the marking and deduction
                    // still happen but no playback starts.
                    if (gameObject.activeSelf)
                    {
                        UpdateByType();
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
        task.AddValue("id", dataitem.target);
        HttpMgr.AddTask(task);
    }


    private void PlayARWord(int realIndex)
    {
        // AR words only check for a missing network; there is no carrier-data prompt.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MessageBox.ShowConfirm("当前无网络");
        }
        else
        {
            CheckPlayARWord(realIndex);
        }
    }

    private void CheckPlayARWord(int realIndex)
    {
        NewsListMsg.DataItem dataitem = newsListMsgAll.data[realIndex];
        if (dataitem.is_play == "1" || dataitem.psy_coin <= 0)
        {
            RealPlayARWord(realIndex);
        }
        else if (UserInfo.Balance < dataitem.psy_coin)
        {
            MessageBox.ShowConfirmCancelEx("您没有足够的龙币", string.Empty, null,
            delegate (object[] ps)
            {
                UIManager.OpenUI("UICharge", null);
            }, null, "充值", "取消");
        }
        else
        {
            MessageBox.ShowConfirmCancel(string.Format("{0}龙币，确认购买？", dataitem.psy_coin), string.Empty, null,
                delegate (object[] ps)
                {
                    RealPlayARWord(realIndex);
                });
        }
    }

    private void RealPlayARWord(int realIndex)
    {
        NewsListMsg.DataItem dataitem = newsListMsgAll.data[realIndex];
        LoadingPanel.Show(gameObject.name, true);
        HttpTask task = new HttpTask("/api/0/arw/app/get", delegate (string text, bool succ)
        {
            LoadingPanel.Show(gameObject.name, false);
            if (succ)
            {
                ARWordsPlayRequestMsg arwordsPlayRequestMsg = JsonUtility.FromJson<ARWordsPlayRequestMsg>(text);
                if (arwordsPlayRequestMsg.status == 0)
                {
                    // The AR word is marked checked under "UIARWordList", keyed by its target id.
                    UIDataMgr.SetCheck(dataitem.target, "UIARWordList", 1);
                    if (dataitem.is_play != "1")
                    {
                        dataitem.is_play = "1";
                        UserInfo.Balance -= dataitem.psy_coin;
                        UserInfo.Gold = UserInfo.Gold.ToString();                       
                    }
                    UpdateByType();
                    // Unlike video, the AR module opens whether or not the panel is still active.
                    UIManager.OpenUI("ARWordModule", arwordsPlayRequestMsg.data.arword_url, arwordsPlayRequestMsg.data.image_url);                 
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
        });
        // AR sends the item's target as "ar_id", where video sends it as "id".
        task.AddValue("ar_id", dataitem.target);
        HttpMgr.AddTask(task);
    }
}
