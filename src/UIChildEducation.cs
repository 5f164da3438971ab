/*
 * Shows a searchable, paged list of child-education articles and opens a tapped article's link in
 * a web view. saveData collects the replies, currPN holds the last page loaded, and the scroll
 * view reads saveData.data by RealIndex. Pulling the list reloads page 1 or asks for the next
 * page, using the text in the input field. Opening the panel clears the data and, once logged in,
 * loads page 1 with an empty title; finishing an edit clears the data and searches for the typed
 * text. Tapping an article marks it read, which hides its new badge, and reports a view to the
 * server.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIChildEducation : UIBase
{

    private const string URL = "/api/1/childMessage/app/list";
    public ScrollViewLoopUse scrollView;
    public InputField inputField;
    public HistoryPanel historyPanel;

    #region 数据部分

    ChildEducationMsg saveData = new ChildEducationMsg();
    /// <summary>
    /// 当前请求的页数
    /// </summary>
    int currPN = 1;
    #endregion



    /// <summary>
    /// Page counter and data are reset before searching so results of an older query are not mixed
    /// in; the list is emptied at once instead of waiting for the reply.
    /// </summary>
    public void OnEditEnd()
    {
        currPN = 1;

        saveData.Clear();
        if (scrollView.Items != null && scrollView.Items.Length > 0)
        {
            scrollView.Refresh(0);
        }

        string q = inputField.text;
        historyPanel.AddText(q);
        SendSearchMsg(q , "1");
    }

    /// <summary>
    /// The loading panel is hidden on every reply path; a non-zero status leaves the list as it is.
    /// </summary>
    void SendSearchMsg(string q = "", string pn = "1")
    {
        LoadingPanelEx.Show(gameObject.name, true);
        HttpTask task = new HttpTask(URL, (text, succ) =>
        {
            if (succ)
            {
                ChildEducationMsg msg = JsonUtility.FromJson<ChildEducationMsg>(text);
                if (msg.status == 0)
                {
                    saveData.Add(msg);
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
        task.AddValue("title", q);
        HttpMgr.AddTask(task);
    }

    protected override void _Start_()
    {
        // Picking a history entry runs the same path as finishing an edit, so the text is passed
        // to historyPanel.AddText again.
        historyPanel.OnClick = (strQ) => 
        {
            inputField.text = strQ;
            OnEditEnd();
        };

        if(scrollView)
        {
            // Once the pooled items exist, each gets the click handler and the list is drawn from
            // any data already received.
            scrollView.Initialize(OnUpdateItem, () =>
            {
                for(int i = 0; i < scrollView.Items.Length; i++)
                {
                    UIChildEducationItem item = scrollView.Items[i] as UIChildEducationItem;
                    item.onItemClicked = OnItemClicked;
                }
                scrollViewRefresh();
            });

            // First callback reloads page 1 and merges it into saveData by id, so items already
            // held are updated, not repeated.
            scrollView.SetHttpCallback(() =>
            {
                //请求更新 Item
                LoadingPanelEx.Show(gameObject.name, true);
                HttpTask task = new HttpTask(URL, (text, succ) =>
                {
                    LoadingPanelEx.Show(gameObject.name, false);
                    if (succ)
                    {
                        ChildEducationMsg msg = JsonUtility.FromJson<ChildEducationMsg>(text);
                        if (msg.status == 0)
                        {
                            saveData.Add(msg);
                            scrollViewRefresh();
                        }
                    }
                });
                task.AddValue("pn", "1");
                task.AddValue("title", inputField.text);
                HttpMgr.AddTask(task);
            }, () =>
            {
                //请求更新 Item
                LoadingPanelEx.Show(gameObject.name, true);
                HttpTask task = new HttpTask(URL, (text, succ) =>
                {
                    LoadingPanelEx.Show(gameObject.name, false);
                    if (succ)
                    {
                        ChildEducationMsg msg = JsonUtility.FromJson<ChildEducationMsg>(text);
                        // An empty page leaves currPN unchanged, so the next pull asks for the
                        // same page again.
                        if (msg.status == 0 && msg.data.Count != 0)
                        {
                            currPN += 1;
                            saveData.Add(msg);
                            scrollViewRefresh();
                        }
                    }
                });
                // Requests the page after currPN, the last page loaded; currPN goes up by one only
                // when the reply has items.
                task.AddValue("pn", (currPN + 1).ToString());
                task.AddValue("title", inputField.text);
                HttpMgr.AddTask(task);
            });
        }
    }

    protected override void _Update_()
    {
    }

    protected override void _Open_()
    {        
        historyPanel.LoadSelf(gameObject.name);

        LocalAudioPlayer.PlayBG(1, 0.3f);

        currPN = 1;
        saveData.Clear();
        GetHttpMsgs();
        // Draws the emptied list now; the reply redraws it when it arrives.
        scrollViewRefresh();
    }

    void scrollViewRefresh()
    {
        if (scrollView != null && scrollView.IsInitialized)
        {
            scrollView.Refresh(saveData.data.Count);
        }
    }

    protected override void _Close_()
    {
        // Stops a pending login retry so a closed panel does not keep requesting.
        CancelInvoke("GetHttpMsgs");
    }

    //请求数据
    void GetHttpMsgs()
    {
        // Retries every second until login; closing stops it, and each open starts it again.
        if (UserInfo.IsLogin == false)
        {
            Invoke("GetHttpMsgs", 1f);
            return;
        }
        LoadingPanel.Show(gameObject.name, true);
        HttpTask task = new HttpTask(URL, (text, succ) =>
        {
            LoadingPanel.Show(gameObject.name, false);
            if (succ)
            {
                ChildEducationMsg msg = JsonUtility.FromJson<ChildEducationMsg>(text);
                if (msg.status == 0)
                {
                    saveData.Add(msg);
                    scrollViewRefresh();
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
        });
        task.AddValue("pn", "1");
        task.AddValue("title", string.Empty);
        HttpMgr.AddTask(task);
    }

    public void OnUpdateItem(ScrollViewLoopUseItemBase _item)
    {
        UIChildEducationItem item = _item as UIChildEducationItem;
        if (item && saveData.data != null)
        {
            int realIndex = item.RealIndex;

            ChildEducationMsg.DataItem data = saveData.data[realIndex];

            // The new badge shows while the stored check for this id under "UIChildEducation" is
            // 0; OnItemClicked sets it to 1.
            item.UpdateItem(
                data.title,
                data.createDate,
                data.summary,
                data.imageUri,
                UIDataMgr.GetCheck(data.id, "UIChildEducation") == 0
                );
        }
    }

    /// <summary>
    /// 当视频被点击后
    /// </summary>
    /// <param name="itemIndex"></param>
    /// <param name="realIndex"></param>
    private void OnItemClicked(int itemIndex, int realIndex)
    {
        LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
        ChildEducationMsg.DataItem data = saveData.data[realIndex];

        UIDataMgr.SetCheck(data.id, "UIChildEducation", 1);

        // The view is reported before the link is checked, so links that are not opened are
        // counted too.
        addUpBrowseCount(data.id);
        // Any link containing "http" anywhere is opened; others only show an error.
        if (data.link.Contains("http"))
        {
           Utility.GUFunc.OpenWebView(data.link,"蛋计划");
        }
        else
        {
            MessageBox.ShowOnlyText("错误的链接地址：" + data.link);
        }
        // Redraws so the tapped row loses its new badge.
        scrollViewRefresh();
    }

    public void OnRecord()
    {
        UIManager.OpenUI("UICommonRecord", "ChildrenVideoRecord1");
    }

    void addUpBrowseCount(string id)
    {
        // The reply content is not used; success and failure both end with no visible effect.
        HttpTask task = new HttpTask("/api/1/childMessage/app/addUpBrowseCount",
            (text, succ) =>
            {
                if (succ)
                {
                    HttpMsgNormal msg = JsonUtility.FromJson<HttpMsgNormal>(text);
                    if (msg.status == 0)
                    {
                    }
                }
            });
        task.AddValue("id" , id);
        HttpMgr.AddTask(task);
    }
}
