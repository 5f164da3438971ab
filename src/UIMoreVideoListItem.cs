/*
 * Draws one pooled row of the video list: thumbnail, shortened title, the newimgs marker, the play
 * price or a free/play label, and, for downloadable categories, the download price and button.
 * UIMoreVideoList calls the public UpdateItem with a data item and the download flag, and Update
 * polls UIMoreVideoList.GetPro every frame to switch between the download button and a percentage.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMoreVideoListItem: ScrollViewLoopUseItemBase
{
    const string ImgResizeH = "?x-oss-process=image/resize,h_320";

    public WebImage imgs;
    public Text names;

    public GameObject newimgs;

    public AutoFitFontSize prices;
    public Text plays;
    public GameObject golds;

    public AutoFitFontSize price2;
    public Text plays2;
    public GameObject golds2;

    public GameObject dlbtn;    
    public GameObject dlpro;
    public Text dlprotxt;

    VideoListMsg.DataItem DataItem;
    bool IsCanDownloadVideo;

    public override void Initialize()
    {
        
    }

    /// <summary>
    /// Play label order: a price of 0 or less shows the free label even if played; a positive price
    /// shows the play label once isPlayed is true, otherwise the coin icon and price. The second
    /// price group is only touched when canDownload is true.
    /// </summary>
    void UpdateItem(string imageUrl, string videoName, bool isNew, bool isPlayed, int playCoin, bool canDownload, bool isBoughtDown, int downCoin)
    {
        if (playCoin <= 0)
        {
            plays.gameObject.SetActive(true);
            plays.text = "免费";
            golds.SetActive(false);
            prices.gameObject.SetActive(false);
        }
        else if (isPlayed)
        {
            plays.gameObject.SetActive(true);
            plays.text = "播放";
            golds.SetActive(false);
            prices.gameObject.SetActive(false);
        }
        else
        {
            plays.gameObject.SetActive(false);
            golds.SetActive(true);
            prices.gameObject.SetActive(true);
            prices.StrText = playCoin.ToString();
        }
        
        if (canDownload)
        {
            if (isBoughtDown || downCoin <= 0)
            {
                plays2.gameObject.SetActive(true);
                golds2.SetActive(false);
                price2.gameObject.SetActive(false);
            }
            else
            {
                plays2.gameObject.SetActive(false);
                golds2.SetActive(true);
                price2.gameObject.SetActive(true);
                price2.StrText = downCoin.ToString();
            }
        }

        // Adds a resize query string asking for height 320 to the image URL; the title is limited
        // by StringLimit_Len to 25.
        imgs.URL = imageUrl + ImgResizeH;
        names.text = Utility.GUFunc.StringLimit_Len(videoName, 25);
        dlbtn.SetActive(canDownload);
        newimgs.SetActive(isNew);
    }

    /// <summary>
    /// progress is a 0..1 fraction. 0 or less (no entry) and 1 or more hide the bar and show the
    /// button if downloads are allowed; in between, e.g. 0.456, the bar shows "45%" because the
    /// cast truncates, and the button is hidden.
    /// </summary>
    void UpdateProgress(float progress = -1)
    {
        if (progress > 0)
        {
            if (progress >= 1)
            {
                dlpro.SetActive(false);
                dlbtn.SetActive(IsCanDownloadVideo);
            }
            else
            {
                dlpro.SetActive(true);
                dlbtn.SetActive(false);
                int percent = (int)(progress * 100);
                dlprotxt.text = percent.ToString() + "%";
            }
        }
        else
        {
            dlpro.SetActive(false);
            dlbtn.SetActive(IsCanDownloadVideo);
        }
    }

    /// <summary>
    /// A pooled row may be reused for another item, so polling by the current DataItem id keeps the
    /// bar in step with the shared table.
    /// </summary>
    void Update()
    {
        if (this.DataItem != null)
        {
            UpdateProgress(UIMoreVideoList.GetPro(DataItem.id));
        }
    }

    public void UpdateItem(VideoListMsg.DataItem _dataItem, bool canDownload)
    {
        this.DataItem = _dataItem;
        IsCanDownloadVideo = canDownload;
        // newimgs follows UIDataMgr.IsCheck under the "UIMoreVideoList" key, which the play
        // handlers set after a successful request.
        UpdateItem(_dataItem.image_uri, _dataItem.video_name,
            UIDataMgr.IsCheck(_dataItem.id, "UIMoreVideoList"),
            _dataItem.is_play == "1", _dataItem.psy_coin,
            IsCanDownloadVideo, _dataItem.is_buydown == "1", _dataItem.down_coin

            );
    }
}
