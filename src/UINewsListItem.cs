/*
 * Binds one row of the looping news list: the date, an unread marker, a shortened title and
 * summary, an optional thumbnail and an action label. A row with a usable image URL shows the
 * image group and moves the texts right into a narrower box; otherwise the texts use the wider
 * box. The action label shows free, play, a coin price or view, depending on the coin flags passed
 * in.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINewsListItem : ScrollViewLoopUseItemBase
{
    public WebImage imgIcon;
    public Text txtTile;
    public Text txtInfo;
    public Text txtDate;
    public GameObject readobj;
    public GameObject[] imgs;
    public Text txt_play;
    public AutoFitFontSize txt_psy_coin;
    public GameObject img_gold;

    private const string ImgResizeH = "?x-oss-process=image/resize,h_320";
    private const float noPaveViewX = 30;
    private const float noPaveViewWidth = 340;
    private const float hasPaveViewX = 135;
    private const float hasPaveViewWidth = 235;

    public override void Initialize()
    {

    }

    public string checkPicture(string _url)
    {
        // The URL is kept only when its file name from URLToFileName contains a dot. For example,
        // ".../a.jpg" is kept, while ".../a" returns null, and null hides the images.
        string fileName = Utility.GUFunc.URLToFileName(_url);
        if (fileName.Contains("."))
        {
            return _url;

        }
        return null;
    }

    public void UpdateItem(string _title, string _info, string _date, string _imgurl, bool ischecked,bool has_coin =false,bool isplay=false,int psy_coin = -1)
    {
        txtDate.text = _date;
        // The unread marker shows when the item is not checked.
        readobj.SetActive(!ischecked);
        RectTransform rectTileTran = txtTile.GetComponent<RectTransform>();
        RectTransform rectInfoTran= txtInfo.GetComponent<RectTransform>();

        _imgurl = checkPicture(_imgurl);
        if (string.IsNullOrEmpty(_imgurl))
        {
            for (int i = 0; i < imgs.Length; i++)
            {
                imgs[i].SetActive(false); 
            }
            rectTileTran.anchoredPosition = new Vector2(noPaveViewX, rectTileTran.anchoredPosition.y);
            rectTileTran.sizeDelta = new Vector2(noPaveViewWidth, rectTileTran.sizeDelta.y);
            rectInfoTran.anchoredPosition = new Vector2(noPaveViewX, rectInfoTran.anchoredPosition.y);
            rectInfoTran.sizeDelta = new Vector2(noPaveViewWidth, rectInfoTran.sizeDelta.y);
            // Without a thumbnail StringLimit_Len gets limits of 15 and 50; with one the limits
            // drop to 12 and 40.
            txtTile.text = Utility.GUFunc.StringLimit_Len(_title, 15);
            txtInfo.text = Utility.GUFunc.StringLimit_Len(_info, 50);
        }
        else
        {
            // The resize suffix is appended, and the icon URL is set only when the image group is
            // shown.
            imgIcon.URL = _imgurl + ImgResizeH              ;
            for (int i = 0; i < imgs.Length; i++)
            {
               imgs[i].SetActive(true); 
            }
            rectTileTran.anchoredPosition = new Vector2(hasPaveViewX, rectTileTran.anchoredPosition.y);
            rectTileTran.sizeDelta = new Vector2(hasPaveViewWidth, rectTileTran.sizeDelta.y);
            rectInfoTran.anchoredPosition = new Vector2(hasPaveViewX, rectInfoTran.anchoredPosition.y);
            rectInfoTran.sizeDelta = new Vector2(hasPaveViewWidth, rectInfoTran.sizeDelta.y);
            txtTile.text = Utility.GUFunc.StringLimit_Len(_title, 12);
            txtInfo.text = Utility.GUFunc.StringLimit_Len(_info, 40);
        }

        if (has_coin)
        {
            // A price of 0 or less shows the free label even if the item has not been played.
            // Otherwise a played item shows the play label, and an unplayed one shows the coin
            // icon and price: for example, psy_coin 5 with isplay false shows "5". Rows without
            // coin info show the view label.
            if (psy_coin <= 0)
            {
                txt_play.gameObject.SetActive(true);
                txt_play.text = "免费";               
                img_gold.SetActive(false);
                txt_psy_coin.gameObject.SetActive(false);
            }
            else if(isplay)
            {
                txt_play.gameObject.SetActive(true);
                txt_play.text = "播放";               
                img_gold.SetActive(false);
                txt_psy_coin.gameObject.SetActive(false);
            }
            else
            {
                txt_play.gameObject.SetActive(false);
               
                img_gold.SetActive(true);
                txt_psy_coin.gameObject.SetActive(true);
                txt_psy_coin.StrText = psy_coin.ToString();
            }
        }
        else
        {
            txt_play.gameObject.SetActive(true);
            txt_play.text = "查看";
            img_gold.SetActive(false);
            txt_psy_coin.gameObject.SetActive(false);
        }
    }
}
