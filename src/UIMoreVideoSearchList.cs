/*
 * A video search screen: the user types a query or picks a history entry, OnEditEnd clears the
 * results and requests page 1, and the scroll view's load-more callback posts later pages. Replies
 * are merged into moreVideoSearchListMsg, whose list the pooled UIMoreVideoSearchListItem rows
 * read by RealIndex. A row's first button plays and the other downloads, both going through a
 * network check and CheckVideo's price, balance and permission checks. Download progress is
 * written to UIMoreVideoList's static table, so rows on both screens can show it.
 */
using UnityEngine;
using UnityEngine.UI;

// 更多视频
public class UIMoreVideoSearchList : UIBase
{
    /// <summary>
    /// Used for every page; load-more sets POST explicitly, while SendSearchMsg leaves the task's
    /// method as created.
    /// </summary>
    const string url = "/api/1/video/app/more_search";
    public ScrollViewLoopUse scrollView;

    public InputField inputField;
    MoreVideoSearchListMsg moreVideoSearchListMsg = new MoreVideoSearchListMsg();

    /// <summary>
    /// Next page for load-more. It starts at 2 because SendSearchMsg fetches page 1, and it only
    /// advances after a non-empty page.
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

    /// <summary>
    /// Overwritten by the reply of each play or download request.
    /// </summary>
    VideoPlayRequestMsg videoPlayRequestMsg;

    public HistoryPanel historyPanel;

    private void scrollViewRefresh()
    {
        if (scrollView != null && scrollView.IsInitialized)
        {
            scrollView.Refresh(moreVideoSearchListMsg.data.list.Count);
        }
    }

    protected override void _Start_()
    {
        // Choosing a history entry works like finishing an edit with that text.
        historyPanel.OnClick = delegate (string strQ)
        {
            inputField.text = strQ;
            OnEditEnd();
        };
        if (scrollView)
        {
            scrollView.Initialize(delegate (ScrollViewLoopUseItemBase _item)
            {
                UIMoreVideoSearchListItem item = (UIMoreVideoSearchListItem)_item;
                if (item)
                {
                    item.UpdateItem(moreVideoSearchListMsg.data.list[_item.RealIndex]);
                }
            }, delegate ()
            {
                for (int i = 0; i < scrollView.Items.Length; i++)
                {
                    UIMoreVideoSearchListItem item = (UIMoreVideoSearchListItem)scrollView.Items[i];
                    item.onItemClicked = delegate (int itemIndex, int realIndex)
                    {
                        // itemIndex 0 means play; any other button index means download.
                        RequestVideo(realIndex, itemIndex == 0);
                    };
                }
            });

            // No page-1 callback is given; load-more needs a login and a non-empty query.
            scrollView.SetHttpCallback(null,
                delegate ()
                {
                    if (!UserInfo.IsLogin)
                        return;

                    // The query is read from the input field when the pull happens, not kept from
                    // the last search.
                    string q = inputField.text;
                    if (string.IsNullOrEmpty(q))
                        return;

                    LoadingPanelEx.Show(gameObject.name, true);

                    var task = new HttpTask(url, delegate (string text, bool succ)
                    {
                        if (succ)
                        {
                            MoreVideoSearchListMsg msg = JsonUtility.FromJson<MoreVideoSearchListMsg>(text);
                            if (msg.status == 0 && msg.data.list.Count != 0)
                            {
                                AddCurrPN();
                                moreVideoSearchListMsg.Add(msg);
                                scrollViewRefresh();
                            }
                        }
                        LoadingPanelEx.Show(gameObject.name, false);
                    });

                    task.Type = HttpType.POST;
                    task.AddValue("q", q);
                    task.AddValue("pn", GetCurrPN());

                    HttpMgr.AddTask(task);
                }
                );
        }
    }

    protected override void _Update_()
    {

    }

    /// <summary>
    /// Each open hides the black overlay, loads the history saved under this object's name, and
    /// empties the field and the results.
    /// </summary>
    protected override void _Open_()
    {
        BlackPanel.Show(false);
        historyPanel.LoadSelf(gameObject.name);

        Clear();
    }

    protected override void _Close_()
    {

    }
    
