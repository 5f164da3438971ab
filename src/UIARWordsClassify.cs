/*
 * Shows a list of word categories in a recycling scroll view and loads them over HTTP. Opening
 * clears the stored data and requests it. Both the request callback and the scroll view's
 * initialized callback call scrollViewRefresh, so the list appears whichever of the two finishes
 * last. Pulling the list past its start requests the categories again and passes the result to
 * saveData.Add. Clicking an item marks its category as seen and opens the word list for it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class UIARWordsClassify : UIBase
{
    public ScrollViewLoopUse scrollView;
    ARWordsClassifyMsg saveData = new ARWordsClassifyMsg();
    public List<Sprite> lsSprites = new List<Sprite>();

    protected override void _Start_()
    {
        if (scrollView)
        {
            scrollView.Initialize(
                // 所有Item显示的内容
                (ScrollViewLoopUseItemBase _item) =>
                {
                    //客户端初始化数据
                    UIARWordsClassifyItem item = _item as UIARWordsClassifyItem;
                    if (item)
                    {
                        // The slot's current RealIndex selects the entry, so a recycled slot shows
                        // whichever entry it now stands for.
                        ARWordsClassifyMsg.DataItem d = saveData.data[_item.RealIndex];
                        item.UpdateItem(d.image_url, UIMain.GetARWordClassifyNewByCid(d.id));
                    }
                },
            //Item初始化
            () =>
                {
                    for (int i = 0; i < scrollView.Items.Length; ++i)
                    {
                        var item = scrollView.Items[i] as UIARWordsClassifyItem;
                        // Reads item.RealIndex at click time instead of capturing an index, so the
                        // handler matches the slot's current entry after recycling.
                        item.onItemClicked =(int wrapIndex, int realIndex) =>
                        {
                            LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
                            ARWordsClassifyMsg.DataItem d = saveData.data[item.RealIndex];
                            UIMain.SetARWordClassifyNewByCid(d.id);
                            UIManager.OpenUI("UIARWordsList", d.id);
                        };
                    }
                    // Shows data that arrived before the pool was ready.
                    scrollViewRefresh();
                });
            scrollView.SetHttpCallback(
                 () =>
                 {
                     // The pull-to-reload request is skipped when not logged in; unlike
                     // GetHttpMsgs, it does not retry.
                     if (!UserInfo.IsLogin)
                         return;
                     LoadingPanelEx.Show(gameObject.name, true);
                     HttpTask task = new HttpTask("/api/0/arw/cats",
                         (string text, bool succ) =>
                         {
                             if (succ)
                             {
                                 ARWordsClassifyMsg tempMsg = JsonUtility.FromJson<ARWordsClassifyMsg>(text);
                                 if (tempMsg.status == 0)
                                 {
                                     saveData.Add(tempMsg);
                                     scrollViewRefresh();
                                 }
                             }

                             // The loading panel is hidden whatever the result; a failed reload
                             // shows no message.
                             LoadingPanelEx.Show(gameObject.name, false);
                         });
                     HttpMgr.AddTask(task);
                 }, null);
        }
    }

    protected override void _Update_()
    {
    }

    protected override void _Open_()
    {
        // 播放背景音
        LocalAudioPlayer.PlayBG(2, 0.15f);

        saveData.Clear();
        GetHttpMsgs();
        // Refreshes at once with the cleared data, hiding old entries until the response arrives.
        scrollViewRefresh();
    }

    void scrollViewRefresh()
    {
        // Skipped until the pool exists; the initialized callback calls this again at that point.
        if (scrollView != null && scrollView.IsInitialized)
        {
            scrollView.Refresh(saveData.data.Count);
        }
    }

    protected override void _Close_()
    {
    }

    void GetHttpMsgs()
    {
        if (ShowIsGettingFristMsgEx("/api/0/arw/cats"))
            return;

        if (!UserInfo.IsLogin)
        {
            // Retries every second until logged in.
            Invoke("GetHttpMsgs", 1f);
            return;
        }

        LoadingPanelEx.Show(gameObject.name, true);
        HttpTask task = new HttpTask("/api/0/arw/cats",
            (string text, bool succ) =>
            {
                if (succ)
                {
                    ARWordsClassifyMsg tempMsg = JsonUtility.FromJson<ARWordsClassifyMsg>(text);
                    if (tempMsg.status == 0)
                    {
                        saveData.Add(tempMsg);
                        scrollViewRefresh();
                    }
                }
                else
                {
                    MessageBox.ShowOnlyText(text);
                }

                LoadingPanelEx.Show(gameObject.name, false);
            });
        HttpMgr.AddTask(task);
    }

    #region UI Button

    //记录
    public void OnRecord()
    {
        UIManager.OpenUI("UICommonRecord", "ARWordRecord");
    }

    //搜索
    public void OnSearch()
    {
        UIManager.OpenUI("UICommonSearchList", 1);
    }

    #endregion
}
