/*
 * Shows a list of video categories and opens the video list for a tapped category. Opening the
 * panel clears saveData, requests categories with cat_type 1 and draws the empty list until the
 * reply arrives. Pulling the list sends the same request again; there is no next-page loader. Each
 * row shows the category image and a new badge looked up in UIMain by category id, and tapping the
 * category clears that badge.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChildrenVideoClassify : UIBase
{
    private const string URL = "/api/0/video/app/cate_list";

    public ScrollViewLoopUse scrollView;
    VideoClassifyMsg saveData = new VideoClassifyMsg();

    protected override void _Start_()
    {
        if (scrollView)
        {
            scrollView.Initialize(OnUpdateItem, () =>
            {
                for (int i = 0; i < scrollView.Items.Length; i++)
                {
                    UIChildrenVideoClassifyItem item = scrollView.Items[i] as UIChildrenVideoClassifyItem;
                    item.onItemClicked = OnItemClicked;
                }
                scrollViewRefresh();
            });

            // Pull-to-refresh repeats the open request and merges the reply through saveData.Add;
            // a failed request shows nothing.
            scrollView.SetHttpCallback(() =>
            {
                //请求更新 Item
                LoadingPanelEx.Show(gameObject.name, true);
                HttpTask task = new HttpTask(URL, (text, succ) =>
                {
                    if (succ)
                    {
                        VideoClassifyMsg msg = JsonUtility.FromJson<VideoClassifyMsg>(text);
                        if (msg.status == 0)
                        {                            
                            saveData.Add(msg);
                            scrollViewRefresh();
                        }
                    }
                    LoadingPanelEx.Show(gameObject.name, false);
                });
                task.AddValue("cat_type", "1");
                HttpMgr.AddTask(task);
            }, null);
        }


    }

    protected override void _Update_()
    {

    }

    protected override void _Open_()
    {
        LocalAudioPlayer.PlayBG(1, 0.3f);

        saveData.Clear();
        GetHttpVideos();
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
    }


    //请求数据
    void GetHttpVideos()
    {
        //如果在请求第一条消息
        if (ShowIsGettingFristMsgEx(URL)  )
        {
            return;
        }
        //如果没有登录成功
        if (UserInfo.IsLogin == false)
        {
            // Retries once a second until the user is logged in.
            Invoke("GetHttpVideos", 1f);
            return;
        }

        // The loading panel is hidden at the end of the reply handler on both success and failure.
        LoadingPanelEx.Show(gameObject.name, true);
        HttpTask task = new HttpTask(URL, (text, succ) =>
        {
            if (succ)
            {
                VideoClassifyMsg msg = JsonUtility.FromJson<VideoClassifyMsg>(text);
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
        }
        );

        task.AddValue("cat_type", "1");
        HttpMgr.AddTask(task);
    }

    public void OnUpdateItem(ScrollViewLoopUseItemBase _item)
    {
        UIChildrenVideoClassifyItem item = _item as UIChildrenVideoClassifyItem;
        if (item && saveData.data != null)
        {
            int realIndex = _item.RealIndex;

            // RealIndex stays below saveData.data.Count, the count given to Refresh.
            item.UpdateItem(
                saveData.data[realIndex].image_uri,
                UIMain.GetVideoClassifyNewByCid(saveData.data[realIndex].id)
                );
        }
    }

    /// <summary>
    /// 当item分类被点击后
    /// </summary>
    /// <param name="itemIndex"></param>
    /// <param name="realIndex"></param>
    private void OnItemClicked(int itemIndex, int realIndex)
    {
        LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
        // The badge is cleared before the list opens, so the row shows without it the next time it
        // is drawn.
        UIMain.SetVideoClassifyNewByCid(saveData.data[realIndex].id);
        UIManager.OpenUI("UIChildrenVideoList", saveData.data[realIndex].id);
    }

    public void OnRecord()
    {
        UIManager.OpenUI("UICommonRecord", "ChildrenVideoRecord1");
    }
    public void OnSearch()
    {
        UIManager.OpenUI("UICommonSearchList", 0);
    }
}
