/*
 * Shows a pending purchase of coins or a membership with its price and, when a pay button is
 * pressed, asks the server to create an order that payLibary then hands to Alipay or WeChat.
 * _Open_ must run first: it stores the ReadyToPayMsg in toPay, and OnClickBTN sends that message's
 * price, product id, salt and sign. The order reply is parsed once for status and pay way, then
 * again as the message type for that pay way.
 */
using UnityEngine;
using UnityEngine.UI;
using Utility;

public class UIPay : UIBase
{
    private const int maxPayItemCount = 3;
    public Button[] payBtn;
    public Text nameTxt;
    public Text priceTxt;
    public PayLibary payLibary;
    ReadyToPayMsg toPay;
    const int showPayItemCount = 2;

    protected override void _Start_()
    {
        if (_BodyPart_)
        {
            // Shows buttons 0 and 1 and hides button 2. payBtn must hold at least maxPayItemCount
            // entries, or the loop throws.
            for (int i = 0; i < maxPayItemCount; ++i)
            {
                payBtn[i].gameObject.SetActive(i < showPayItemCount);
            }
        }
    }

    protected override void _Update_()
    {

    }

    /// <summary>
    /// Cuts the price to at most two decimals without rounding: "12.345" becomes "12.34". "12.3",
    /// "12" and a string with two dots come back unchanged.
    /// </summary>
    string ChangePrice(string _src)
    {

        string[] intDecimal = _src.Split('.');
        if (intDecimal != null && intDecimal.Length == 2 && intDecimal[1].Length > 1)
        {
            return intDecimal[0] + "." + intDecimal[1].Substring(0,2);
        }
        else
        {
            return _src;
        }
    }

    protected override void _Open_()
    {
        FastChargePnl.Bind2UI(this, new Vector2(0, -50));
        // openParams must hold four entries: the display name, the ReadyToPayMsg, a type string
        // ("1" for coins, "2" for membership) and a bonus amount or null. Any other count blanks
        // both texts and closes the panel.
        if (openParams != null && openParams.Length == 4)
        {
            toPay = (ReadyToPayMsg)openParams[1];
            string type = openParams[2].ToString();
            // A type other than "1" or "2" leaves nameTxt showing its previous text.
            if (type == "1")
            {
                if (openParams[3] == null)
                {
                    nameTxt.text = "龙币类型：" + openParams[0].ToString();
                }
                else
                {
                    nameTxt.text = "龙币类型：" + openParams[0].ToString() + "，<color=#ffff00ff>赠送" + openParams[3].ToString() + "龙币</color> ";
                }
            }
            else if (type == "2")
            {
                nameTxt.text = "会员类型：" + openParams[0].ToString();
            }
            priceTxt.text = "金额：" + ChangePrice(toPay.data.param.p_price) + "RMB";
        }
        else
        {
            nameTxt.text = string.Empty;
            priceTxt.text = string.Empty;
            OnBack();
        }
    }

    protected override void _Close_()
    {

    }

    public void OnClickBTN(int idx)
    {
        // The button index is sent as the pay way code, and the server's reply decides which SDK
        // is used.
        int pay_way_code = idx;
        LoadingPanel.Show(gameObject.name);
        HttpTask ht = new HttpTask("/api/0/pay/init_pay", (string text, bool succ) =>
        {
            LoadingPanel.Show(gameObject.name, false);
            if (succ)
            {
                // Read first as the common message for status and pay_way_code, then reparsed
                // below as the type whose order_info has the right shape.
                PayOederMsg bb = JsonUtility.FromJson<PayOederMsg>(text);
                if (bb.status == 0)
                {
                    if (bb.data.pay_way_code == "0")//支付宝
                    {
                        PayOeder0Msg pm = JsonUtility.FromJson<PayOeder0Msg>(text);

                        payLibary.Pay_Ali(pm.data.order_info, (str) => {

                            // 9000 is the result treated as Alipay success; "-2" and any other
                            // code show nothing.
                            if (str == "9000")
                            {
                                MessageBox.ShowConfirm("充值成功，5分钟之内到账！", string.Empty, null, null, "确定");
                            }
                            else if (str == "-2")
                            {
                            }
                        });
                    }
                    else if (bb.data.pay_way_code == "1")//微信
                    {
                        PayOeder1Msg pm = JsonUtility.FromJson<PayOeder1Msg>(text);
                        // WeChat takes the order info as a JSON string, so the parsed object is
                        // serialized back.
                        string json = JsonUtility.ToJson(pm.data.order_info);
                        payLibary.Pay_weixin(json, (str) =>
                        {
                            if (str == "0")
                            {
                                MessageBox.ShowConfirm("充值成功，5分钟之内到账！", string.Empty, null, null, "确定");
                            }
                            else if (str == "-2")
                            {
                            }
                            else if (str == "isnotWXAppInstalled")
                            {
                                MessageBox.ShowConfirm("您未安装微信", string.Empty, null, null, "确定");
                            }
                        });
                    }
                }
                else
                {
                    MessageBox.ShowConfirm(bb.msg, string.Empty, null, null, "确定");
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
        });

        // toPay is set only by an _Open_ that received four parameters, so these reads need that
        // to have happened.
        ht.AddValue("p_price", toPay.data.param.p_price);
        ht.AddValue("pay_way_code", pay_way_code.ToString());
        ht.AddValue("product_id", toPay.data.param.product_id);
        ht.AddValue("salt", toPay.data.param.salt);
        ht.AddValue("sign", toPay.data.param.sign);
        HttpMgr.AddTask(ht);
    }
}
