/*
 * Plays a queued pop message's frame animation on a UI Image, choosing one sprite list per popup
 * style, then hands the item back to PopUIMessageList and hides itself. The static AddPlay
 * forwards to the single instance registered in Start. _AddPlay picks the FrameAniData from the
 * item's popupStyle, resets it with Clear and activates the object. Update then steps through the
 * sprites until IsEnd reports that the list is used up. The item being played is kept in the
 * static mDataItem between these calls.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class FrameAniData
{
    public Sprite[] sprList;
    /// <summary>
    /// Seconds each sprite stays on screen; Update compares the accumulated deltaTime against it.
    /// </summary>
    public float speed = 1;

    [System.NonSerialized]
    public int currSprIdx = -1;

    /// <summary>
    /// Advances currSprIdx as a side effect, so each call uses up one frame; with three sprites,
    /// the calls after Clear return false, false, false, then true.
    /// </summary>
    public bool IsEnd()
    {
        currSprIdx++;
        return currSprIdx >= sprList.Length;
    }

    public Sprite getCurrSpr()
    {
        if (currSprIdx >= 0 && currSprIdx < sprList.Length)
        {
            return sprList[currSprIdx];
        }
        return null;
    }

    public Sprite getFirstSpr()
    {
        return sprList[0];
    }
}

public class FrameAniPlayer : MonoBehaviour {

    private static FrameAniPlayer Self;
    void Start()
    {
        // The player registers itself and then hides, so AddPlay only works once this Start has
        // run on an active object.
        Self = this;
        gameObject.SetActive(false);
    }

    public FrameAniData[] frameAniDatas;
    public Image sprPlayer;
    private float nextChangeTime = 0;
    private int currAniDataIdx = 0;

    private FrameAniData getCurrAniData()
    {
        if (currAniDataIdx >= 0 && currAniDataIdx < frameAniDatas.Length)
        {
            return frameAniDatas[currAniDataIdx];
        }
        return null;
    }

    private void Clear()
    {
        // Resetting to -1 makes the first step land on index 0, so the first sprite set here stays
        // for two intervals.
        nextChangeTime = 0;
        FrameAniData frameAniData = getCurrAniData();
        if (frameAniData != null)
        {
            frameAniData.currSprIdx = -1;
            sprPlayer.sprite = frameAniData.getFirstSpr();
        }
    }

    void Update()
    {
        if (sprPlayer != null)
        {
            FrameAniData frameAniData = getCurrAniData();
            if (frameAniData!=null)
            {
                nextChangeTime += Time.deltaTime;
                if (nextChangeTime >= frameAniData.speed)
                {
                    if (frameAniData.IsEnd())
                    {
                        PopUIMessageList.PopUI(mDataItem);
                        gameObject.SetActive(false);
                    }
                    else
                    {
                        nextChangeTime = 0;
                        sprPlayer.sprite = frameAniData.getCurrSpr();
                    }
                }
            }
            else
            {
                // No animation for this style: the item is popped without one.
                PopUIMessageList.PopUI(mDataItem);
                gameObject.SetActive(false);
            }
        }
    }

    static PopMessageListMsg.DataItem mDataItem = null;
    void _AddPlay(PopMessageListMsg.DataItem _dataItem)
    {
        if (_dataItem != null)
        {
            mDataItem = _dataItem;
            int playTypId = 0;
            if (!string.IsNullOrEmpty(_dataItem.popupStyle))
            {
                // popupStyle is 1-based: "1" and an empty value both select frameAniDatas[0]. An
                // out-of-range index pops the item at once on the next Update, and non-numeric text
                // throws.
                playTypId = System.Convert.ToInt32(_dataItem.popupStyle);

                --playTypId;
            }

            PopEffectMessageMgr.IsPoping = true;

            currAniDataIdx = playTypId;
            gameObject.SetActive(true);
            Clear();
        }
    }

    public static void AddPlay(PopMessageListMsg.DataItem _dataItem)
    {
        if (Self)
        {
            Self._AddPlay(_dataItem);
        }
    }
}
