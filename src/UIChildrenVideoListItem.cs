/*
 * Fills one grid row: each slot with data is shown with its image URL plus the resize query in
 * ImgResizeH and its name cut by StringLimit_Len to 8, and slots past the data are hidden;
 * oneItem, imgs and names are matched by slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChildrenVideoListItem : ScrollViewLoopUseItemBase
{
    public GameObject[] oneItem;
    public WebImage[] imgs;
    public Text[] names;

    public override void Initialize()
    {

    }
    private const string ImgResizeH = "?x-oss-process=image/resize,h_320";
    public void UpdateItem(string[] _imgs, string[] _names, bool[] isnews, bool[] isplays,int[] psy_coin)
    {
        for (int i = 0; i < oneItem.Length; ++i)
        {
            if (i < _imgs.Length)
            {
                oneItem[i].SetActive(true);
                imgs[i].URL = _imgs[i]+ ImgResizeH;
                names[i].text = Utility.GUFunc.StringLimit_Len(_names[i], 8);
            }
            else
            {
                oneItem[i].SetActive(false);
            }
        }
    }

}
