using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 充值记录Item
/// </summary>
public class UIChargeRecordItem : ScrollViewLoopUseItemBase
{

    public Image imgIcon;
    public Text txtproduct_desc;
    public Text txtPrice;
    public Text txtproduct_name;

    /// <summary>
    /// 不开启特惠状态下 活动充值背景坐标
    /// </summary>
    private const float noPaveViewX = 30f;
    /// <summary>
    /// 不开启特惠状态下 活动充值背景宽度
    /// </summary>
    private const float noPaveViewWidth = 385f;
    /// <summary>
    /// 开启特惠状态下 活动充值背景坐标
    /// </summary>
    private const float hasPaveViewX = 135f;
    /// <summary>
    /// 开启特惠状态下 活动充值背景宽度
    /// </summary>
    private const float hasPaveViewWidth = 280f;
    public override void Initialize()
    {
    }

    /// <summary>
    /// 更新Item
    /// </summary>
    /// <param name="_desc"></param>
    /// <param name="_price"></param>
    /// <param name="_name"></param>
    /// <param name="_spr"></param>
    public void UpdateItem(string _desc ,string _price, string _name, Sprite _spr)
    {
        
        // Price is shown exactly as given, unformatted.
        txtPrice.text = _price;
        // Name is cut to 8 with GUFunc.StringLimit_Len so it fits the row.
        txtproduct_name.text = Utility.GUFunc.StringLimit_Len(_name, 8);
        txtproduct_desc.text = _desc;
    }
}
