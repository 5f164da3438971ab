/*
 * Opens the platform's native QR scanner, takes the scanned id in ReceiveMessage and looks up the
 * AR word for it. RequestPlay fetches the info, ReadPlay decides whether a coin purchase prompt is
 * needed, and RealPlay fetches the playable URLs and opens ARWordModule. Cancelling a prompt or
 * getting a status-1 reply reopens the scanner.
 */
using UnityEngine;

public class UIQRCodeScanner : UIBase
{
    protected override void _Start_()
    {

    }

    protected override void _OnEnable_()
    {

    }

    protected override void _Update_()
    {

    }

    protected override void _Open_()
    {
        OpenScanner();
    }

    protected override void _Close_()
    {

    }

    /// <summary>
    /// On Android the string array also serves as Call's object[] argument list, so the Java method
    /// gets _p as its single argument. Platforms other than Android and iOS do nothing.
    /// </summary>
    public static void OpenScanner(string _p = "")
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("openQRCodeScanner", new string[] { _p });
                }
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            AppStore.openQRCodeScanner(_p);
        }
    }

    /// <summary>
    /// An empty id closes the panel. The fixed text NO.permission.CAMERA closes it and asks the
    /// user to enable camera permission. Anything else is treated as an id.
    /// </summary>
    void ReceiveMessage(string ar_id)
    {
        if (string.IsNullOrEmpty(ar_id))
        {
            OnBack();
        }
        else
        {
            if (ar_id == "NO.permission.CAMERA")
            {
                OnBack();
                MessageBox.ShowConfirm("请先开启摄像机权限！", string.Empty, null, null, "确定");
            }
            else
            {
                RequestPlay(ar_id);
            }
		}
    }

    void RequestPlay(string ar_id)
    {
        LoadingPanel.Show(gameObject.name);
        HttpTask ht = new HttpTask("/api/1/arw/app/get", (string text, bool succ) =>
        {
            LoadingPanel.Show(gameObject.name, false);
            if (succ)
            {
                ARWordInfoMsg infomsg = JsonUtility.FromJson<ARWordInfoMsg>(text);
                // The id is stored in the reply because ReadPlay passes data.ar_id on to RealPlay.
                // Statuses other than 0 and 1 show nothing.
                if (infomsg.status == 0) //获取成功
                {
                    infomsg.data.ar_id = ar_id;
                    ReadPlay(infomsg);
                }
                else if (infomsg.status == 1)
                {
                    MessageBox.ShowConfirm(infomsg.msg, string.Empty, null, (object[] ps) =>
                    {
                        OpenScanner();
                    }, "确定");
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
        });
        ht.AddValue("id", ar_id);
        HttpMgr.AddTask(ht);
    }

    void ReadPlay(ARWordInfoMsg info)
    {
        ARWordInfoMsg.Data _info = info.data;
        // Payment is needed only when is_play is not "1" and psy_coin is positive. With psy_coin
        // 10, a balance of 5 offers a top-up through UICharge, while a balance of exactly 10 asks
        // to confirm the purchase.
        if(_info.is_play != "1" && _info.psy_coin > 0)
        {
            if(UserInfo.Balance < _info.psy_coin)
            {
                MessageBox.ShowConfirmCancelEx("您没有足够的龙币", string.Empty, null, (object[] ps) =>
                {
                    UIManager.OpenUI("UICharge");
                }, (object[] ps) =>
                {
                    OpenScanner();
                }, "充值", "取消");
            }
            else
            {
                MessageBox.ShowConfirmCancel(string.Format("{0}龙币，确认购买？", _info.psy_coin), string.Empty, null, (object[] ps) =>
                {
                    RealPlay(_info.ar_id);
                }, (object[] ps) =>
                {
                    OpenScanner();
                });
            }
        }
        else
        {
            RealPlay(_info.ar_id);
        }
    }

    /// <summary>
    /// Uses the /api/0 path with ar_id, unlike the /api/1 lookup with id, and passes arword_url
    /// then image_url to ARWordModule.
    /// </summary>
    void RealPlay(string ar_id)
    {
        LoadingPanel.Show(gameObject.name);
        HttpTask ht = new HttpTask("/api/0/arw/app/get", (string text, bool succ) =>
        {
            LoadingPanel.Show(gameObject.name, false);
            if (succ)
            {
                ARWordsPlayRequestMsg msg = JsonUtility.FromJson<ARWordsPlayRequestMsg>(text);
                if (msg.status == 0)
                {
                    UIManager.OpenUI("ARWordModule", new string[] { msg.data.arword_url, msg.data.image_url });
                }
                else
                {
                    MessageBox.ShowOnlyText(msg.msg);
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
        });
        ht.AddValue("ar_id", ar_id);
        HttpMgr.AddTask(ht);
    }
}
