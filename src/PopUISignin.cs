/*
 * Sign-in calendar pop-up with seven day slots, four in the top row and three in the bottom.
 * _Open_ takes a SigninMsg; updateItems shows signDays slots, marking the first signCount as
 * signed with a stamp and leaving a button on the rest. Any button posts the sign-in request
 * unless today is already signed, and on success updates the counts locally and redraws.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class PopUISignin : PopUIBase
{
    /// <summary>
    /// Slots in the top row; Line2Count is the bottom row, and items holds both in order.
    /// </summary>
    private const int Line1Count = 4;
    private const int Line2Count = 3;

    public Text descTxt;
    /// <summary>
    /// Width of one slot, used to shrink the top row when it holds fewer than four.
    /// </summary>
    public float itemWidth = 120f;
    public GameObject signedTagTxt;
    
    Transform[] items;
    Button[] btns;
    Image[] signimgs;

    RectTransform tfpnl1;
    RectTransform tfpnl2;
    
    /// <summary>
    /// Set by _Open_ and read by every button and redraw; it must be set before any of them run.
    /// </summary>
    SigninMsg signinMsg;

    protected override void _Start_()
    {
        var mainPanel = transform.FindChild("[MainPanel]");

        items = new Transform[Line1Count + Line2Count];
        tfpnl1 = mainPanel.FindChild("ItemPanel1").GetComponent<RectTransform>();
        for (int i = 0; i < Line1Count; i++)
        {
            // Child names are 1-based: Item1 to Item4 here, Item5 to Item7 in the second panel.
            items[i] = tfpnl1.FindChild("Item" + (i + 1).ToString());
        }

        tfpnl2 = mainPanel.FindChild("ItemPanel2").GetComponent<RectTransform>();
        for (int i = Line1Count; i < Line1Count+Line2Count; i++)
        {
            items[i] = tfpnl2.FindChild("Item" + (i + 1).ToString());
        }

        // A first open can run before Start (a pre-cached pop-up); _Open_ has then set signinMsg
        // and left the layout to this call.
        initItems();
        updateItems();
    }

    protected override void _Update_()
    {
        
    }

    protected override void _Open_()
    {
        if(openParams!=null && openParams.Length==1)
        {
            signinMsg = (SigninMsg)openParams[0];
            // The panels and item arrays exist only once _Start_ has run.
            if (items != null)
            {
                updateItems();
            }
        }
    }

    void initItems()
    {
        btns = new Button[Line1Count+Line2Count];
        signimgs = new Image[Line1Count + Line2Count];
        for (int i = 0; i < items.Length; i++)
        {
            var item = items[i];
            // All buttons take the same sign-in path.
            item.FindChild("Title").GetComponent<Text>().text = string.Format("第{0}天",i+1);
            signimgs[i] = item.FindChild("Image").GetComponent<Image>();
            btns[i] = item.FindChild("Btn").GetComponent<Button>();
            btns[i].onClick.AddListener(delegate ()
            {
                LocalAudioPlayer.PlayEFT(0);
                // The flag is checked at tap time, so a sign-in made in this session blocks a
                // second request.
                if (signinMsg.data.todayFlag)
                {
                    MessageBox.ShowConfirm("今日已签到！", string.Empty, null, null, "确定");
                }
                else
                {
                    Go2Sgign();
                }
            });
        }
    }

    void updateItems()
    {
        signedTagTxt.SetActive(signinMsg.data.todayFlag);

        // signDays is the streak length for the reward; with 0 the description is cleared and both
        // rows are hidden below.
        if (signinMsg.data.signDays>0)
        {
            descTxt.text = string.Format("连续签到{0}天，可获得{1}龙币！",
                signinMsg.data.signDays, signinMsg.data.giveCoin);
        }
        else
        {
            descTxt.text = string.Empty;
        }
        if (signinMsg.data.signDays == 0)
        {
            tfpnl1.gameObject.SetActive(false);
            tfpnl2.gameObject.SetActive(false);
        }
        else if (signinMsg.data.signDays < 4)
        {
            // One to three days: only the top row shows, narrowed to fit, e.g. 3 days × 120 = 360
            // wide, and set to y -15 instead of the two-row y 32.
            tfpnl1.gameObject.SetActive(true);
            tfpnl1.sizeDelta = new Vector2(itemWidth * signinMsg.data.signDays, tfpnl1.sizeDelta.y);
            tfpnl1.anchoredPosition = new Vector2(tfpnl1.anchoredPosition.x, -15);
            tfpnl2.gameObject.SetActive(false);
            for (int i = 0; i < Line1Count; i++)
            {
                if (i<signinMsg.data.signDays)
                {
                    items[i].gameObject.SetActive(true);
                    if (i < signinMsg.data.signCount)
                    {
                        signimgs[i].gameObject.SetActive(true);
                        btns[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        signimgs[i].gameObject.SetActive(false);
                        btns[i].gameObject.SetActive(true);
                    }
                }
                else
                {
                    items[i].gameObject.SetActive(false);
                }
            }
        }
        else if (signinMsg.data.signDays == 4)
        {
            // Exactly four fills the top row at full width with the bottom row hidden.
            tfpnl1.gameObject.SetActive(true);
            tfpnl1.sizeDelta = new Vector2(itemWidth * signinMsg.data.signDays, tfpnl1.sizeDelta.y);
            tfpnl1.anchoredPosition = new Vector2(tfpnl1.anchoredPosition.x, 32);
            tfpnl2.gameObject.SetActive(false);
            for (int i = 0; i < Line1Count; i++)
            {
                items[i].gameObject.SetActive(true);
                if (i<signinMsg.data.signCount)
                {
                    signimgs[i].gameObject.SetActive(true);
                    btns[i].gameObject.SetActive(false);
                }
                else
                {
                    signimgs[i].gameObject.SetActive(false);
                    btns[i].gameObject.SetActive(true);
                }
            }
        }
        else
        {
            // Five or more: the top row is fixed at four slots wide and the bottom row shows;
            // slots past signDays are hidden, so 6 days hides only the seventh. Values above seven
            // show all slots.
            tfpnl1.gameObject.SetActive(true);
            tfpnl1.sizeDelta = new Vector2(itemWidth * Line1Count, tfpnl1.sizeDelta.y);
            tfpnl1.anchoredPosition = new Vector2(tfpnl1.anchoredPosition.x, 32);
            tfpnl2.gameObject.SetActive(true);
            for (int i = 0; i < items.Length; i++)
            {
                if (i < signinMsg.data.signDays)
                {
                    items[i].gameObject.SetActive(true);
                    // Signed slots show the stamp image and hide the button; unsigned ones keep
                    // the button.
                    if (i < signinMsg.data.signCount)
                    {
                        signimgs[i].gameObject.SetActive(true);
                        btns[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        signimgs[i].gameObject.SetActive(false);
                        btns[i].gameObject.SetActive(true);
                    }
                }
                else
                {
                    items[i].gameObject.SetActive(false);
                }
            }
        }
    }

    private void Go2Sgign()
    {
        LoadingPanelEx.Show(this.gameObject.name, true);

        HttpTask task = new HttpTask("/api/1/activity/app/sign", delegate (string text, bool succ)
        {
            // Hidden first so the panel clears whether or not the request succeeded.
            LoadingPanelEx.Show(this.gameObject.name, false);
            if (succ)
            {
                HttpMsgNormal msg = JsonUtility.FromJson<HttpMsgNormal>(text);
                // Only status 0 changes local state; the counts are updated here rather than
                // fetched again.
                if (msg.status == 0)
                {
                    MessageBox.ShowConfirm("签到成功", string.Empty, null, null, "确定");
                    signinMsg.data.todayFlag = true;
                    signinMsg.data.signCount++;
                    // Completing the streak: e.g. with signDays 7, the seventh sign-in makes
                    // signCount 7, adds giveCoin to the local balance and shows the reward message
                    // after the success message.
                    if(signinMsg.data.signCount>=signinMsg.data.signDays)
                    {
                        UserInfo.Balance+=signinMsg.data.giveCoin;
                        MessageBox.ShowConfirm(string.Format("连续签到{0}天，获得{1}龙币！",
                            signinMsg.data.signCount, signinMsg.data.giveCoin), string.Empty, null, null, "确定");
                    }
                    signedTagTxt.SetActive(signinMsg.data.todayFlag);
                    updateItems();
                }
            }
            else
            {
                // On a transport failure the response text is shown as is.
                MessageBox.ShowConfirm(text, string.Empty, null, null, "确定");
            }
        });
        HttpMgr.AddTask(task);
    }
}
