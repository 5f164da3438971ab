/*
 * Shows today's and total share rewards, passed as a UIShareMsg in the first open parameter, and
 * toggles a button animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopUIShare : PopUIBase
{
    public Text descTxt;
    UIShareMsg uiShareMsg;
    
    protected override void _Start_()
    {
        
    }
   
    protected override void _Update_()
    {
        
    }

    protected override void _Open_()
    {
        uiShareMsg = (UIShareMsg)openParams[0];
        descTxt.text = string.Format("今日分享获得<color=#FF0000FF>{0}</color>龙币，累计分享获得<color=#FF0000FF>{1}</color>龙币。",
            uiShareMsg.data.todayShareCoin, uiShareMsg.data.shareTotalCoin);

        isClosedAni = false;
    }

    /// <summary>
    /// Static, so shared by all instances; each open resets it, so the first toggle sets Opened to
    /// true.
    /// </summary>
    static bool isClosedAni = false;
    public Animator _animatorBtn;
    public void OnShowNotice()
    {
        isClosedAni = !isClosedAni;
        _animatorBtn.SetBool("Opened", isClosedAni);
        Debug.Log("OnShowNotice");
    }
}
