using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen pager over an article's images. Opened with (int index, string[] urls); it starts
/// on the image at index, and the page dots follow the page shown.
/// </summary>
public class UIImageViewer : UIBase
{
    public PageView pageView;
    public ImgPageIdxPanel imgPageIdxPanel;

    private int index;
    private string[] urls;

    protected override void _Start_()
    {
        pageView.Initialize(
            delegate (int idx)
            {
                imgPageIdxPanel.pageTo(idx);
            },
            delegate ()
            {
                pageView.Refresh(0);
            });
        // A tapped dot turns to its page.
        imgPageIdxPanel.onItemClicked = delegate (int idx)
        {
            pageView.PageTo(idx);
        };
    }

    protected override void _Update_()
    {
    }

    protected override void _Open_()
    {
        index = (int)openParams[0];
        urls = (string[])openParams[1];
        UpdateView();
    }

    protected override void _Close_()
    {
    }

    private void UpdateView()
    {
        pageView.Refresh(urls.Length);
        for (int i = 0; i < urls.Length; i++)
        {
            UIImageViewerItem item = (UIImageViewerItem)pageView.Items[i];
            if (item != null)
            {
                item.UpdateItem(urls[i]);
            }
        }
        imgPageIdxPanel.Refresh(urls.Length);
        pageView.PageTo(index);
    }
}
