using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One page of an image strip: shows one image URL. Its button calls OnItemClicked, which reports
/// the page index.
/// </summary>
public class UIImageViewerItem : PageViewItemBase
{
    public WebImage img;

    public override void Initialize()
    {

    }

    public void UpdateItem(string url)
    {
        img.URL = url;
    }
}
