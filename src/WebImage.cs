/*
 * Shows a web image on this object's Image. Setting URL puts the default sprite back and asks
 * ImageCloud for the new one, and the result is applied only if URL still matches when it arrives.
 * A null sprite schedules TryGagin five seconds later, which reloads if URL has not changed since.
 */
using UnityEngine;
using UnityEngine.UI;

public class WebImage : MonoBehaviour
{
    public delegate void LoadImageCompletedFunc(WebImage wimg);

    public LoadImageCompletedFunc loadImageCompletedFunc = null;

    private Sprite defaultSpr = null;

    private string tryUrl = string.Empty;
    private string url = string.Empty;
    public string URL
    {
        get
        {
            return url;
        }
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                // An empty value only restores the default sprite; url keeps its previous value,
                // so setting that same URL again afterward is ignored.
                gameObject.GetComponent<Image>().sprite = DefaultSpr;
            }
            else
            {
                if (url != value)
                {
                    gameObject.GetComponent<Image>().sprite = DefaultSpr;
                    url = value;
                    // URLs of four characters or fewer are stored but never loaded.
                    if (url.Length > 4)
                    {
                        LoadImage(url);
                    }
                }
            }
        }
    }

    public Sprite DefaultSpr
    {
        get
        {
            // Captured on first use, which the URL setter does before assigning any loaded sprite,
            // so it keeps the sprite the Image started with.
            if (defaultSpr == null)
            {
                defaultSpr = gameObject.GetComponent<Image>().sprite;
            }
            return defaultSpr;
        }
    }

    void Start()
    {
        if (URL != null && URL.Length > 4)
        {
            LoadImage(URL);
        }
    }

    private void LoadImage(string _url)
    {
        ImageCloud.Self.Load(_url, (loadedUrl, sprite, err) => 
        {
            if (_url == URL)
            {
                if (sprite == null)
                {
                    tryUrl = _url;
                    Invoke("TryGagin", 5);
                }
                else
                {
                    Image img = gameObject.GetComponent<Image>();
                    if (sprite != null)
                    {
                        img.sprite = sprite;
                        if (loadImageCompletedFunc != null)
                        {
                            loadImageCompletedFunc(this);
                        }
                    }
                    else
                    {
                        img.sprite = defaultSpr;
                    }

                    if (err != null)
                    {
                        Debug.Log(err);
                    }
                }
            }
        });
    }

    public Vector2 GetNativeSize()
    {
        Image img = gameObject.GetComponent<Image>();

        // Throws if the Image has no sprite.
        return img.sprite.textureRect.size;
    }

    void TryGagin()
    {
        if (tryUrl == URL)
        {
            LoadImage(tryUrl);
        }
    }
}
