/*
 * Forwards share requests to the Android activity: an image, a web page through Share_webpageUrl,
 * or a Sina web page. Each wrapper maps its parameters in order onto a BaseLibary Call, so the
 * activity receives the object name followed by these strings. The share result goes to the
 * caller's callback.
 */
using UnityEngine;

public class ShareLibary : BaseLibary
{
    public void Share_Image(string appid, string imgurl, string toscene, delegate_CallBack _OnCallBack = null)
    {
        Call("Share_Image", appid, imgurl, toscene, _OnCallBack);
    }

    public void Share_WX_webpageUrl(string appid, string imgurl, string toscene, string title, string description, string webpageUrl, delegate_CallBack _OnCallBack = null)
    {
        // Six strings is the most any Call overload takes.
        Call("Share_webpageUrl", appid, imgurl, toscene, title, description, webpageUrl, _OnCallBack);
    }

    public void Share_Sina_webpageUrl(string title, string description, string imgurl, string webpageUrl, delegate_CallBack _OnCallBack = null)
    {
        Call("Share_Sina_webpageUrl", title, description, imgurl, webpageUrl, _OnCallBack);
    }

    protected override void ReceiveMessage(string str)
    {
        if (OnCallBack != null)
        {
            OnCallBack(str);
        }
    }
}
