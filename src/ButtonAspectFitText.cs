/*
 * A text button that resizes itself every frame to its text's preferred width plus 20 units, and
 * hides itself when given empty text. It exposes its size and anchored position so that a parent
 * can lay it out.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonAspectFitText : MonoBehaviour {

    public Text contentTxt;
    public RectTransform selfRT;
    public int ItemIdx = -1;
    // Use this for initialization
    void Start() { 
        
    }
	
	// Update is called once per frame
	void Update () {
        // This runs every frame, so the width follows text changes on the next frame. For example,
        // a preferred width of 80 gives a sizeDelta.x of 100, and the height is left as it is.
        selfRT.sizeDelta = new Vector2(contentTxt.preferredWidth + 20, selfRT.sizeDelta.y);
    }

    public void SetText(string str) {
        if (string.IsNullOrEmpty(str)) {
            // Null or empty text deactivates the button. HistoryPanel's layout then skips it,
            // because that layout checks activeSelf.
            gameObject.SetActive(false);
        } else {
            gameObject.SetActive(true);
            contentTxt.text = str;
        }
    }

    public string GetText() {
        return contentTxt.text;
    }

    public float Width {
        get {
            // Width and Height return 0 when selfRT is unassigned or destroyed.
            if (selfRT) {
                return selfRT.sizeDelta.x;
            } else {
                return 0;
            }
        }
    }

    public float Height {
        get {
            if (selfRT) {
                return selfRT.sizeDelta.y;
            } else {
                return 0;
            }
        }
    }

    public void SetX(float x) {
        if (selfRT) {
            selfRT.anchoredPosition = new Vector2(x, selfRT.anchoredPosition.y);
        }
    }

    public void SetXY(float x, float y) {
        if (selfRT) {
            selfRT.anchoredPosition = new Vector2(x, y);
        }
    }
}
