/*
 * Pop-up that shows one text passed as its only open parameter and closes on confirm.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopUINoticeboard : PopUIBase
{
    public Text scrollText;

    protected override void _Start_()
    {
        
    }

    protected override void _Update_()
    {
        
    }

    protected override void _Open_()
    {
        // Any other parameter count leaves the previous text in place.
        if(openParams!=null && openParams.Length==1)
        {
            scrollText.text = openParams[0].ToString();
        }
    }

    private void GetHttpMsgs()
    {
        if (!UserInfo.IsLogin)
        {
            // Retries by method name once a second until the user is logged in; the loading panel
            // is hidden again whether the request succeeds or fails.
            Invoke("GetHttpMsgs", 1f);
            return;
        }

        LoadingPanelEx.Show(this.gameObject.name,true);

        HttpTask task = new HttpTask("/api/0/arw/cats", delegate (string text, bool succ)
        {
            if (succ)
            {
                ARWordsClassifyMsg msg = JsonUtility.FromJson<ARWordsClassifyMsg>(text);
                if (msg.status == 0)
                {
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }

            LoadingPanelEx.Show(this.gameObject.name, false);
        });

        HttpMgr.AddTask(task);
    }

    public void OnSure()
    {
        _Close_();
    }
}
