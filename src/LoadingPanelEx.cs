/*
 * Loading spinner counted by owner name. Show adds or removes a name in a set, and repeated adds
 * count once. Each frame, the spinner is visible only while some owner name equals UIManager's
 * current UI name, so a screen in the background does not show its spinner until it is current
 * again.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoadingPanelEx : MonoBehaviour
{
    public static LoadingPanelEx Self;

    public Transform loadImg;
    public bool IsRotate;
    float speed = -350.0f;

    HashSet<string> ownerNames = new HashSet<string>();

    // Start is called before the first frame update
    void Start()
    {
        Self = this;
        // Only loadImg is toggled. The panel itself stays active, so Update keeps running.
        loadImg.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (IsRotate)
        {
            loadImg.Rotate(Vector3.forward, Time.deltaTime * speed);
        }

        if (ownerNames.Count == 0)
        {
            loadImg.gameObject.SetActive(false);
        }
        else
        {
            string currUIName = UIManager.GetCurrShowUIName();
            // An empty current name leaves the spinner in whatever state it had.
            if (string.IsNullOrEmpty(currUIName) == false)
            {
                // With several owners, it shows if any of them is the current screen.
                foreach(string ownerName in ownerNames)
                {
                    loadImg.gameObject.SetActive(ownerName == currUIName);
                    if (ownerName == currUIName)
                    {
                        break;
                    }
                }
            }
        }
    }

    void _Show(string _name, bool show = true)
    {
        if (show)
        {
            if (ownerNames.Contains(_name) == false)
            {
                ownerNames.Add(_name);
            }
        }
        else
        {
            // Removing a name that is not in the set is harmless.
            ownerNames.Remove(_name);
        }
    }

    public static void Show(string _name, bool show = true)
    {
        if (Self)
        {
            Self._Show(_name, show);
        }
    }
}
