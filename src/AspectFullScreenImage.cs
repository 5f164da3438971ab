/*
 * Waits until this object's Image rect has a non-zero width, checking again once a second, and
 * then reads the current screen width and height.
 */
using UnityEngine;
using UnityEngine.UI;

public class AspectFullScreenImage : MonoBehaviour {
    Image imgBG;
    public Vector2 imageWH;
    RectTransform rtimg;
    // Use this for initialization
    void Start() {
        imgBG = GetComponent<Image>();
        rtimg = imgBG.GetComponent<RectTransform>();
        goAspect();
    }

    void goAspect() {
        if (rtimg.rect.size.x != 0) {
            Vector2 _screenXY = new Vector2(Screen.width, Screen.height);
        } else {
            // Layout may not have sized the rect yet. Invoke finds the retry by its method name,
            // so renaming goAspect would silently stop the retries.
            Invoke("goAspect", 1f);
        }
    }
}