    /// <summary>
    /// Refresh(0) runs only once pooled items exist; the field is cleared only when it has text.
    /// </summary>
    public void Clear()
    {
        if (!string.IsNullOrEmpty(inputField.text))
        {
            inputField.text = string.Empty;
        }

        currPN = 2;
        moreVideoSearchListMsg.Clear();

        if (scrollView.Items != null && scrollView.Items.Length > 0)
        {
            scrollView.Refresh(0);
        }
    }
    /// <summary>
    /// Fetches page pn (default "1") for q and merges any status-0 reply, even an empty one; it
    /// never changes currPN, so callers reset it. When not logged in it only shows a message.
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
                MoreVideoSearchListMsg msg = JsonUtility.FromJson<MoreVideoSearchListMsg>(text);
                if (msg.status == 0)
                {
                    moreVideoSearchListMsg.Add(msg);
                    scrollViewRefresh();

                }

            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }

            LoadingPanelEx.Show(gameObject.name, false);
        });
        task.AddValue("pn", pn);
        task.AddValue("q", q);

        HttpMgr.AddTask(task);

    }

    public void OnEditChangeValue()
    {

    }

    /// <summary>
    /// Each finished edit restarts paging at 2 and clears the results; an empty query only clears
    /// and is not added to the history.
    /// </summary>
    public void OnEditEnd()
    {
        currPN = 2;
        moreVideoSearchListMsg.Clear();

        if (scrollView.Items != null && scrollView.Items.Length > 0)
        {
            scrollView.Refresh(0);
        }

        string q = inputField.text;

        if (!string.IsNullOrEmpty(q))
        {
            historyPanel.AddText(q);

            SendSearchMsg(q, "1");
        }
    }

    void RequestVideo(int realIndex, bool isplay)
    {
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
                    CheckVideo(realIndex, isplay);
                }, null, "是", "否");
        }
        else
        {
            CheckVideo(realIndex, isplay);
        }
    }

    /// <summary>
    /// Plays ask for payment only when is_play is not "1" and psy_coin is positive; downloads first
    /// need album permission, then ask for payment only when is_buydown is not "1" and down_coin is
    /// positive. A balance below the price offers UICharge instead.
    /// </summary>
    void CheckVideo(int realIndex, bool isplay)
    {
        MoreVideoSearchListMsg.DataItem dataitem = moreVideoSearchListMsg.data.list[realIndex];
        if (isplay)
        {
            if (dataitem.is_play != "1" && dataitem.psy_coin > 0)
            {
                if (UserInfo.Balance < dataitem.psy_coin)
                {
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
                        PlayVideo(realIndex);
                    }, null);
                }
            }
            else
            {
                PlayVideo(realIndex);
            }
            return;
        }

        if (!Utility.GUFunc.CheckPermission("album"))
        {
            if (Application.platform == RuntimePlatform.Android)
                MessageBox.ShowConfirm("请在应用权限管理中，允许蛋计划访问你的手机相册", string.Empty, null, null, "我知道了");
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                MessageBox.ShowConfirm("请在iPhone的“设置－隐私－照片”选项中，允许蛋计划访问你的手机相册", string.Empty, null, null, "我知道了");

            return;
        }

        if (dataitem.is_buydown != "1" && dataitem.down_coin > 0)
        {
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
                    DownLoadVideo(realIndex);
                }, null);
            }
        }
        else
        {
            DownLoadVideo(realIndex);
        }
    }
    /// <summary>
    /// On status 0 the id is recorded under the "UIMoreVideoList" key, so the newimgs state is
    /// shared with the main list, and is_play is set locally; UserInfo.Balance is not changed here.
    /// The player only opens if this GameObject is still active when the reply arrives.
    /// </summary>
    void PlayVideo(int realIndex)
    {
        MoreVideoSearchListMsg.DataItem _dateitem = moreVideoSearchListMsg.data.list[realIndex];

        videoPlayRequestMsg.status = 1;
        LoadingPanel.Show(gameObject.name, true);
        var task = new HttpTask("/api/0/video/app/get", delegate (string text, bool succ)
        {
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
                        scrollViewRefresh();
                    }

                    if(this.gameObject.activeSelf)
                    {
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

        task.AddValue("id", _dateitem.id);

        HttpMgr.AddTask(task);
    }
    /// <summary>
    /// On status 0 it sets is_buydown locally without changing the balance and queues the media
    /// download, sending progress to UIMoreVideoList.SetPro under the item id. A false result from
    /// MediaDownloadMgr.AddTask shows another message instead of the start notice.
    /// </summary>
    void DownLoadVideo(int realIndex)
    {
        MoreVideoSearchListMsg.DataItem _dateitem = moreVideoSearchListMsg.data.list[realIndex];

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
                    }

                    scrollViewRefresh();

                    if (MediaDownloadMgr.AddTask(new MDLTask(MediaType.VideoEx, videoPlayRequestMsg.data.video_uri, delegate (string textdl)
                    {
                        // Only the "succ" result produces the finished notice.
                        if (textdl == "succ")
                        {
                            MessageBox.ShowOnlyText(string.Format("视频《{0}》已下载", _dateitem.video_name));
                        }
                    })
                    {
                        OnProgress = delegate (float pro)
                        {
                            UIMoreVideoList.SetPro(_dateitem.id, pro);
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

        task.AddValue("id", _dateitem.id);

        HttpMgr.AddTask(task);
    }

}
