/*
 * Fills one recycled row of the recharge list with its icon, product name and a price layout
 * chosen from the sale type and the current tab. UpdateItem sets the main price text together with
 * an original-price panel (pnlPrice2) and a bonus panel (pnlPrice3), and every branch that shows a
 * panel also fills its text. All prices pass through ChangePrice before display.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 充值Item
/// </summary>
public class UIChargeItem : ScrollViewLoopUseItemBase
{

    public Image imgIcon;
    public Text txtPrice;
    public Text txtproduct_name;
    public GameObject pnlPrice2;
    public Text txtPrice2;

    public GameObject pnlPrice3;
    public Text txtPrice3;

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
    /// Cuts the digits after the dot to two without rounding: "6.999" → "6.99", while "6.5" and "6"
    /// stay as they are. A string with more than one dot is returned unchanged.
    /// </summary>
    string ChangePrice(string _src)
    {
        string[] intDecimal = _src.Split('.');
        if (intDecimal != null && intDecimal.Length == 2 && intDecimal[1].Length > 1)
        {
            return intDecimal[0] + "." + intDecimal[1].Substring(0, 2);
        }
        else
        {
            return _src;
        }
    }

    /// <summary>
    /// 更新Item
    /// </summary>
    /// <param name="_desc"></param>
    /// <param name="_price"></param>
    /// <param name="_name"></param>
    /// <param name="_spr"></param>
    /// <param name="_saleType">优惠|活动|两者满足|3差异化</param>
    /// <param name="_toggle">0 or 1</param>
    /// <param name="_discount"></param>
    /// <param name="_rechageGive"></param>
    public void UpdateItem(string _price, string _name, string _desc, Sprite _spr, int _saleType, int _toggle, string _discount, string _rechageGive)
    {
        imgIcon.sprite = _spr;
        txtproduct_name.text = _name;
        // Sale types line up with UICharge's endpoint table. In 2, 3 and 5, the tab whose list
        // comes from the discount endpoint shows _discount as the price, with the original price
        // in pnlPrice2. In 4 and 5, tab 0 shows _rechageGive in pnlPrice3 when it is not empty.
        // Type 0 always shows the plain price and type 1 always shows the discount price.
        switch (_saleType)
        {
            case 0: //"仅开启活动",
                txtPrice.text = "￥" + ChangePrice(_price);
                pnlPrice2.SetActive(false);

                pnlPrice3.SetActive(false);
                break;
            case 1: //"仅开启特惠",
                txtPrice.text = "￥" + ChangePrice(_discount);
                pnlPrice2.SetActive(true);
                pnlPrice3.SetActive(false);
                txtPrice2.text = "原价 ￥" + ChangePrice(_price);
                break;
            case 2://"选择全部，符合则优先特惠",[主要情景]
                if (_toggle == 0)
                {
                    txtPrice.text = "￥" + ChangePrice(_price);

                    pnlPrice2.SetActive(false);
                    pnlPrice3.SetActive(false);
                }
                else
                {
                    txtPrice.text = "￥" + ChangePrice(_discount);

                    pnlPrice2.SetActive(true);
                    pnlPrice3.SetActive(false);
                    txtPrice2.text = "原价 ￥" + ChangePrice(_price);
                }
                break;
            case 3://"选择全部，符合则优先充值", [次要情景]
                if (_toggle == 0)
                {
                    txtPrice.text = "￥" + ChangePrice(_discount);

                    pnlPrice2.SetActive(true);

                    pnlPrice3.SetActive(false);
                    txtPrice2.text = "原价 ￥" + ChangePrice(_price);
                }
                else
                {
                    txtPrice.text = "￥" + ChangePrice(_price);

                    pnlPrice2.SetActive(false);
                    pnlPrice3.SetActive(false);

                }
                break;
            case 4://"开启返利",
                if (_toggle == 0)
                {
                    txtPrice.text = "￥" + ChangePrice(_price);
                    pnlPrice2.SetActive(false);
                    if (!string.IsNullOrEmpty(_rechageGive))
                    {
                        txtPrice3.text = _rechageGive;
                        pnlPrice3.SetActive(true);
                    }
                    else
                    {
                        pnlPrice3.SetActive(false);
                    }
                }
                else
                {
                    txtPrice.text = "￥" + ChangePrice(_price);
                    pnlPrice2.SetActive(false);
                    pnlPrice3.SetActive(false);
                }
                break;
            case 5:
                //特惠不满足
                if (_toggle == 0)
                {
                    txtPrice.text = "￥" + ChangePrice(_price);
                    pnlPrice2.SetActive(false);
                    if (!string.IsNullOrEmpty(_rechageGive))
                    {
                        txtPrice3.text = _rechageGive;
                        pnlPrice3.SetActive(true);
                    }
                    else
                    {
                        pnlPrice3.SetActive(false);
                    }
                }
                else
                {
                    txtPrice.text = "￥" + ChangePrice(_discount);
                    txtPrice2.text = "原价 ￥" + ChangePrice(_price);
                    pnlPrice2.SetActive(true);
                    pnlPrice3.SetActive(false);
                }
                break;
            // Unknown sale types leave the texts and panels as this reused row last had them.
            default:
                {
                    break;
                }
        }
    }
}
