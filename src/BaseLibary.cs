/*
 * Bridges Unity to methods on the current Android activity. The instance Call overloads put the
 * GameObject's name ahead of up to six caller strings and funnel into one private Call. That Call
 * stores the supplied callback in OnCallBack and invokes the named activity method, and
 * ReceiveMessage later hands a reply string to that stored callback. The static CallStatic
 * overloads instead call a static method through the activity and return its string result at
 * once. Subclasses add named wrappers and override ReceiveMessage.
 */
using UnityEngine;

public class BaseLibary : MonoBehaviour
{
    public delegate void delegate_CallBack(string arg);

    /// <summary>
    /// Holds only the callback of the most recent Call, so a later Call replaces it before any
    /// earlier reply arrives.
    /// </summary>
    protected delegate_CallBack OnCallBack;

    public void Call(string callFunc, delegate_CallBack _OnCallBack = null)
    {
        // Example: on an object named X, Call("F") sends args ["X"]. Every overload puts the
        // object name first, ahead of the caller's strings.
        Call(callFunc, new string[1] { base.gameObject.name }, _OnCallBack);
    }

    public void Call(string callFunc, string str1, delegate_CallBack _OnCallBack = null)
    {
        Call(callFunc, new string[2] { base.gameObject.name, str1 }, _OnCallBack);
    }

    public void Call(string callFunc, string str1, string str2, delegate_CallBack _OnCallBack = null)
    {
        Call(callFunc, new string[3]
        {
            base.gameObject.name,
            str1,
            str2
        }, _OnCallBack);
    }

    public void Call(string callFunc, string str1, string str2, string str3, delegate_CallBack _OnCallBack = null)
    {
        Call(callFunc, new string[4]
        {
            base.gameObject.name,
            str1,
            str2,
            str3
        }, _OnCallBack);
    }

    public void Call(string callFunc, string str1, string str2, string str3, string str4, delegate_CallBack _OnCallBack = null)
    {
        Call(callFunc, new string[5]
        {
            base.gameObject.name,
            str1,
            str2,
            str3,
            str4
        }, _OnCallBack);
    }

    public void Call(string callFunc, string str1, string str2, string str3, string str4, string str5, delegate_CallBack _OnCallBack = null)
    {
        Call(callFunc, new string[6]
        {
            base.gameObject.name,
            str1,
            str2,
            str3,
            str4,
            str5
        }, _OnCallBack);
    }

    public void Call(string callFunc, string str1, string str2, string str3, string str4, string str5, string str6, delegate_CallBack _OnCallBack = null)
    {
        Call(callFunc, new string[7]
        {
            base.gameObject.name,
            str1,
            str2,
            str3,
            str4,
            str5,
            str6
        }, _OnCallBack);
    }

    private void Call(string callFunc, string[] args, delegate_CallBack _OnCallBack)
    {
        // Set before the try, so even a call that throws still replaces the previous callback.
        OnCallBack = _OnCallBack;
        try
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    activity.Call(callFunc, args);
                }
            }
        }
        catch (System.Exception ex)
        {
            // Exceptions are only logged, and the caller's callback is not invoked for a failed
            // call.
            Debug.Log(ex.Message);
        }
    }

    protected virtual void ReceiveMessage(string str)
    {
        if (OnCallBack != null)
        {
            OnCallBack(str);
        }
    }

    public static string CallStatic(string callFunc)
    {
        return CallStatic(callFunc, new string[0]);
    }

    public static string CallStatic(string callFunc, string str1)
    {
        return CallStatic(callFunc, new string[1] { str1 });
    }

    /// <summary>
    /// Returns string.Empty when the call throws, so an empty result can mean either failure or an
    /// empty answer.
    /// </summary>
    public static string CallStatic(string callFunc, string[] args)
    {
        string result = string.Empty;
        try
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    result = activity.CallStatic<string>(callFunc, args);
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.Message);
        }
        return result;
    }
}
