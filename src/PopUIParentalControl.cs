/*
 * Gate before the settings screen: three random Chinese capital numerals are shown, and the user
 * must tap the matching digits 0–9 in order. Each correct tap greys out the matched numeral; a
 * wrong tap rerolls all three and restarts from the first. The third match closes the pop-up and
 * opens the settings UI.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopUIParentalControl : PopUIBase
{
    private const int Line1Count = 3;
    private const int Line2Count = 10;

    Button[] itemBtns = new Button[Line1Count];
    Text[] itemTxts = new Text[Line1Count];

    int curIdx;

    /// <summary>
    /// Index equals digit value, which is how IsRight compares a tapped digit with a shown numeral.
    /// </summary>
    static string[] B_Number = new string[10] { "零", "壹", "贰", "叁", "肆", "伍", "陆", "柒", "捌", "玖" };

    static UnityAction cr;

    protected override void _Start_()
    {
        var mainPanel = transform.FindChild("[MainPanel]");

        var itemPnl = mainPanel.FindChild("ItemPanel");

        for (int i = 0; i < Line1Count; i++)
        {
            // Child names must match the scene exactly; FindChild returns null otherwise and the
            // next line throws.
            var trf = itemPnl.FindChild("Item1 (" + i + ")");
            itemTxts[i] = trf.FindChild("Title").GetComponent<Text>();
            itemBtns[i] = trf.GetComponent<Button>();
            itemBtns[i].onClick.AddListener(delegate ()
            {
                LocalAudioPlayer.PlayEFT(0);
            });
        }

        var numberPnl = mainPanel.FindChild("NumberPanel");

        for (int i = 0; i < Line2Count; i++)
        {
            var trf = numberPnl.FindChild("Number1 (" + i + ")");
            trf.FindChild("Title").GetComponent<Text>().text = i.ToString();
            // Copy of the loop variable so each listener keeps its own digit rather than the final
            // value of i.
            int j = i;
            trf.GetComponent<Button>().onClick.AddListener(delegate ()
            {
                LocalAudioPlayer.PlayEFT(0);
                // After the third match the pop-up stays up for its close delay; no numeral is
                // left to match then.
                if (curIdx >= Line1Count)
                {
                    return;
                }
                // Example: shown 叁 零 柒 needs taps 3, 0, 7; tapping 3 then 5 rerolls and resets
                // curIdx to 0.
                if (IsRight(j))
                {
                    itemBtns [curIdx++].interactable = false;
                    if (curIdx >= Line1Count)
                    {
                        _Close_();
                        UIManager.OpenUI("UISetup", null);
                    }
                }
                else
                {
                    updateItems();
                }
            });
        }
    }

    protected override void _Update_()
    {

    }

    protected override void _Open_()
    {
        updateItems();
    }

    void updateItems()
    {
        // Resetting progress here keeps curIdx and the shown numerals in step.
        curIdx = 0;
        for (int i = 0; i < Line1Count; i++)
        {
            // Each slot is drawn on its own, so the same numeral can appear more than once.
            int r = UnityEngine.Random.Range(0, B_Number.Length - 1);
            itemBtns[i].interactable = true;
            itemTxts[i].text = B_Number[r];
        }
    }

    bool IsRight(int idx)
    {
        // curIdx must be below Line1Count here. It is reset when the numerals are rerolled, and the
        // digit listener returns once it reaches the limit.
        return B_Number[idx] == itemTxts[curIdx].text;
    }


    private void GetHttpMsgs()
    {
        if (!UserInfo.IsLogin)
        {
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
