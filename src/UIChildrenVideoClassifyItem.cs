/*
 * Shows one category row: its image loaded from the given address plus a fixed resize query, and
 * the new badge when isNew is true.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChildrenVideoClassifyItem : ScrollViewLoopUseItemBase
{
    private const string ImgResizeH = "?x-oss-process=image/resize,h_480";

    public WebImage img1;
    public Transform pnl1;
    public GameObject new1;
    public override void Initialize()
    {
    }

    public void UpdateItem(string imageUrl,bool isNew)
    {
        img1.URL = imageUrl + ImgResizeH;
        new1.SetActive(isNew);
    }
}
