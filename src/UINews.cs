/*
 * Runs the news hub panel, which shows two badges: how many recommendations are left and how many
 * news items are unchecked. On open it asks the server for the remaining count, waiting one second
 * at a time until the user is logged in, and it reads the unchecked count from UIMain. The
 * recommend button fetches a random batch, shows it in a confirm box and, on confirm, submits that
 * batch's ids. Each reply writes the static leftGoodNewsCount and redraws its badge. The confirm
 * step reads the batch stored in the static goodNewsRecommendMsg, so a submit can only follow a
 * fetch.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UINews : UIBase
{
    public Transform goodNewsCountPnl;
    /// <summary>
    /// Static, so the value is kept while the panel is closed. It is written by the index reply, by
    /// the rec_random reply and after a successful submit, and both request paths check it before
    /// sending.
    /// </summary>
    public static int leftGoodNewsCount = 0;
    public Text leftGoodNewsCountTxt;

    public Transform newsCountPnl;
    public Text newsCountTxt;

    /// <summary>
    /// Last rec_random reply. SureGoodNewsRecommendMsg builds its id lists from this field, and the
    /// confirm box that leads there is only shown after the field has been assigned.
    /// </summary>
    public static GoodNewsRecommendMsg goodNewsRecommendMsg;

    #region UnityFuns
    protected override void _Start_()
    {
    }

    protected override void _Update_()
    {
    }

    protected override void _Open_()
    {
		// The request is asynchronous, so the next line draws the cached static count at once and
		// the reply redraws the badge later.
		GetHttpMsgs ();
        UpdateGoodNewsCount();

        CheckNewsCount();
    }

    protected override void _Close_()
    {

    }
    #endregion

    #region On Funs
    /// <summary>
    /// type is the button name string. An unknown value only plays the click sound.
    /// </summary>
    public void OnClickBTN(string type)
    {
		LocalAudioPlayer.PlayEFT (1);
        switch (type)
        {
            case "NewsList_BTN":
                UIManager.OpenUI("UINewsList", null);
                break;
            case "RecommendNews_BTN":
                GetGoodNewsRecommendMsg();
                break;
            case "PostNews_BTN":
                UIManager.OpenUI("UIPostnews", null);
                break;
            default:
                break;
        }
    }

    private void UpdateGoodNewsCount()
    {
        // Zero or a negative count hides the badge.
        if (leftGoodNewsCount > 0)
        {
            goodNewsCountPnl.gameObject.SetActive(true);
            leftGoodNewsCountTxt.text = leftGoodNewsCount.ToString();
        }
        else
        {
            goodNewsCountPnl.gameObject.SetActive(false);
        }
    }
    #endregion

    private void GetHttpMsgs()
    {
		if (!UserInfo.IsLogin)
        {
            // Invoke by method name polls once a second, so no count is requested before login.
            this.Invoke("GetHttpMsgs", 1f);
            return;
        }
        HttpTask task = new HttpTask("/api/0/school_message/index", delegate (string text, bool succ)
        {
            if (succ)
            {
                NewsLeftCountMsg newsLeftCountMsg = JsonUtility.FromJson<NewsLeftCountMsg>(text);
                // A reply with a non-zero status is dropped without a message; only a failed
                // request shows its text.
                if (newsLeftCountMsg.status == 0)
                {
                    leftGoodNewsCount = newsLeftCountMsg.data;
                    UpdateGoodNewsCount();
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
        });
        HttpMgr.AddTask(task);
    }

    private void GetGoodNewsRecommendMsg()
    {
        // A press is ignored while a rec_random task is still in HttpMgr, so a double tap sends
        // one request.
        if (HttpMgr.IsInTask("/api/0/school_message/rec_random"))
        {
            return;
        }
		if (!UserInfo.IsLogin)
        {
            MessageBox.ShowOnlyText("您尚未登录");
            return;
        }
        // This is a client-side check only; remain_num in the reply then overwrites the local
        // count.
        if (leftGoodNewsCount <= 0)
        {
            MessageBox.ShowConfirm("今天推荐数量已用完");
            return;
        }
        // The loading panel is keyed by this panel's name and is hidden at the end of the callback
        // on both success and failure.
        LoadingPanelEx.Show(gameObject.name, true);
        HttpTask task = new HttpTask("/api/0/school_message/rec_random", delegate (string text, bool succ)
        {
            if (succ)
            {
                goodNewsRecommendMsg = JsonUtility.FromJson<GoodNewsRecommendMsg>(text);
                if (goodNewsRecommendMsg.status == 0)
                {
                    // The server's remain_num replaces the local count before the user has
                    // confirmed anything.
                    leftGoodNewsCount = goodNewsRecommendMsg.data.remain_num;
                    UpdateGoodNewsCount();
                    // With a missing or empty list no dialog appears, so nothing can be submitted.
                    if (goodNewsRecommendMsg.data.data_list != null && goodNewsRecommendMsg.data.data_list.Count > 0)
                    {
                        string dataStr = string.Empty;
                        foreach (GoodNewsRecommendMsg.Item item in goodNewsRecommendMsg.data.data_list)
                        {
                            // Only rec_type 0 and 1 add a line. For example, a video named A and a
                            // word named B give two lines, and items of any other type are left
                            // out of the text.
                            if (item.rec_type == 0)
                            {
                                dataStr += string.Format("推荐视频：{0}\n", item.name);
                            }
                            else if (item.rec_type == 1)
                            {
                                dataStr += string.Format("推荐单词：{0}\n", item.name);
                            }                            
                        }
                        // Only the confirm delegate is given. Cancelling does nothing, so the
                        // batch is not submitted and the local count is not lowered.
                        MessageBox.ShowConfirmCancel(dataStr, string.Empty, null,
                        delegate (object[] ps)
                        {
                            SureGoodNewsRecommendMsg();
                        });
                    }
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
            LoadingPanelEx.Show(gameObject.name, false);
        });
        HttpMgr.AddTask(task);
    }

    private void SureGoodNewsRecommendMsg()
    {
		// The guards run again because the count can change between showing the dialog and
		// pressing confirm.
		if (!UserInfo.IsLogin)
        {
            MessageBox.ShowOnlyText("您尚未登录");
            return;
        }
        if (leftGoodNewsCount <= 0)
        {
            MessageBox.ShowConfirm("今天推荐数量已用完");
            return;
        }
        LoadingPanelEx.Show(gameObject.name, true);
        HttpTask task = new HttpTask("/api/0/school_message/rec_submit", delegate (string text, bool succ)
        {
            if (succ)
            {
                HttpMsgNormal msg = JsonUtility.FromJson<HttpMsgNormal>(text);
                if (msg.status == 0)
                {
                    MessageBox.ShowOnlyText("已获取推荐");
                    // One is taken off per item confirmed (rec_type 0 or 1, as sent). For example,
                    // a remaining count of 3 with 2 items confirmed leaves 1 until the next refresh
                    // from the server.
                    leftGoodNewsCount -= goodNewsRecommendMsg.data.data_list.FindAll(item => item.rec_type == 0 || item.rec_type == 1).Count;
                    UpdateGoodNewsCount();
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
            LoadingPanelEx.Show(gameObject.name, false);
        });
        // Ids are split by rec_type and joined with commas. For example, videos v1 and v2 with
        // word a1 give v_ids "v1,v2" and ar_ids "a1"; other types are not sent.
        List<string> vids = new List<string>();
        List<string> arids = new List<string>();
        foreach (GoodNewsRecommendMsg.Item item in goodNewsRecommendMsg.data.data_list)
        {
            if (item.rec_type == 0)
            {
                vids.Add(item.id);
            }
            else if (item.rec_type == 1)
            {
                arids.Add(item.id);
            }
        }
        task.AddValue("v_ids", Utility.GUFunc.mergeStringsByTarget(vids.ToArray(), ","));
        task.AddValue("ar_ids", Utility.GUFunc.mergeStringsByTarget(arids.ToArray(), ","));
        HttpMgr.AddTask(task);
    }

    private void CheckNewsCount()
    {
        // The font shrinks as the number of digits grows: 7 gives size 28 and "7", 42 gives size
        // 25 and "42", 150 gives size 22 and "99+". At 0 the panel is hidden but the text is still
        // set.
        int newCount = UIMain.GetUnCheckedNewsCount();
        newsCountPnl.gameObject.SetActive(newCount > 0);
        if (newCount < 10)
        {
            newsCountTxt.fontSize  = 28;
            newsCountTxt.text = newCount.ToString();
        }
        else if (newCount < 100)
        {
            newsCountTxt.fontSize = 25;
            newsCountTxt.text = newCount.ToString();
        }
        else
        {
            newsCountTxt.fontSize = 22;
            newsCountTxt.text = "99+";
        }
    }
}
