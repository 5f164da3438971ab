/*
 * Asks the Android activity's InstallApp method to install from the given path or URL, and passes
 * the reply to the caller's callback.
 */
using UnityEngine;

public class CommonLibary : BaseLibary
{
    public void InstallApp(string url, delegate_CallBack _OnCallBack = null)
    {
        Call("InstallApp", url, _OnCallBack);
    }

    protected override void ReceiveMessage(string str)
    {
        if (OnCallBack != null)
        {
            OnCallBack(str);
        }
    }
}
