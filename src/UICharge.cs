/*
 * Shows the recharge product list under two tabs, fetches products from the server and starts a
 * purchase when a row is tapped. Each successful reply is merged into saveData under the type of
 * the tab that sent the request. UpdateByType then copies the items whose type matches the
 * selected tab (tab 0 → "1", tab 1 → "2") into currData, which the recycled scroll view reads by
 * RealIndex. The request path depends on both UIMain.chargeSaleType and the tab. On the iPhone
 * path a purchase creates an order, buys through AppStore and verifies the receipt; the other path
 * asks for a payment order and opens UIPay, while isCallPayMsging blocks a second purchase during
 * either.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using Utility;

/// <summary>
/// 充值面板
/// </summary>
public class UICharge : UIBase
{
    public ScrollViewLoopUse scrollView; // 商品列表
    /// <summary>
    /// Index 0 and 1 map to product types "1" and "2"; index 1 is hidden on open unless
    /// UIMain.IsEnableChargeVIP is set.
    /// </summary>
    public Toggle[] toggles; // 两个切换按钮 一个神卡 一个娃币
    public Text currGoldTxt; //当前娃币
    /// <summary>
    /// Picked by price band in GetGoldSpr, so it needs at least four entries.
    /// </summary>
    public Sprite[] sprGoldList;
    /// <summary>
    /// Picked by product-name text in GetCardSpr, so it needs at least three entries.
    /// </summary>
    public Sprite[] sprCardList;
    /// <summary>
    /// 保存各种 获取的原始数据
    /// </summary>
    ChargeListMsg saveData = new ChargeListMsg();
    /// <summary>
    /// 保存当前显示的数据（根据 toggle 筛选）
    /// </summary>
    ChargeListMsg currData = new ChargeListMsg();
    /// <summary>
    /// Product type (1 or 2) sent with the latest list request.
    /// </summary>
    int lastType = 0;

    /// <summary>
    /// Set when a purchase request starts and cleared when it ends; while true, row taps are
    /// ignored. On the iPhone path it also decides whether the loading panel stays visible.
    /// </summary>
    bool isCallPayMsging = false; // 支付中

    #region 生命周期部分

    /// <summary>
    /// Only the first tab selection in this object's life plays no click sound; nothing sets it
    /// back to true.
    /// </summary>
    bool isFirstSelect = true;
    protected override void _Start_()
    {
        // Gives the scroll view its fill and ready callbacks; without a scroll view no rows are
        // ever wired up.
        if (scrollView)
        {
            scrollView.Initialize(OnUpdateItem, OnInitialized);
        }
    }

    protected override void _Update_()
    {
    }

    protected override void _Open_()
    {
        FastChargePnl.Bind2UI(this, new Vector2(-130f, -40f), false);

        // Empties cached products and the shown list, so rows from an earlier open are not shown
        // while the new reply is pending.
        Clear();
        toggles[1].gameObject.SetActive(UIMain.IsEnableChargeVIP);
        // If both toggles are on, toggle 1 is switched off; its change handler then returns early
        // without fetching, so the fetch is done here.
        if (toggles[0].isOn && toggles[1].isOn)
        {
            toggles[0].isOn = true;
            toggles[1].isOn = false;
            GetHttpMsgs();
        }
        else if (toggles[0].isOn)
        {
            // Toggle 0 is already on, so no value-changed event follows; the fetch is done
            // directly.
            GetHttpMsgs();
        }
        else
        {
            // Turning toggle 0 on raises its value-changed event, and OnChangeValue0 then filters
            // and fetches.
            toggles[0].isOn = true;
        }
    }
    protected override void _Close_()
    {
    }
    #endregion

    void Clear()
    {
        saveData.Clear();
        UpdateByType();
    }

    void OnInitialized()
    {
        // realIndex is the row's position in currData, so a tap buys the product drawn in that
        // row.
        for (int i = 0; i < scrollView.Items.Length; i++)
        {
            scrollView.Items[i].onItemClicked = (wrapIndex, realIndex) =>
            {
                LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
                CallPayMsg(realIndex);
            };
        }

        // Draws any data that arrived before the scroll view was ready.
        UpdateByType();
    }

    /// <summary>
    /// 更新 商品列表的每一个 Item 的数据 显示
    /// </summary>
    /// <param name="_item"></param>
    void OnUpdateItem(ScrollViewLoopUseItemBase _item)
    {
        UIChargeItem item = _item as UIChargeItem;
        if (item)
        {
            // RealIndex stays below currData's count because Refresh was given that same count.
            ChargeListMsg.DataItem dataItem = currData.data.list[item.RealIndex];
            // Type "1" rows get an icon by price band, other types by name text. The price must be
            // a numeric string here, since Convert.ToSingle throws on anything else.
            if (dataItem.type == "1")
            {
                item.UpdateItem(dataItem.price, dataItem.product_name, dataItem.product_desc,
                GetGoldSpr(Convert.ToSingle(dataItem.price)), UIMain.chargeSaleType, getCurrToggle(),
                dataItem.presentPrice, dataItem.giveCoin);
            }
            else
            {
                item.UpdateItem(dataItem.price, dataItem.product_name, dataItem.product_desc,
                    GetCardSpr(dataItem.product_name), UIMain.chargeSaleType, getCurrToggle(),
                    dataItem.presentPrice, dataItem.giveCoin);
            }
        }
    }

    #region UI事件

    /// <summary>
    /// 得到当前选择的Toggle
    /// </summary>
    /// <returns>0 or 1 </returns>
    int getCurrToggle()
    {
        // Both on counts as tab 0; otherwise the first toggle that is on wins. With none on it
        // returns -1, which UpdateByType turns into type "0".
        if (toggles[0].isOn && toggles[1].isOn)
        {
            return 0;
        }

        for (int i = 0; i < toggles.Length; i++)
        {
            if (toggles[i].isOn)
            {
                return i;
            }
        }

        return -1;
    }

    public void OnChangeValue0()
    {
        // The event fires when the toggle turns off as well as on; only turning on refilters and
        // fetches.
        if (!toggles[0].isOn)
        {
            return;
        }
        if (!isFirstSelect)
        {
            LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
        }
        isFirstSelect = false;

        // Cached items of the new type show at once, and the list is redrawn again when the reply
        // arrives.
        UpdateByType();
        GetHttpMsgs();
    }
	public void OnChangeValue1()
    {
        if (!toggles[1].isOn)
        {
            return;
        }
        if (!isFirstSelect)
        {
            LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
        }
        isFirstSelect = false;
        UpdateByType();
        GetHttpMsgs();
    }
    void UpdateByType()
    {
        // Example: tab 1 selected gives currType "2"; from a saved list with types 1, 2, 2 only
        // the two type-2 items are copied, in their saved order.
        string currType = (getCurrToggle()+1).ToString();
        currData.data.list.Clear();
        for (int i = 0; i < saveData.data.list.Count; i++)
        {
            if (currType == saveData.data.list[i].type)
            {
                currData.data.list.Add(saveData.data.list[i]);
            }
        }
        // Refresh is skipped until the scroll view has initialized; OnInitialized runs the filter
        // again at that point.
        if (scrollView.IsInitialized && currData.data.list != null)
        {
            scrollView.Refresh(currData.data.list.Count);
        }
    }

    /// <summary>
    /// 获取 商品消息
    /// </summary>
    void GetHttpMsgs()
    {
        // The path comes from sale type and tab; on platforms outside the two groups it is an
        // empty string.
        var uri = GetProductsHttpUri();
        // 获取充值列表
        LoadingPanel.Show(gameObject.name, true);
        // Type is taken at send time and written to lastType; the reply is tagged with it.
        var currType = getCurrToggle()+1;
        HttpTask task = new HttpTask(uri, (text, succ) =>
        {
            LoadingPanel.Show(gameObject.name, false);
            if (succ)
            {
                ChargeListMsg msg = JsonUtility.FromJson<ChargeListMsg>(text);
                // A non-zero status only hides the loading panel; the list stays as it was.
                if (msg.status == 0)
                {
                    // Reply data is merged in under the type of the tab that sent the request,
                    // not the current toggle.
                    saveData.Add(msg, currType.ToString());
                    // The gold balance is overwritten from every successful list reply.
                    UserInfo.Gold = msg.data.pay_balance;
                    UpdateByType();
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
        });
        lastType = currType;
        // The same type value is sent under two parameter names.
        task.AddValue("p_type", currType.ToString());
        task.AddValue("productType", currType.ToString());
        HttpMgr.AddTask(task);
    }

    string GetProductsHttpUri()
    {
        int currToggle = getCurrToggle();
        // Endpoints by chargeSaleType: 0 plain products; 1 discount on both tabs; 2 discount on
        // tab 1, products on tab 0; 3 the reverse; 4 products on tab 1, rechageGive on tab 0; 5
        // discount on tab 1, rechageGive on tab 0; other values give an empty path. A currToggle
        // of -1 takes the tab-0 branch. UIChargeItem.UpdateItem picks its price layout from the
        // same sale type and tab, so both tables change together.
        switch (Application.platform)
        {
            // The device and the macOS editor use apple_products where the other group uses
            // products; the sale-type branches otherwise match.
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.OSXEditor:
                if (UIMain.chargeSaleType == 0)
                {
                    return "/api/0/pay/apple_products";
                }
                else if (UIMain.chargeSaleType == 1)
                {
                    return "/api/1/activity/app/discount";
                }
                else if (UIMain.chargeSaleType == 2)
                {
                    if (currToggle == 1)
                    {
                        return "/api/1/activity/app/discount";
                    }
                    else
                    {
                        return "/api/0/pay/apple_products";
                    }
                }
                else if (UIMain.chargeSaleType == 3)
                {
                    if (currToggle == 1)
                    {
                        return "/api/0/pay/apple_products";
                    }
                    else
                    {
                        return "/api/1/activity/app/discount";
                    }
                }
                else if (UIMain.chargeSaleType == 4)
                {
                    if (currToggle == 1)
                    {
                        return "/api/0/pay/apple_products";
                    }
                    else
                    {
                        return "/api/1/activity/app/rechageGive";
                    }
                }
                else if (UIMain.chargeSaleType == 5)
                {
                    if (currToggle == 1)
                    {
                        return "/api/1/activity/app/discount";
                    }
                    else
                    {
                        return "/api/1/activity/app/rechageGive";
                    }
                }
                else
                {
                    return "";
                }
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.Android:
            case RuntimePlatform.WindowsPlayer:
            if (UIMain.chargeSaleType == 0)
                {
                    return "/api/0/pay/products";
                }
                else if (UIMain.chargeSaleType == 1)
                {
                    return "/api/1/activity/app/discount";
                }
                else if (UIMain.chargeSaleType == 2)
                {
                    if (currToggle == 1)
                    {
                        return "/api/1/activity/app/discount";
                    }
                    else
                    {
                        return "/api/0/pay/products";
                    }
                }
                else if (UIMain.chargeSaleType == 3)
                {
                    if (currToggle == 1)
                    {
                        return "/api/0/pay/products";
                    }
                    else
                    {
                        return "/api/1/activity/app/discount";
                    }
                }
                else if (UIMain.chargeSaleType == 4)
                {
                    if (currToggle == 1)
                    {
                        return "/api/0/pay/products";
                    }
                    else
                    {
                        return "/api/1/activity/app/rechageGive";
                    }
                }
                else if (UIMain.chargeSaleType == 5)
                {
                    if (currToggle == 1)
                    {
                        return "/api/1/activity/app/discount";
                    }
                    else
                    {
                        return "/api/1/activity/app/rechageGive";
                    }
                }
                else
                {
                    return "";
                }
            default:
                return string.Empty;
        }
    }

    void CallPayMsg(int realIndex)
    {
        // Same platform grouping as GetProductsHttpUri; on any other platform a tap does nothing.
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.OSXEditor:
                CallPayMsg_IPhone(realIndex);
                break;
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.Android:
            case RuntimePlatform.WindowsPlayer:
                CallPayMsg_Android(realIndex);
                break;
            default:
                break;
        }
    }

    void CallPayMsg_IPhone(int realIndex)
    {

        //如果正在支付
        if (isCallPayMsging)
        {
            return;
        }

        LoadingPanel.Show(gameObject.name, true);
        // Set before the order request, so a second tap during any later step of this purchase is
        // ignored.
        isCallPayMsging = true;

        // The product is read at tap time; the callbacks below use this captured item even if
        // currData is refiltered meanwhile.
        ChargeListMsg.DataItem item = currData.data.list[realIndex];


        // Creates a server order for this price and product id; its order number is sent again
        // when the receipt is verified.
        HttpTask task = new HttpTask("/api/0/pay/init_applepay", (text, succ)=> {
            // Cleared on any reply, then set again from BuyItem's result once the purchase begins.
            isCallPayMsging = false;
            if (succ)
            {
                PayOeder2Msg msg = JsonUtility.FromJson<PayOeder2Msg>(text);
                if (msg.status == 0)
                {
                    Debug.Log("支付订单：" + msg.data.order_no);

                    // The flag takes BuyItem's return value, so the loading panel stays up only
                    // when a purchase was started.
                    isCallPayMsging = AppStore.BuyItem(item.apple_product_id, "AppStore", "OnCallBack", string.Empty);
                    // Assigned rather than added, so each purchase replaces the handler from the
                    // previous one.
                    AppStore.OnEvent = (r, info) =>
                    {
                        // Every result clears the flag first; only "succ" sets it again while the
                        // receipt is verified.
                        isCallPayMsging = false;
                        if (r.Equals("succ"))
                        {
                            //发送成功消息
                            isCallPayMsging = true;
                            MessageBox.ShowConfirm("购买成功", string.Empty, null, null, "确定");

                            // On the verify reply, successful or not, the flag and loading panel
                            // are cleared and the list is fetched again so the new balance shows.
                            HttpTask verify = new HttpTask("/api/0/pay/apple/verify",
                            (text1, succ1) =>
                                {
                                    isCallPayMsging = false;
                                    LoadingPanel.Show(gameObject.name, isCallPayMsging);
                                    GetHttpMsgs();//购买完后立刻发送一次消息
                                });
                            string fInfo = info;
                            verify.AddValue("order_no", msg.data.order_no);

                            // Drops carriage returns, tabs, newlines and spaces from the receipt;
                            // for example "ab c\n" becomes "abc".
                            System.Text.StringBuilder result = new System.Text.StringBuilder();
                            char[] temp = fInfo.ToCharArray();
                            for (int i = 0; i < temp.Length; i++)
                            {
                                if (temp[i] != '\r' && temp[i] != '\t' && temp[i] != '\n' && temp[i] != ' ')
                                {
                                    result.Append(temp[i]);
                                }
                            }
                            verify.AddValue("receipt", result.ToString());
                            HttpMgr.AddTask(verify);
                        }
                        else if (r.Equals("fail"))
                        {
                            MessageBox.ShowConfirm("购买失败！" + info, string.Empty, null, null, "确定");
                        }//实际上这两个不处理
                        else if (r.Equals("restore"))
                        {
                        }
                        else if (r.Equals("control"))
                        {
                        }//行中 可以不处理
                        else if (r.Equals("goon"))
                        {
                        }
                        // Hidden for every result except "succ", where it stays until verify
                        // replies.
                        LoadingPanel.Show(gameObject.name, isCallPayMsging);
                    };
                    LoadingPanel.Show(gameObject.name, isCallPayMsging);
                }
                else
                {
                    MessageBox.ShowOnlyText("获取订单失败 " + msg.msg);
                    LoadingPanel.Show(gameObject.name, false);
                }
            }
            else
            {
                LoadingPanel.Show(gameObject.name, false);
                MessageBox.ShowOnlyText(text);
            }
        }
        );
        task.AddValue("p_price", item.price);
        task.AddValue("product_id", item.id);
        HttpMgr.AddTask(task);
    }

    void CallPayMsg_Android(int realIndex)
    {
        if (isCallPayMsging) return;

        // Set before the request and cleared at the end of the reply handler on every branch.
        isCallPayMsging = true;
        ChargeListMsg.DataItem item = currData.data.list[realIndex];

        LoadingPanel.Show(gameObject.name, true);

        HttpTask task = new HttpTask("/api/1/pay/to_pay", (text, succ) =>
        {
            LoadingPanel.Show(gameObject.name, false);
            if (succ)
            {
                ReadyToPayMsg msg = JsonUtility.FromJson<ReadyToPayMsg>(text);
                if (msg.status == 0)
                {
                    // UIPay gets the product name, the order reply, the product type and the bonus
                    // text to carry on the payment.
                    UIManager.OpenUI("UIPay", item.product_name, msg, item.type, item.giveCoin);
                }
                else
                {
                    MessageBox.ShowOnlyText("获取订单失败 " + msg.msg);
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
            isCallPayMsging = false;
        });

        task.AddValue("p_price", item.price);
        task.AddValue("product_id", item.id);
        HttpMgr.AddTask(task);
    }

    /// <summary>
    /// Bands: below 30 → index 0, 30 up to 60 → 1, 60 up to 100 → 2, 100 and above → 3. For example
    /// 45 → 1 and 100 → 3; negative prices fall in band 0.
    /// </summary>
    public Sprite GetGoldSpr(float goldcount)
    {
        Sprite sprColour;

        if (goldcount < 30)
        {
            sprColour = sprGoldList[0];
        }
        else if (goldcount > 0 && goldcount < 60)
        {
            sprColour = sprGoldList[1];
        }
        else if (goldcount > 0 && goldcount < 100)
        {
            sprColour = sprGoldList[2];
        }
        else
        {
            sprColour = sprGoldList[3];
        }

        return sprColour;
    }

    /// <summary>
    /// A name containing "12个" or "年" picks index 2, then "3个" picks 1, anything else 0; for
    /// example "3个月" → 1. The year check runs first, so a name matching both gets 2. A null name
    /// throws.
    /// </summary>
    public Sprite GetCardSpr(string desc)
    {
        Sprite sprCard;

        if (desc.Contains("12个") || desc.Contains("年"))
        {
            sprCard = sprCardList[2];
        }
        else if (desc.Contains("3个"))
        {
            sprCard = sprCardList[1];
        }
        else
        {
            sprCard = sprCardList[0];
        }
        return sprCard;
    }

    #endregion

    #region 按钮回调
    /// <summary>
    /// 0 opens the gold help panel, 1 the charge record, 2 the consume record; other values only
    /// play the click sound.
    /// </summary>
    public void OnClickBTN(int idx)
    {
        LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
        if (idx == 0) //停留时长详情（关于娃币）
        {
            UIManager.OpenUI("UIGoldInstruction", null);
        }
        else if (idx == 1) //充值记录
        {
            UIManager.OpenUI("UICommonRecord", "ChargeRecord");
        }
        else if (idx == 2) //消费记录
        {
            UIManager.OpenUI("UICommonRecord", "ConsumeRecord");
        }
    }
    #endregion

}
