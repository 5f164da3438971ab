/*
 * Lets the user pick a play-time limit from fixed minute options and passes it to the Android
 * activity in milliseconds. At Start the buttons are labelled, the current limit is read back from
 * the activity and the matching option selected; the selected option's button is disabled.
 * Choosing an option both redraws the buttons and writes the new limit to the activity.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopUIResttime : PopUIBase
{
    /// <summary>
    /// Minutes per option; 0 is shown as unlimited and sent as 0 ms.
    /// </summary>
    public static int[] lsTimes = new int[5] { 0, 15, 30, 45, 60 };

    /// <summary>
    /// Sized from lsTimes when the instance is created, so they track its length.
    /// </summary>
    Button[] itemBtns = new Button[lsTimes.Length];
    Text[] itemTxts = new Text[lsTimes.Length];

    int selectedIdx;

  
    /// <summary>
    /// 初始化时间选项
    /// </summary>
    public static void initResttime()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            activity.Call("initParentalControl");
        }
    }
    int SelectedIdx
    {
        get { return selectedIdx; }
        set
        {
            selectedIdx = value;
            updateItems();
            // Example: index 2 is 30 minutes, sent as the string 1800000.
            long limitMs = lsTimes[SelectedIdx] * 60000L;
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            //当前activity
            using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                activity.Call("setParentalControltime", limitMs.ToString());
            }
        }
    }


    protected override void _Start_()
    {
        var itemPanel = transform.FindChild("[MainPanel]").FindChild("ItemPanel");

        for (int i = 0; i < lsTimes.Length; i++)
        {
            var item = itemPanel.FindChild("Item1 (" + i + ")");
            itemTxts[i] = item.FindChild("Title").GetComponent<Text>();
            itemBtns[i] = item.GetComponent<Button>();
            int idx = i;
            itemBtns[i].onClick.AddListener(delegate ()
            {
                LocalAudioPlayer.PlayEFT(0);
                // Goes through the property, so a tap writes the new limit to the activity.
                SelectedIdx = idx;
            });
            if (lsTimes[i] <= 0)
                itemTxts[i].text = "不限制";
            else
                itemTxts[i].text = lsTimes[i].ToString() + "分钟";
        }
        initItems();
    }

    protected override void _Update_()
    {

    }

    protected override void _Open_()
    {
        
    }

    int getSel(long limitMs)
    {
        int ret = -1;
        for (int i = 0; i < lsTimes.Length; i++)
        {
            // Exact match only; a stored limit that is not one of the options gives -1.
            if (lsTimes[i] * 60000L == limitMs)
            {
                ret = i;
                break;
                
            }
        }
        return ret;
    }
    void initItems()
    {
        long limitMs = 0;
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            limitMs = activity.Call<long>("getParentalControltime");
        }
        int sel = getSel(limitMs);
        if (sel < 0)
            SelectedIdx = 0;
        else
        {
            // Known value: the field is set directly, so nothing is written back to the activity.
            selectedIdx = sel;
            updateItems();
        }
    }

    void updateItems()
    {
        for (int i = 0; i < lsTimes.Length; i++)
        {
            // The selected option stays disabled, which also stops it being chosen twice.
            itemBtns[i].interactable = (SelectedIdx != i);
        }
    }

    private void GetHttpMsgs()
    {
        if (!UserInfo.IsLogin)
        {
            // Retries once a second until login, as the notice board pop-up does.
            Invoke("GetHttpMsgs", 1f);
            return;
        }

        LoadingPanelEx.Show(this.gameObject.name, true);

        HttpTask task = new HttpTask("/api/0/arw/cats", delegate (string text, bool succ)
        {
            if (succ)
            {
                ARWordsClassifyMsg msg = JsonUtility.FromJson<ARWordsClassifyMsg>(text);
                if (msg.status == 0)
                {
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }

            LoadingPanelEx.Show(this.gameObject.name, false);
        });

        HttpMgr.AddTask(task);
    }

    public void OnGetAward()
    {
        UIManager.OpenUI("UICommonRecord", new string[] { "ARWordRecord" });
    }
}
