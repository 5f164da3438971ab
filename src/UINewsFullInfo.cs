/*
 * Shows one news article, fetched by the id passed as the first open parameter. Opening clears the
 * previous view and then requests /get. On success the reply is cached and UpdateView fills in the
 * title, the content and an image pager. When images exist, the text box moves right and narrows
 * to make room for the pager; otherwise it spans the wider area. Every frame, the scroll content
 * height is estimated again from the text's preferred width.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINewsFullInfo : UIBase
{
    public Text txtTile;
    public Text txtInfo;
    public RectTransform imgInfo;
    public PageView pageView;
    public ScrollRect scrollRect;
    /// <summary>
    /// Suffix appended to each image URI shown in the pager. The image viewer receives the URIs
    /// without it.
    /// </summary>
    public string ImgResizeH480 = "?x-oss-process=image/resize,h_320";

    /// <summary>
    /// Line height used to size the scroll content in _Update_. A value of zero turns that sizing
    /// off.
    /// </summary>
    private float fontHeight;
    private string id;
    private NewsFullInfoMsg cacheData;

    /// <summary>
    /// Position and width of imgInfo, one pair for an article without images and one pair for an
    /// article with images.
    /// </summary>
    private const float noPaveViewX = 50;
    private const float noPaveViewWidth = 700;
    private const float hasPaveViewX = 350;
    private const float hasPaveViewWidth = 400;

    #region UnityFuns
    protected override void _Start_()
    {
        // Read once, so it is the preferred height of whatever text txtInfo holds at start.
        fontHeight = txtInfo.preferredHeight;
        pageView.Initialize(
           delegate (int idx)
           {

           },
           delegate ()
           {
               // The second callback resets the pager to zero pages.
               pageView.Refresh(0);
           });
    }
    protected override void _Update_()
    {
        if (scrollRect.content != null)
        {
            if (fontHeight > 0)
            {
                RectTransform rt = txtInfo.GetComponent<RectTransform>();
                // Estimates the line count as the one-line preferred width divided by the box
                // width, rounded up, plus two lines of margin. For example, a width of 1500 in a
                // 700 box gives ceil(2.14) = 3, plus 2 = 5 lines, so the height is 5 × fontHeight.
                float lineCount = Mathf.Ceil(txtInfo.preferredWidth / rt.rect.size.x) + 2;
                float contentHeight = lineCount * fontHeight;
                scrollRect.content.sizeDelta = new Vector2(scrollRect.content.sizeDelta.x, contentHeight);
            }
        }
    }

    protected override void _Open_()
    {
        // openParams must hold at least one entry; its string form is the article id.
        id = openParams[0].ToString();
        // Clearing before the request keeps the previous article from showing while the new one
        // loads.
        Clear();
        GetHttpMsgs();
    }

    protected override void _Close_()
    {
    }
    #endregion
    /* 按钮触发 */
    public void OnClickImg()
    {
    }

    private void Clear()
    {
        txtTile.text = string.Empty;
        txtInfo.text = string.Empty;
        pageView.Refresh(0);
        pageView.gameObject.SetActive(false);
        imgInfo.gameObject.SetActive(false);
    }

    private void GetHttpMsgs()
    {
		if (!UserInfo.IsLogin)
        {
            this.Invoke("GetHttpMsgs", 1f);
            return;
        }
        LoadingPanelEx.Show(gameObject.name, true);
        HttpTask task = new HttpTask("/api/0/school_message/get", delegate (string text, bool succ)
        {
            // Hidden first, so a retry below shows it again while it is pending.
            LoadingPanelEx.Show(gameObject.name, false);
            if (succ)
            {
                cacheData = JsonUtility.FromJson<NewsFullInfoMsg>(text);
                if (cacheData.status == 0)
                {
                    UpdateView();
                }
                else
                {
                    MessageBox.ShowOnlyText(cacheData.msg);
                }
            }
            else
            {
                // A failure text containing "超时" sends the same request again with the same id,
                // with no limit on retries; any other failure text is shown.
                if (text.Contains("超时"))
                {
                    GetHttpMsgs();
                }
                else
                {
                    MessageBox.ShowOnlyText(text);        
                }
            }
        });
        task.AddValue("id", id);
        HttpMgr.AddTask(task);
    }

    private void UpdateView(bool isclear = false)
    {
        imgInfo.gameObject.SetActive(true);
        txtTile.text = cacheData.data.title;
        txtInfo.text = cacheData.data.content;
        if (cacheData.data.image_uris != null && cacheData.data.image_uris.Count > 0)
        {
            imgInfo.anchoredPosition = new Vector2(hasPaveViewX, imgInfo.anchoredPosition.y);
            imgInfo.sizeDelta = new Vector2(hasPaveViewWidth, imgInfo.sizeDelta.y);
            pageView.gameObject.SetActive(true);
            // Refreshing with the image count first gives pageView.Items one entry per image
            // before they are indexed; null entries are skipped.
            pageView.Refresh(cacheData.data.image_uris.Count);
            for (int i = 0; i < cacheData.data.image_uris.Count; i++)
            {
                UIImageViewerItem item = (UIImageViewerItem)pageView.Items[i];
                if (item != null)
                {
                    item.onItemClicked =
                    delegate (int idx)
                    {
                        // The viewer gets the clicked index and the full URI list, without the
                        // resize suffix.
                        UIManager.OpenUI("UIImageViewer", idx, cacheData.data.image_uris.ToArray());
                        LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
                    };
                    item.UpdateItem(cacheData.data.image_uris[i] + ImgResizeH480);
                }
            }
        }
        else
        {
            imgInfo.anchoredPosition = new Vector2(noPaveViewX, imgInfo.anchoredPosition.y);
            imgInfo.sizeDelta = new Vector2(noPaveViewWidth, imgInfo.sizeDelta.y);
            pageView.gameObject.SetActive(false);
        }
    }
}
