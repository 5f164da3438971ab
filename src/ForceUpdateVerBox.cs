/*
 * Forced-update dialog. Show stores the version info, sets the message and places confirm and
 * cancel a quarter of the box width right and left of centre. Update shows download progress from
 * Main.verDownloadPro. Confirm installs an already downloaded APK for that version code, or starts
 * the download. Cancel quits the app.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ForceUpdateVerBox : MonoBehaviour
{
    public static ForceUpdateVerBox Self;

    public RectTransform rtMsgBox;
    public Text txtInfo;
    public Text txtPro;
    public RectTransform ConfirmBtn;
    public RectTransform CancelBtn;

    public Text txtConfirm;
    public Text txtCancel;

    VersionInfoMsg versionInfo;


    // Start is called before the first frame update
    private void Start()
    {
        Self = this;
        this.gameObject.SetActive(false);

        txtPro.gameObject.SetActive(false);
    }

    private void Update()
    {
        // The percentage stays hidden until progress is above zero. Truncation turns 0.456 into
        // "45%".
        if (Main.verDownloadPro>0.0f)
        {
            txtPro.gameObject.SetActive(true);
            txtPro.text = ((int)(Main.verDownloadPro * 100.0f)).ToString() + "%";
        }
    }

    public void OnConfirm()
    {
        LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);

        // 直接进行安装，安装需要检查手机设置
        string apkPath = Utility.GUFunc.GetApkPathByVersionCode(versionInfo.data.version_code);
        // A file already present at the path for this version code is installed directly, without
        // downloading again.
        if (File.Exists(apkPath))
        {
            Main.GoInstall(apkPath, true);
        }
        else
        {
            Main.DownLoadVersion(this.versionInfo,true);
        }
    }

    public void OnCancel()
    {
        LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
        UIAppQuiter.Quit();
    }

    void _Show(VersionInfoMsg _verinfo)
    {
        gameObject.SetActive(true);
        versionInfo = _verinfo;

        txtInfo.text = string.Format("发现新版本，请更新到<color=#FFFF00FF>{0}</color>", versionInfo.data.version);

        // For an 800-wide box, confirm sits at x = 200 and cancel at x = -200.
        ConfirmBtn.anchoredPosition = new Vector2(rtMsgBox.rect.width / 4.0f, ConfirmBtn.anchoredPosition.y);
        ConfirmBtn.gameObject.SetActive(true);

        CancelBtn.anchoredPosition = new Vector2(-rtMsgBox.rect.width / 4.0f, CancelBtn.anchoredPosition.y);
        CancelBtn.gameObject.SetActive(true);
    }

    public static void Show(VersionInfoMsg _verinfo)
    {
        if(Self)
        {
            Self._Show(_verinfo);
        }
    }
}
