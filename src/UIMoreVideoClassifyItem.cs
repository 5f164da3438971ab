using UnityEngine;
using Utility;

public class UIMoreVideoClassifyItem : ScrollViewLoopUseItemBase
{
    /// <summary>
    /// Appended to every image URL to request a version resized to 480 px height.
    /// </summary>
    const string ImgResizeH = "?x-oss-process=image/resize,h_480";

    public WebImage img1;       //icon
    public Transform pnl1;      //icon父容器

    public GameObject new1;

    // Use this for initialization
    public override void Initialize()
    {

    }

    public void UpdateItem(string imageUrl, bool isNew)
    {
        // imageUrl must have no query string of its own, or the added "?" makes an invalid URL.
        img1.URL = imageUrl + ImgResizeH;
       
        new1.SetActive(isNew);
        
    }
}
