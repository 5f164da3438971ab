/*
 * Shows a live device camera feed full-screen on a UI Image and captures the screen as a photo.
 * PlayCamera checks permission, then a coroutine asks for webcam authorization, replaces any
 * running WebCamTexture with one for the selected device, and draws it on the image. TakePhoto
 * hides the camera canvas and waits for the end of the frame. It then reads the screen into the
 * static t2dPhoto, restores the canvas, and either opens a save screen or goes back through the
 * parent UIBase, depending on whereIn. ChangeCamIdx switches between device indices 0 and 1 and
 * restarts the feed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utility;

public class STCamDeviceController : MonoBehaviour
{
    /// <summary>
    /// Static so other screens can read the captured photo; each capture replaces it with a new
    /// texture.
    /// </summary>
    public static Texture2D t2dPhoto = null;
    public static bool IsTakingPickture;

    public WebCamTexture webCamTexture
    {
        get
        {
            return camTexture;
        }
    }

    private WebCamTexture camTexture;

    private CanvasScaler CanScaler;

    public Camera camMain;
    public Image showImg;
    //拍摄的时候需要隐藏的和相机相关的ui
    public Canvas needHideCanvas;
    public float webCamTextureScale = 1;
    public int webCamTextureFPS = 30;

    //在哪个界面打开相机
    public int whereIn = 0;//0-登录界面 、1-照片打印界面、2-生成照片界面

    private int currCamIdx = 0;//0-后置镜头 ，1-前置镜头
    // Use this for initialization
    void Start()
    {
        CanScaler = GetComponentInChildren<CanvasScaler>();
        // Matching the reference resolution to the real screen makes canvas units equal pixels.
        CanScaler.referenceResolution = new Vector2(Screen.width, Screen.height);
        // Orthographic size is half the view height in world units; at 100 pixels per unit, a
        // 1920-high screen gives 9.6.
        camMain.orthographicSize = Screen.height / 100f / 2f;
        //设置显示图片大小
        showImg.rectTransform.anchorMin = new Vector2(.5f, .5f);
        showImg.rectTransform.anchorMax = new Vector2(.5f, .5f);
        showImg.rectTransform.pivot = new Vector2(.5f, .5f);
        showImg.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Screen.width);
        showImg.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Screen.height);
    }

    IEnumerator CallCamera()
    {
        // Yields until the user answers; if access is refused, no feed starts.
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            // The old texture is stopped and destroyed before a new one is made, so switching
            // devices leaves only one feed running.
            if (camTexture != null)
            {
                camTexture.Stop();
                Destroy(camTexture);
            }
            WebCamDevice[] cams = WebCamTexture.devices;
            // With only one camera and index 1, no new texture is created.
            if (cams != null && cams.Length > currCamIdx)
            {
                string devName = cams[currCamIdx].name;
                // For a 1080x1920 screen at scale 0.5, the request is 540x960, and the device may
                // deliver another size.
                int height = (int)(Screen.height * webCamTextureScale);
                int width = (int)(Screen.width * webCamTextureScale);
                camTexture = new WebCamTexture(devName, width, height, webCamTextureFPS);
                showImg.canvasRenderer.SetTexture(camTexture);

                camTexture.Play();
            }
        }
    }

    public void StopCamera()
    {
        if (camTexture != null)
        {
            camTexture.Stop();
            Destroy(camTexture);
            camTexture = null;
        }
    }

    public void PlayCamera()
    {
        if (!GUFunc.CheckPermission("camera"))
        {
            MessageBox.ShowConfirm("请先开启摄像机权限！", string.Empty, null, null, "确定");
            return;
        }
        StartCoroutine(CallCamera());
    }

    //拍照
    public void TakePhoto(int whereIn = 0)
    {
        this.whereIn = whereIn;
        
        onTakingPickture();
        // Started by name, so the coroutine method must keep the name GetT2DPhoto.
        StartCoroutine("GetT2DPhoto");
       
    }

    IEnumerator GetT2DPhoto()
    {
        // Pixels are read after this frame has rendered, and the canvas hidden just before is left
        // out of it.
        yield return new WaitForEndOfFrame();
        t2dPhoto = new Texture2D(Screen.width, Screen.height);
        t2dPhoto.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
        t2dPhoto.Apply();

        endTakingPickture();
        // Index 0 opens the save screen; any other value returns through the parent UIBase.
        if (whereIn == 0)
        {//登录界面拍照
            UIManager.OpenUI("UISavePhoto", null);
        }
        else
        {
            UIBase uibase = transform.parent.GetComponent<UIBase>();
            if(uibase)
            {
                uibase.OnBack();
            }
        }
    }

    void onTakingPickture()
    {
        IsTakingPickture = true;
        if (needHideCanvas != null)
        {
            needHideCanvas.enabled = false;
        }
    }

    void endTakingPickture()
    {
        IsTakingPickture = false;
        if (needHideCanvas != null)
        {
            needHideCanvas.enabled = true;
        }
    }

    public void ChangeCamIdx()
    {
        // Only indices 0 and 1 are used, so a third device is never chosen.
        currCamIdx = currCamIdx == 0 ? 1 : 0;
        StopCamera();
        PlayCamera();
    }

}
