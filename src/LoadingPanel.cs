/*
 * Spinning overlay with static access. Show ignores the caller name, so any hide call hides it
 * whoever showed it. DelayHide sets a deadline that Update checks every frame, and a later
 * Show(true) cancels that deadline. ForceClsoe empties ownerNames and deactivates the panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoadingPanel : MonoBehaviour
{
    public static LoadingPanel Self;

    public Transform loadImg;
    public bool IsRotate;
    float speed=-350.0f;

    float autoHideTime = float.MaxValue;

    HashSet<string> ownerNames = new HashSet<string>();

    // Start is called before the first frame update
    void Start()
    {
        Self = this;
        this.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if(IsRotate)
        {
            loadImg.Rotate(Vector3.forward, Time.deltaTime * speed);
        }

        // For example, DelayHide(1) at time 10 hides the panel on the first frame after time 11,
        // then clears the deadline.
        if(autoHideTime< Time.time)
        {
            autoHideTime = float.MaxValue;
            _Hide();
        }
    }

    void _Show(string _name, bool show=true)
    {
        if (show)
        {
            // Showing again cancels any pending delayed hide.
            autoHideTime = float.MaxValue;
        }

        gameObject.SetActive(show);
    }

    public static void Show(string _name, bool show = true)
    {
        if (Self)
        {
            Self._Show(_name,show);
        }
    }

    void _DelayHide(float delayTime)
    {
        autoHideTime = Time.time + delayTime;
    }

    void _Hide()
    {
        gameObject.SetActive(false);
    }

    public static void DelayHide(float delayTime=1.0f)
    {
        if (Self)
        {
            Self._DelayHide(delayTime);
        }
    }

    void _ForceClsoe()
    {
        ownerNames.Clear();
        // The set was just cleared, so the count is zero and this always hides the panel.
        gameObject.SetActive(ownerNames.Count > 0);
    }

    public static void ForceClsoe()
    {
        if (Self)
        {
            Self._ForceClsoe();
        }
    }

    public static bool IsShow()
    {
        if (Self)
        {
            return Self.gameObject.activeSelf;
        }
        return false;
    }
}
