/*
 * Fills one article row. Title and summary are limited to 25 and 45 through StringLimit_Len, and
 * the date is shown as given. The image loads from its address plus a fixed resize query, and the
 * new badge is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChildEducationItem : ScrollViewLoopUseItemBase
{
    private const string ImgResizeH = "?x-oss-process=image/resize,h_320";
    public WebImage img;

    public Text title;
    public Text date;
    public Text desc;

    public GameObject newImg;

    public override void Initialize()
    {
        
    }

    public void UpdateItem(string _title, string _date, string _desc, string imguri , bool isnew = false)
    {
        title.text = Utility.GUFunc.StringLimit_Len(_title, 25);
        date.text = _date;
        desc.text = Utility.GUFunc.StringLimit_Len(_desc, 45);
        img.URL = imguri + ImgResizeH;

        newImg.SetActive(isnew);
    }
}
