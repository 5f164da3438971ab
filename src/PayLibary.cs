/*
 * Starts payments through the activity's Pay_Weixin and Pay_Ali methods, passing the order data as
 * one string and the reply to the caller's callback.
 */
using UnityEngine;

public class PayLibary : BaseLibary
{
    public void Pay_weixin(string json, delegate_CallBack _OnCallBack = null)
    {
        Call("Pay_Weixin", json, _OnCallBack);
    }

    public void Pay_Ali(string orderinfo, delegate_CallBack _OnCallBack = null)
    {
        Call("Pay_Ali", orderinfo, _OnCallBack);
    }

    protected override void ReceiveMessage(string str)
    {
        if (OnCallBack != null)
        {
            OnCallBack(str);
        }
    }
}
