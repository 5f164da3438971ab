/*
 * Sizes a ScrollRect's content to fit a wrapping Text and snaps the view back to the top after
 * each change. The single-line height is measured once, from the text's preferred height, when
 * layout is ready. SetText then estimates the line count from preferred width over viewport width
 * and sets the content height. It also arms a 0.1 s timer in Update that resets the scroll
 * position.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewText : MonoBehaviour {
    public Text targetTxt;
    public ScrollRect scrollRect;

    bool InitedLineHeight { get { return txtOneLineHeight > 0; } }
    bool ResetScrollRectPosed
    {
        get { return resetScrollRectPosed; }
        set
        {
            resetScrollRectPosed = value;
            currTime = 0;
        }
    }

    string destTxt = string.Empty;
    float lastTxtWidth;
    float txtOneLineHeight;
    public int lineCountOff = 1;

    private const float targettime = 0.1f;
    float currTime;
    bool resetScrollRectPosed = false;

    void Start()
    {
        initLineHeight();
    }

    void Update()
    {
        if (!ResetScrollRectPosed)
        {
            currTime += Time.deltaTime;
            if (currTime >= targettime)
            {
                ResetScrollRectPos();
            }
        }
    }

    void initLineHeight()
    {
        if (targetTxt == null || scrollRect == null || scrollRect.viewport == null
            || scrollRect.viewport.rect.size.x <= 0 || scrollRect.viewport.rect.size.y <= 0
            || targetTxt.preferredWidth <= 0 || targetTxt.preferredHeight <= 0)
        {
            Invoke("initLineHeight", targettime);
            return;
        }
        // Taken as one line's height, so the text present at this moment should be a single line.
        txtOneLineHeight = targetTxt.preferredHeight;
    }

    public void SetText(string txt)
    {
        if (txt == destTxt)
        {
            // Setting the same text again only re-arms the scroll reset.
            ResetScrollRectPosed = false;
            return;
        }
        destTxt = txt;
        updateTxtWidth();
    }

    void ResetScrollRectPos()
    {
        resetScrollRectPosed = true;
        RectTransform content = scrollRect.content.GetComponent<RectTransform>();
        // Acts only when the content is scrolled down from the top.
        if (content.anchoredPosition.y > 0)
        {
            scrollRect.verticalNormalizedPosition = 1f;
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, 0);
        }
    }

    void updateTxtWidth()
    {
        if (!InitedLineHeight)
        {
            Invoke("updateTxtWidth", targettime);
            return;
        }

        targetTxt.text = destTxt;

        if (lastTxtWidth <= 0 || lastTxtWidth != targetTxt.preferredWidth)
        {
            lastTxtWidth = targetTxt.preferredWidth;
            RectTransform rtScrollContent = scrollRect.content.GetComponent<RectTransform>();
            // Example: preferred width 950 in a viewport 300 wide gives ceil(3.17) + 1 = 5 lines
            // with lineCountOff 1.
            float lineCount = Mathf.Ceil(targetTxt.preferredWidth / scrollRect.viewport.rect.size.x) + lineCountOff;
            rtScrollContent.sizeDelta = new Vector2(rtScrollContent.sizeDelta.x, txtOneLineHeight * lineCount);
            ResetScrollRectPosed = false;
            currTime = 0;
        }
        else
        {
            // While the width matches the last measured one, this checks again every 0.1 s.
            Invoke("updateTxtWidth", targettime);
        }
    }

}
