/*
 * Plays a video, preferring a downloaded copy, and opens a video quiz when playback reports
 * success. The static Play stores the request message and forwards to the instance registered in
 * Start. _Play picks the local or remote source, queues a download when nothing is cached, and
 * hands the source to the platform player. Each platform's result reaches ReceiveMessage, which
 * reads the stored request.
 */
using System.IO;
using UnityEngine;

public class LocalMediaPlayerLibary : MonoBehaviour
{
    public delegate void delegate_CallBack(string arg);

    public static LocalMediaPlayerLibary Self;

    protected delegate_CallBack OnCallBack;

    private static VideoPlayRequestMsg videoPlayRequestMsg;

    private void Start()
    {
        Self = this;
    }

    private void _Play(string url)
    {
        string localPath = Utility.GUFunc.URLToLocalVideoPath(url);
        if (File.Exists(localPath))
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
            {
                url = localPath;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // iOS gets a relative path built from the file name instead of localPath.
                url = "Documents/Medias/Videos/" + Utility.GUFunc.URLToFileName(url);
            }
        }
        else
        {
            // Without a cached file, the remote URL stays the source while a download is queued.
            MediaDownloadMgr.AddTask(url, MediaType.Video);
        }
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            // The editor skips playback and reports success at once, so the quiz still opens when
            // questions exist.
            ReceiveMessage("1");
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    activity.Call("PlayLocalMedia", "LocalMediaPlayerLibary", url);
                }
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            AppStore.Play(url, delegate (string result)
            {
                ReceiveMessage(result);
            });
        }
    }

    private void ReceiveMessage(string str)
    {
        BlackPanel.Show(false);
        // Only result "1" with at least one question opens the quiz, while the black panel is
        // hidden for any result.
        if (str == "1" && videoPlayRequestMsg.data.questions != null && videoPlayRequestMsg.data.questions.Count > 0)
        {
            UIManager.OpenUI("UIVideoTest", videoPlayRequestMsg);
        }
    }

    public static void Play(string url, VideoPlayRequestMsg msg)
    {
        // Does nothing until Start has set Self.
        if (Self)
        {
            videoPlayRequestMsg = msg;
            Self._Play(url);
        }
    }
}
