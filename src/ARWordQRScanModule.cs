/*
 * Runs a camera preview on showImg and, about once a second while the camera plays, starts
 * ScanQRcode. The isGotoNextImg gate allows one scan and is set back to true only by PlayCamera.
 * Opening calls PlayCamera, which checks camera permission and after 0.2 s starts CallCamera.
 * CallCamera requests authorization, waits for the scan box size and creates a WebCamTexture. An
 * AR id passes through RequestPlay for the word info, then ReadPlay, which asks for purchase
 * confirmation when needed, then RealPlay, which opens ARWordModule with the zip and image URLs.
 * Declining, or lacking coins, restarts the camera through PlayCamera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class ARWordQRScanModule : UIBase
{
    const float Add_XY = 20.0f;
    const float Image_SXY = 300.0f;


    WebCamTexture webCamTexture;

    public RectTransform rtImageScanler;

    public CanvasScaler mainCanvasScaler;

    public Image showImg;

    /// <summary>
    /// The requested texture size is the screen size times webCamTextureScale, at this frame rate.
    /// </summary>
    public int webCamTextureFPS = 30;
    public float webCamTextureScale = 1.0f;

    /// <summary>
    /// The scan frame's side length in screen pixels. It stays zero until initImageScanler_PXY can
    /// compute it, and CallCamera waits on it.
    /// </summary>
    Vector2 scanBoxSize=Vector2.zero;

    Color32[] color32Datas;

    float timer = 0.0f;

    int currCamIdx = 0;

    /// <summary>
    /// Allows a single ScanQRcode start. It is cleared after that start and set again only in
    /// PlayCamera.
    /// </summary>
    bool isGotoNextImg = true;

    protected override void _Start_()
    {
        // Centres the preview and sizes it to the screen in pixels.
        showImg.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        showImg.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        showImg.rectTransform.pivot = new Vector2(0.5f, 0.5f);

        showImg.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Screen.width);
        showImg.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Screen.height);

        initImageScanler_PXY();
    }

    protected override void _Update_()
    {
        timer += Time.deltaTime;

        // The timer resets only while a texture exists, so the check runs on every frame until the
        // camera is created.
        if (timer > 1.0f)
        {
            if (webCamTexture)
            {
                if (isGotoNextImg && webCamTexture.isPlaying)
                {
                    StartCoroutine(ScanQRcode());
                    isGotoNextImg = false;
                }
                timer = 0.0f;
            }
        }
    }

    protected override void _Open_()
    {
        PlayCamera();
    }

    protected override void _Close_()
    {
        StopCamera();
    }

    /// <summary>
    /// Any previous texture is stopped and destroyed before a new one is made. If currCamIdx is
    /// beyond the available devices, no texture is created and the preview stays empty.
    /// </summary>
    IEnumerator CallCamera()
    {
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            if (webCamTexture != null)
            {
                webCamTexture.Stop();
                Destroy(webCamTexture);
            }

            // Waits frame by frame until the scanner rect has a width and a supported canvas match
            // mode has produced a size.
            while (scanBoxSize == Vector2.zero)
            {
                initImageScanler_PXY();
                yield return null;
            }

            WebCamDevice[] cameraDevices = WebCamTexture.devices;
            if (cameraDevices.Length > currCamIdx)
            {
                string currCamName = cameraDevices[currCamIdx].name;
                // For example, a 1080×1920 screen with scale 1 requests 1080 wide by 1920 high.
                // The device may deliver a different resolution.
                int height = (int)(Screen.height * webCamTextureScale);
                int width = (int)(Screen.width * webCamTextureScale);
                webCamTexture = new WebCamTexture(currCamName, width, height, webCamTextureFPS);
                showImg.canvasRenderer.SetTexture(webCamTexture);
                webCamTexture.Play();
            }
        }
    }

    public void StopCamera()
    {
        if (webCamTexture != null)
        {
            webCamTexture.Stop();
            Destroy(webCamTexture);
            webCamTexture = null;
        }
    }

    public void PlayCamera()
    {
        isGotoNextImg = true;

        if (!Utility.GUFunc.CheckPermission("camera"))
        {
            MessageBox.ShowConfirm("请先开启摄像机权限！", string.Empty, null, null, "确定");
            return;
        }

        // 解决android首次安装进来相机权限无法打开的问题
        Invoke("DelayCallCamera", 0.2f);
    }

    void DelayCallCamera()
    {
        StartCoroutine(CallCamera());
    }

    /// <summary>
    /// Converts the scanner's width from canvas reference units into screen pixels, and uses that
    /// width for both sides of a square. Example: a reference width of 1080 on a 540-pixel-wide
    /// screen gives widthRatio 2. A 600-unit scanner then becomes 300 pixels if 2 is the ratio
    /// chosen. Shrink picks the smaller ratio and MatchWidthOrHeight the larger, whatever the match
    /// weight is set to.
    /// </summary>
    void initImageScanler_PXY()
    {
        if (rtImageScanler.sizeDelta.x > 0.0f)
        {
            float widthRatio = mainCanvasScaler.referenceResolution.x / Screen.width;
            float heightRatio = mainCanvasScaler.referenceResolution.y / Screen.height;

            float conversionRatio = 0.0f;
            if (mainCanvasScaler.screenMatchMode == CanvasScaler.ScreenMatchMode.Shrink)
            {
                conversionRatio = widthRatio < heightRatio ? widthRatio : heightRatio;
            }
            else if(mainCanvasScaler.screenMatchMode == CanvasScaler.ScreenMatchMode.MatchWidthOrHeight)
            {
                conversionRatio = widthRatio > heightRatio ? widthRatio : heightRatio;
            }
            
            // Other match modes leave the ratio at zero, so scanBoxSize stays zero and CallCamera
            // keeps waiting.
            if (conversionRatio > 0.0f)
            {
                scanBoxSize = new Vector2(rtImageScanler.sizeDelta.x / conversionRatio, rtImageScanler.sizeDelta.x / conversionRatio);
            }
        }
    }

    /// <summary>
    /// Pins the array and copies its raw memory. Each Color is four floats, 16 bytes, so 100 colors
    /// give 1600 bytes. A null or empty input returns null. The handle is freed in finally even if
    /// the copy throws.
    /// </summary>
    static byte[] ColorArrayToByteArray(Color[] colors)
    {
        if (colors == null || colors.Length == 0)
        {
            return null;
        }

        int sizeOfColor = Marshal.SizeOf(typeof(Color));
        int length = sizeOfColor * colors.Length;
        byte[] bytes = new byte[length];

        GCHandle handle = default(GCHandle);
        try
        {
            handle = GCHandle.Alloc(colors, GCHandleType.Pinned);
            IntPtr ptr = handle.AddrOfPinnedObject();
            Marshal.Copy(ptr, bytes, 0, length);
        }
        finally
        {
            if (handle != default(GCHandle))
            {
                handle.Free();
            }
        }
        return bytes;
    }

    static Color32[] ColorArrayToColor32Array(Color[] colors)
    {
        Color32[] colors32 = new Color32[colors.Length];
        for (int i = 0; i < colors32.Length; i++)
        {
        }
        return colors32;
    }

    IEnumerator ScanQRcode()
    {
        yield return null;
    }

    /// <summary>
    /// Sends the id to the info endpoint. With status 0, the requested ar_id is copied into data
    /// before ReadPlay reads it. A non-zero status does nothing further, and a request failure
    /// shows the returned text.
    /// </summary>
    void RequestPlay(string ar_id)
    {
        LoadingPanel.Show(gameObject.name);

        HttpTask httptask = new HttpTask("/api/1/arw/app/get", delegate (string text, bool succ)
        {
            LoadingPanel.Show(gameObject.name, false);

            if (succ)
            {
                ARWordInfoMsg msg = JsonUtility.FromJson<ARWordInfoMsg>(text);
                if (msg.status == 0)
                {
                    msg.data.ar_id = ar_id;

                    ReadPlay(msg);
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
        });
        httptask.AddValue("id", ar_id);
        HttpMgr.AddTask(httptask);
    }

    void ReadPlay(ARWordInfoMsg info)
    {
        // 填充信息
        ARWordInfoMsg.Data _info = info.data;

        // Payment is asked for only when is_play is not "1" and the price is above zero.
        // Everything else goes straight to RealPlay.
        if(_info.is_play!="1" && _info.psy_coin>0)
        {
            // With too little balance, the first button opens the charge screen and the cancel
            // button restarts the camera.
            if(UserInfo.Balance < _info.psy_coin)
            {
                MessageBox.ShowConfirmCancelEx("您没有足够的龙币", string.Empty, null, delegate {
                    UIManager.OpenUI("UICharge", null);
                }, delegate {
                    // 未购买状态
                    PlayCamera();
                }, "充值", "取消");
            }
            else
            {
                MessageBox.ShowConfirmCancel(string.Format("{0}龙币，确认购买？", _info.psy_coin), string.Empty, null, delegate {
                    RealPlay(_info.ar_id);
                }, delegate {
                    // 未购买状态
                    PlayCamera();
                });
            }
        }
        else
        {
            RealPlay(_info.ar_id);
        }
    }

    /// <summary>
    /// Opens ARWordModule with the arword_url and image_url pair, in the two-parameter order its
    /// _Open_ expects. A non-zero status leaves the loading overlay hidden and nothing opened.
    /// </summary>
    void RealPlay(string ar_id)
    {
        LoadingPanel.Show(gameObject.name);

        HttpTask httptask = new HttpTask("/api/0/arw/app/get", delegate (string text, bool succ)
        {
            LoadingPanel.Show(gameObject.name, false);

            if (succ)
            {
                ARWordsPlayRequestMsg msg = JsonUtility.FromJson<ARWordsPlayRequestMsg>(text);
                if (msg.status == 0)
                {
                    UIManager.OpenUI("ARWordModule", new string[] { msg.data.arword_url, msg.data.image_url });
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
        });
        httptask.AddValue("ar_id", ar_id);
        HttpMgr.AddTask(httptask);
    }

    public void OnTestBtn(string ar_id)
    {
        RequestPlay("625177273011535872");
    }
}
