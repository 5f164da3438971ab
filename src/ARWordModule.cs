/*
 * Shows an AR word model, taken from a zip URL, over a live camera feed, together with a base
 * plate, a companion character and a Chinese/English caption. On open, the view is reset and the
 * zip and image URLs are read from the open parameters. CheckModel then does one of three things:
 * it reuses a model cached under the zip file name, loads the already extracted word.ab, or queues
 * the zip for download and loads word.ab afterwards. LoadAssetBundleModel instantiates the bundle
 * object under opObj, caches it, and activates it only if it still matches the current URL.
 * ShowCNENname fills the caption from word.txt. The loading overlay is registered under this
 * object's name and is hidden by whichever path finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ARWordModule : UIBase
{
    /// <summary>
    /// Checked by CheckClear on the next open. When it is true, every cached model is destroyed,
    /// ZipMgr is cleared and the flag is reset to false.
    /// </summary>
    public static bool IsNeedClear = false;

    public Camera ARCamera;


    public STCamDeviceController stCamDeviceController;

    public InteractiveLuobotu interactiveLuobotu;

    public Text txtCNEN;

    public InteractiveOPObj opObj;

    public GameObject dibanObj;

    public GameObject[] autoHideBtns;

    public GameObject txtBGImgObj;

    public GameObject ImgGuide;  

    public Text txtdiban;

    /// <summary>
    /// Keyed by zip file name, e.g. "0-001.zip". The models are parented under opObj and stay
    /// across opens until CheckClear empties the cache.
    /// </summary>
    Dictionary<string, InteractiveModel> cacheModels = new Dictionary<string, InteractiveModel>();

    /// <summary>
    /// Set on each open, from openParams[0] or from a fixed fallback. Async callbacks read it again
    /// later to tell whether their result is still the current word.
    /// </summary>
    string arword_zip_url;
    string image_url;

    /// <summary>
    /// Reflects the base plate's activeSelf. The setter also refreshes the toggle label, so the
    /// label and the plate stay in step.
    /// </summary>
    public bool IsShowDibian
    {
        get
        {
            return dibanObj.activeSelf;
        }
        set
        {
            dibanObj.SetActive(value);
            updateDibanTxt();
        }
    }

    protected override void _Start_()
    {
        opObj.LookAtCamera = ARCamera;
    }

    protected override void _Update_()
    {
        // Any touch shows the auto-hide buttons again and restarts their five-second hide timer.
        if(Input.touchCount>0)
        {
            AutoHideButtons();
        }
    }

    protected override void _Open_()
    {
        // Runs first, so that a pending clear removes stale models before CheckModel looks in the
        // cache.
        CheckClear();

        HideButtons();
        interactiveLuobotu.gameObject.SetActive(false);

        IsShowDibian = false;
        txtBGImgObj.SetActive(false);

        // Deactivates every cached model whose key is not empty. CheckModel then activates the one
        // it picks.
        ShowModel(string.Empty);

        txtCNEN.text = string.Empty;

        // Exactly two params are expected, in the order zip URL then image URL. Any other count
        // falls back to a fixed zip URL with no image.
        if (openParams != null && openParams.Length==2)
        {
            arword_zip_url = openParams[0].ToString();
            image_url = openParams[1].ToString();
        }
        else
        {
            arword_zip_url = "http://203.0.113.15/resources/test.zip";
            image_url = string.Empty;
        }

        CheckModel();
        if (stCamDeviceController)
        {
            stCamDeviceController.PlayCamera();
        }
    }

    protected override void _Close_()
    {
        if (stCamDeviceController)
        {
            stCamDeviceController.StopCamera();
        }
    }

    public void OnModelMiddle()
    {
        opObj.Set2LookAtObj();
    }

    public void TakePhoto()
    {
        if (stCamDeviceController)
        {
            stCamDeviceController.TakePhoto(0);
        }
    }

    /// <summary>
    /// Returns the first cached model whose GameObject is active, or null if none is. If several
    /// are active, dictionary enumeration order decides which one is returned.
    /// </summary>
    InteractiveModel GetCurrOPModel()
    {
        foreach(var _pair in cacheModels)
        {
            if(_pair.Value.gameObject.activeSelf)
            {
                return _pair.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// Activates only the entry whose key equals modelName. A name that is not in the cache hides
    /// them all.
    /// </summary>
    void ShowModel(string modelName)
    {
        foreach (var _pair in cacheModels)
        {
            _pair.Value.gameObject.SetActive(_pair.Key == modelName);
        }
    }

    /// <summary>
    /// The callback arrives later, so it re-checks IsActived and compares against the current
    /// arword_zip_url, because the module may have closed or been reopened for another word in the
    /// meantime. The cache key is zipfilename, so only the first object in objs is instantiated.
    /// Later objects find that key, set isInCache and reuse the same model.
    /// </summary>
    void LoadAssetBundleModel(string abfilename,string zipfilename)
    {
        AssetBundleLoader.ABTask task = new AssetBundleLoader.ABTask(abfilename, delegate (string text, UnityEngine.Object[] objs)
        {
            // Hidden before the result is inspected, so success, failure and an early return all
            // clear the overlay.
            LoadingPanelEx.Show(gameObject.name,false);

            if (text == "succ")
            {
                if(objs!=null&& IsActived)
                {
                    // Derived again at callback time. If this load was for "0-001.zip" but the
                    // module now shows another zip, the model is cached but deactivated.
                    string currzipfilename = Utility.GUFunc.URLToFileName(arword_zip_url);
                    for (int i = 0; i < objs.Length; i++)
                    {
                        // Stops processing the remaining objects if the module closed during the
                        // loop.
                        if (!IsActived)
                            return;

                        bool isInCache = false;

                        InteractiveModel currOPModel = null;
                        if (!cacheModels.TryGetValue(zipfilename,out currOPModel))
                        {
                            GameObject go = (GameObject)GameObject.Instantiate(objs[i]);
                            if (opObj != null)
                            {
                                go.transform.SetParent(opObj.transform, false);
                            }

                            currOPModel = go.AddComponent<InteractiveModel>();
                            currOPModel.Arword_zip_url = arword_zip_url;

                            // An AudioSource is added if the prefab lacks one, before GetAudio
                            // runs with mp3Name "word" and the zip URL.
                            if (currOPModel.GetComponent<AudioSource>() == null)
                            {
                                currOPModel.gameObject.AddComponent<AudioSource>();
                            }
                            currOPModel.mp3Name = "word";
                            currOPModel.GetAudio();

                            // Falls back to a legacy Animation component on the instance root.
                            if (currOPModel.Anim == null)
                            {
                                currOPModel.Anim = currOPModel.gameObject.GetComponent<Animation>();
                            }

                            cacheModels.Add(zipfilename, currOPModel);
                        }
                        else
                        {
                            isInCache = true;
                        }

                        Debug.Log("currzipfilename:"+ currzipfilename +" zipfilename:"+zipfilename);

                        // 0-001.zip
                        if (currzipfilename == zipfilename)
                        {
                            currOPModel.gameObject.SetActive(true);

                            if(currOPModel.Anim)
                            {
                                currOPModel.Anim.Play();
                            }

                            // The companion's intro audio plays only for a freshly instantiated
                            // model. A cache hit skips PlayInAudio here.
                            if (!isInCache)
                            {
                                interactiveLuobotu.mp3Name = "rabbit";
                                interactiveLuobotu.Arword_zip_url = arword_zip_url;
                                interactiveLuobotu.PlayInAudio();
                            }
                            
                            interactiveLuobotu.gameObject.SetActive(true);
                            interactiveLuobotu.GetAudio();

                            IsShowDibian = true;

                            AutoHideButtons();

                            // Waits 1.5 s before turning opObj toward the newly shown model.
                            DelayLookAt();


                            ShowCNENname(zipfilename);
                        }
                        else
                        {
                            currOPModel.gameObject.SetActive(false);
                        }
                    }
                }
            }
            else
            {
                // A failed load is only logged. The overlay was already hidden above.
                Debug.Log(text);
            }
        });

        AssetBundleLoader.AddTask(task);
    }

    /// <summary>
    /// Builds the path {ZipFilePath}/{folder}/word.txt, turns CRLF line breaks into commas and
    /// splits on commas. The first two entries are each split on '='. For example,
    /// "JM_CN=兔子\r\nJM_EL=rabbit" gives the caption "兔子 rabbit" and shows the caption background. A
    /// missing file, fewer than two entries, or an entry without exactly one '=' leaves the caption
    /// empty, as _Open_ set it. Replace removes every ".zip" in the name, not only the suffix.
    /// </summary>
    void ShowCNENname(string zipfilename)
    {
        // "0-001.zip".Replace(".zip", string.Empty)

        string folderName = zipfilename.Replace(".zip", string.Empty);
        
        // rabbit/word.txt
        string wordTxtPath = string.Format("{0}/{1}/word.txt", AppConfig.ZipFilePath, folderName);

        if (System.IO.File.Exists(wordTxtPath))
        {
            using (System.IO.FileStream fs = System.IO.File.Open(wordTxtPath, System.IO.FileMode.Open))
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(fs);
                string strFileText = sr.ReadToEnd();
                sr.Close();
                fs.Close();

                // JM_CN=兔子,JM_EL=rabbit
                strFileText = strFileText.Replace("\r\n", ",");
                string[] entries = strFileText.Split(',');

                // JM_CN=兔子
                // JM_EL=rabbit
                if (entries.Length >= 2)
                {
                    // JM_CN;兔子
                    string[] cnParts = entries[0].Split('=');

                    // JM_EL;rabbit
                    string[] enParts = entries[1].Split('=');

                    // 兔子 rabbit
                    if (cnParts.Length == 2 && enParts.Length == 2)
                    {
                        txtCNEN.text = string.Format("{0} {1}", cnParts[1], enParts[1]);
                        txtBGImgObj.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses between three paths by cache and file presence: a cached model, an existing word.ab
    /// on disk, or a download through ZipTask. The overlay is shown first and each path hides it
    /// when it finishes.
    /// </summary>
    void CheckModel()
    {
        LoadingPanelEx.Show(gameObject.name, true);

        // Clears the companion's currAC before any path assigns new audio.
        interactiveLuobotu.currAC = null;

        // 0-001.zip
        string zipfilename = Utility.GUFunc.URLToFileName(arword_zip_url);
        
        if (cacheModels.ContainsKey(zipfilename))
        {
            ShowModel(zipfilename);

            IsShowDibian = true;

            interactiveLuobotu.gameObject.SetActive(true);

            interactiveLuobotu.Arword_zip_url = arword_zip_url;
            interactiveLuobotu.PlayInAudio();

            interactiveLuobotu.GetAudio();

            ShowCNENname(zipfilename);

            AutoHideButtons();

            // The cached model already exists, so the look-at runs immediately rather than after a
            // delay.
            RealLookAt();

            // Only the cached path hides the overlay here; the other paths hide it in the bundle
            // callback, or in the download callback when the download fails or has no word.ab.
            LoadingPanelEx.Show(gameObject.name, false);
        }
        else
        {
            // Also runs on the uncached paths. LoadAssetBundleModel schedules another look-at once
            // the model appears.
            RealLookAt();

            // 0-001
            string folderName = zipfilename.Replace(".zip", string.Empty);

            // For example, "0-001.zip" maps to {ZipFilePath}/0-001/word.ab.
            string abfilename = string.Format("{0}/{1}/word.ab", AppConfig.ZipFilePath, folderName);

            // ab is exists!
            if (System.IO.File.Exists(abfilename))
            {
                LoadAssetBundleModel(abfilename, zipfilename);
            }
            else
            {
                // download-down-loading...
                ZipTask ziptask = new ZipTask(arword_zip_url, delegate (bool succ, string txt)
                {
                    if (succ)
                    {
                        // After a successful download, the bundle is expected at the same
                        // extracted path. If it is not there, the overlay is hidden and a message
                        // is shown, but only while the module is open.
                        if (System.IO.File.Exists(abfilename))
                        {
                            LoadAssetBundleModel(abfilename, zipfilename);
                        }
                        else
                        {
                            LoadingPanelEx.Show(gameObject.name, false);
                            if (IsActived)
                            {
                                MessageBox.ShowOnlyText("zip包里不存在 word.ab");
                            }
                        }
                    }
                    else
                    {
                        // A failed download only hides the overlay and logs the text.
                        LoadingPanelEx.Show(gameObject.name, false);
                        Debug.Log(txt);
                    }
                });

                ZipMgr.AddTask(ziptask);
            }
        }
    }

    void DelayLookAt()
    {
        // Invoke calls the method by name, so RealLookAt must keep that name for the delay to
        // work.
        Invoke("RealLookAt", 1.5f);
    }

    void RealLookAt()
    {
        OnModelMiddle();
    }

    /// <summary>
    /// The label names the action the next tap performs: the hide caption while the plate is
    /// visible, the show caption while it is hidden.
    /// </summary>
    void updateDibanTxt()
    {
        if(IsShowDibian)
        {
            txtdiban.text = "隐藏底板";
        }
        else
        {
            txtdiban.text = "显示底板";
        }
    }

    public void showDiban()
    {
        IsShowDibian = !IsShowDibian;
    }

    /// <summary>
    /// Async callbacks use this to drop their results once the module's GameObject has been
    /// deactivated.
    /// </summary>
    public bool IsActived
    {
        get
        {
            return gameObject.activeSelf;
        }
    }

    void CheckClear()
    {
        // Shows the guide while IsARWordImgGuided returns true, which happens when no flag is
        // stored for the user or nobody is logged in.
        ImgGuide.SetActive(IsARWordImgGuided);

        if (IsNeedClear)
        {
            // Passing true includes inactive children, so hidden cached models are destroyed too.
            InteractiveModel[] models = opObj.gameObject.GetComponentsInChildren<InteractiveModel>(true);
            foreach(var _model in models)
            {
                GameObject.Destroy(_model.gameObject);
            }
            cacheModels.Clear();

            ZipMgr.Clear();

            IsNeedClear = false;
        }
    }

    /// <summary>
    /// Cancels any pending hide before rescheduling, so the buttons stay visible for five seconds
    /// after the latest call.
    /// </summary>
    void AutoHideButtons()
    {
        ShowButtons();

        if (IsInvoking("HideButtons"))
        {
            CancelInvoke("HideButtons");
        }
        Invoke("HideButtons", 5.0f);
    }

    // 隐藏
    void HideButtons()
    {
        for(int i = 0; i < autoHideBtns.Length; i++)
        {
            autoHideBtns[i].SetActive(false);
        }
    }

    // 显示
    void ShowButtons()
    {
        for (int i = 0; i < autoHideBtns.Length; i++)
        {
            autoHideBtns[i].SetActive(true);
        }
    }

    public void ChangeCamIdx()
    {
        stCamDeviceController.ChangeCamIdx();
    }

    /// <summary>
    /// The key combines the user's phone number with a fixed suffix. The getter returns true while
    /// the stored value is 0 or absent, or when no user is logged in. The setter writes 1 only when
    /// given true with a logged-in user, which makes the getter return false afterwards. Assigning
    /// false does nothing.
    /// </summary>
    public static bool IsARWordImgGuided
    {
        get
        {
            if (UserInfo.IsLogin && UserInfo.Self != null)
            {
                return PlayerPrefs.GetInt(UserInfo.Self.PhoneNumber + "ARWordImgGuided", 0) == 0;
            }
            return true;
        }
        set
        {
            if (UserInfo.IsLogin && UserInfo.Self != null && value)
            {
                PlayerPrefs.SetInt(UserInfo.Self.PhoneNumber + "ARWordImgGuided", 1);
            }
        }
    }

    /// <summary>
    /// Stores the flag so the guide stays hidden on later opens for this user.
    /// </summary>
    public void OnImgGuide()
    {
        IsARWordImgGuided = true;
        ImgGuide.SetActive(false);
    }
}
