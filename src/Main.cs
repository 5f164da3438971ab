/*
 * Hosts app-wide services: Getui push messages, app update download and install, and muting sound
 * around a web view. Push events arrive through AppStore.OnGeTuievent into ReceiveMessage, which
 * routes Getui JSON by type. The client ID recorded there lets Update register the device once the
 * user is logged in, and lets Update replay popups buffered before login. DownLoadVersion and
 * GoInstall reach the instance set in Start and install through CommonLibary. DisableSound_WebView
 * saves the sound state that ReceiveMessageWebViewClose restores.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Main : MonoBehaviour
{
    public static Main Self;

    public UIMain uiMain;

    public GameObject MainCanvas;

    private string GetuiCID = string.Empty;

    private List<PopMessageListMsg.DataItem> notLoginMsgs = new List<PopMessageListMsg.DataItem>();

    private bool notLoginMsgsShown;

    /// <summary>
    /// Download progress from 0 to 1, written each frame while an update downloads and set to 1 on
    /// success.
    /// </summary>
    public static float verDownloadPro;

    public CommonLibary commonLibary;

    /// <summary>
    /// Starts true and is set true again by third-party login, so Update re-registers the client ID
    /// after a new login.
    /// </summary>
    public static bool ReGetui = true;

    private bool IsUpdating;

    private bool isAutoInstall;

    private static bool isInitSoundEnabled;

    private void Start()
    {
        Self = this;
        if (MainCanvas)
        {
            MainCanvas.gameObject.SetActive(true);
        }
        AppStore.OnGeTuievent = delegate (string type, string msg)
        {
            if (type.Equals("msg"))
            {
                ReceiveMessage(msg);
            }
        };
        // On iOS and the macOS editor, creates an AppStore object with its component when none is
        // found by that name.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            GameObject appStoreObject = GameObject.Find("AppStore");
            if (appStoreObject == null)
            {
                appStoreObject = new GameObject("AppStore");
                appStoreObject.transform.parent = null;
                appStoreObject.AddComponent<AppStore>();
            }
        }
    }

    private void Update()
    {
        // Registration waits for a client ID. Clearing ReGetui makes it run once per request,
        // while registerGetui itself keeps retrying until login.
        if (ReGetui && !string.IsNullOrEmpty(GetuiCID))
        {
            registerGetui();
            ReGetui = false;
        }
        // Buffered popups are replayed only after both a client ID and a login exist, and the flag
        // keeps them from being shown again.
        if (!notLoginMsgsShown && !string.IsNullOrEmpty(GetuiCID) && UserInfo.IsLogin)
        {
            notLoginMsgsShown = true;
            foreach (PopMessageListMsg.DataItem notLoginMsg in notLoginMsgs)
            {
                PopEffectMessageMgr.AddPopUI(notLoginMsg);
            }
        }
    }

    private void ReceiveMessage(string str)
    {
        // Expects JSON with cid, type and data fields, and only cid "Getui" is handled.
        JaveMsg javaMsg = JsonUtility.FromJson<JaveMsg>(str);
        if (javaMsg.cid == "Getui")
        {
            ReceiveMessageGetui(javaMsg);
        }
    }

    public void registerGetui()
    {
        if (!UserInfo.IsLogin)
        {
            // Polls once per second until the user logs in, then sends the registration.
            Invoke("registerGetui", 1f);
            return;
        }
        HttpTask httpTask = new HttpTask("/api/0/push/app/register", delegate (string text, bool succ)
        {
            if (succ)
            {
                HttpMsgNormal httpMsgNormal = JsonUtility.FromJson<HttpMsgNormal>(text);
                if (httpMsgNormal.status == 0)
                {
                    // The client ID is saved to UserInfo only when the server answers status 0.
                    UserInfo.GetuiCID = GetuiCID;
                }
            }
            else if (text.Contains("超时"))
            {
                // A failure whose text carries the timeout marker is retried immediately, and
                // other failures are dropped.
                registerGetui();
            }
        });
        httpTask.AddValue("cid", GetuiCID);
        httpTask.AddValue("device_id", SystemInfo.deviceUniqueIdentifier);
        httpTask.AddValue("mac", Utility.GUFunc.GetMacAddress());
        httpTask.AddValue("type", "1");
        HttpMgr.AddTask(httpTask);
    }

    private void ReceiveMessageGetui(JaveMsg javaMsg)
    {
        if (javaMsg.type == "cid")
        {
            // data is "cid,mac"; for example "abc,00:11:22:33:44:55" gives CID abc and that MAC
            // address.
            string[] cidAndMac = javaMsg.data.Split(',');
            GetuiCID = cidAndMac[0];
            AppConfig.MacAddress = cidAndMac[1];
        }
        else if (javaMsg.type == "show")
        {
            MessageBox.ShowOnlyText(javaMsg.data);
        }
        else if (javaMsg.type == "data")
        {
            // The news count rises for every data message, even when no popup follows.
            uiMain.AddNewsCount(1);
            GetuiMsg getuiMsg = JsonUtility.FromJson<GetuiMsg>(javaMsg.data);
            // Only popupFlag "1" produces a popup. The same JSON is then parsed again as a popup
            // item whose id is taken from the message's cid.
            if (string.IsNullOrEmpty(getuiMsg.popupFlag) || !(getuiMsg.popupFlag == "1"))
            {
                return;
            }
            PopMessageListMsg.DataItem dataItem = JsonUtility.FromJson<PopMessageListMsg.DataItem>(javaMsg.data);
            dataItem.id = getuiMsg.cid;
            if (UserInfo.IsLogin)
            {
                PopEffectMessageMgr.AddPopUI(dataItem);
            }
            else
            {
                // Held until Update sees both a login and a client ID.
                notLoginMsgs.Add(dataItem);
            }
        }
    }

    private IEnumerator __DownLoadVersion(VersionInfoMsg versionInfo)
    {
        // IsUpdating blocks a second download until this coroutine ends, whatever its outcome.
        IsUpdating = true;
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            MessageBox.ShowOnlyText("开始下载更新包");
            WWW downloadversion = new WWW(versionInfo.data.apk_url);
            while (!downloadversion.isDone)
            {
                verDownloadPro = downloadversion.progress;
                yield return null;
            }
            // On success, the whole response is written to a path derived from the version code,
            // replacing any file there, and is then installed.
            if (downloadversion.isDone && downloadversion.error == null)
            {
                verDownloadPro = 1f;
                string apkPath = Utility.GUFunc.GetApkPathByVersionCode(versionInfo.data.version_code);
                using (FileStream fileStream = File.Open(apkPath, FileMode.Create))
                {
                    fileStream.Write(downloadversion.bytes, 0, downloadversion.bytes.Length);
                    fileStream.Close();
                    _GoInstall(apkPath, isAutoInstall);
                }
            }
            else
            {
                MessageBox.ShowOnlyText(downloadversion.error);
            }
        }
        else
        {
            MessageBox.ShowConfirm("当前无网络");
        }
        IsUpdating = false;
    }

    private void _DownLoadVersion(VersionInfoMsg versionInfo, bool autoInstall = false)
    {
        // Set before the busy check, and read only when the running download finishes.
        isAutoInstall = autoInstall;
        if (IsUpdating)
        {
            MessageBox.ShowConfirm("更新包正在下载中");
        }
        else
        {
            StartCoroutine(__DownLoadVersion(versionInfo));
        }
    }

    public static void DownLoadVersion(VersionInfoMsg versionInfo, bool autoInstall = false)
    {
        if (Self != null)
        {
            Self._DownLoadVersion(versionInfo, autoInstall);
        }
    }

    private void _GoInstall(string apk_url, bool autoInstall = false)
    {
        if (autoInstall)
        {
            if (commonLibary != null)
            {
                commonLibary.InstallApp(apk_url);
            }
        }
        else
        {
            // Without autoInstall, the user confirms first, and installation runs from the confirm
            // callback.
            MessageBox.ShowConfirmCancel("已下载新版本，是否安装？", string.Empty, null, delegate
            {
                if (commonLibary != null)
                {
                    commonLibary.InstallApp(apk_url);
                }
            });
        }
    }

    public static void GoInstall(string apk_url, bool autoInstall = false)
    {
        if (Self != null)
        {
            Self._GoInstall(apk_url, autoInstall);
        }
    }

    private void ReceiveMessageWebViewClose(string str)
    {
        // Sound is turned back on only if it was on when DisableSound_WebView ran.
        if (isInitSoundEnabled)
        {
            LocalAudioPlayer.EnableSound(isInitSoundEnabled);
        }
    }

    public static void DisableSound_WebView()
    {
        // Saves the current state before muting so the close handler can restore it.
        isInitSoundEnabled = LocalAudioPlayer.SoundEnabled;
        if (LocalAudioPlayer.SoundEnabled)
        {
            LocalAudioPlayer.EnableSound(false);
        }
    }
}
