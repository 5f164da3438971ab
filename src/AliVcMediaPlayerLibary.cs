/*
 * Hands a URL and play type to the base class's Call as PlayAliVcMedia; each received string goes
 * to OnCallBack when one is set.
 */
using UnityEngine;

public class AliVcMediaPlayerLibary : BaseLibary
{
	public void Play(string url, BaseLibary.delegate_CallBack _OnCallBack = null, string ptype = "Play")
	{
		Call("PlayAliVcMedia", url, ptype, _OnCallBack);
	}

    // 接受来自iphone的消息
    protected override void ReceiveMessage(string str)
    {
        if (OnCallBack != null)
            OnCallBack(str);
    }
}
