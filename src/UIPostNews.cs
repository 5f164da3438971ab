/*
 * Collects a title, a body and up to five images, then publishes them as a news post. Images come
 * from the album picker in takePhotoLibary, whose JSON reply LoadTexture loads, or from the
 * TakePhotoModule screen, whose texture SaveT2DPhoto saves when this panel reopens.
 * thumbnail_paths and image_paths grow and shrink together, index for index. UpdateImgs maps them
 * onto the photo slots using sprites cached by path. Posting fetches STS credentials, uploads each
 * image to OSS, then sends the resulting URLs with the text to the publish endpoint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Utility;

public class UIPostNews : UIBase
{
    /// <summary>
    /// True from OnClickPost until the publish reply or a failure; while it is set, Clear keeps all
    /// selections.
    /// </summary>
    [System.NonSerialized]
    public bool isPostting = false;

    public TakePhotoLibary takePhotoLibary;
    public UploadImgs2AliyunossLibary uploadImgs2AliyunossLibary;
    public RectTransform selectformPnl;
    public RectTransform selectformBtnPnl;
    public InputField Title_InputField;
    public InputField Info_InputField;


    const int maxSelPicCount = 5;
    /// <summary>
    /// Sprites keyed by thumbnail path or saved photo path. Clear destroys them, but deleting a
    /// slot does not.
    /// </summary>
    Dictionary<string, Sprite> dicSpritesCache = new Dictionary<string, Sprite>();
    private List<string> image_paths = new List<string>();
    private List<string> thumbnail_paths = new List<string>(); 

    /// <summary>
    /// Set false only before opening the camera screen, so the next _Open_ keeps the selections and
    /// picks up the photo. _Open_ sets it back to true.
    /// </summary>
    bool isOpenClear = true;
    int currAddImgIdx = -1;
    int currUploadCount = 0;
    
    /// <summary>
    /// One photo slot found under PhotosPanel as ItemN, where N is its child index.
    /// </summary>
    public struct Item
    {
        public Transform photosPanel;
        public Image Img;//头像
        public Button AddBtn;
        public Button DelBtn;
    };

    Item[] items;
    protected override void _Start_()
    {
        var view = _BodyPart_.FindChild("PhotosPanel");
        items = new Item[view.childCount];
        // The slot count comes from PhotosPanel's child count. Each child must therefore be named
        // Item0, Item1 and so on, with Image, Add_BTN and Del_BTN under it.
        for (int i = 0; i < items.Length; ++i)
        {
            items[i].photosPanel = view.FindChild("Item" + i).GetComponent<Transform>();
            items[i].Img = items[i].photosPanel.FindChild("Image").GetComponent<Image>();
            items[i].AddBtn = items[i].photosPanel.FindChild("Add_BTN").GetComponent<Button>();
            items[i].DelBtn = items[i].photosPanel.FindChild("Del_BTN").GetComponent<Button>();
            // A horizontal fill at full amount with preserved aspect draws the whole sprite at its
            // own aspect ratio.
            items[i].Img.type = Image.Type.Filled;
            items[i].Img.fillMethod = Image.FillMethod.Horizontal;
            items[i].Img.fillOrigin = 0;
            items[i].Img.fillAmount = 1f;
            items[i].Img.preserveAspect = true;
        }

        selectformPnl.gameObject.SetActive(false);

        UpdateImgs();
    }

    protected override void _Update_()
    {

    }

    protected override void _OnEnable_()
    {

    }

    protected override void _Open_()
    {        
        // A normal open wipes the form, but Clear skips the wipe while a post is running.
        if (isOpenClear)
        {
            Clear();
            UpdateImgs();
        }
        else
        {
            isOpenClear = true;
            //续接上一次拍摄的图片
            if (STCamDeviceController.t2dPhoto != null)
            {
                t2dPhoto = STCamDeviceController.t2dPhoto;
                // The photo is copied into this panel's own field because SaveT2DPhoto reads
                // t2dPhoto, not the camera controller.
                StartCoroutine("SaveT2DPhoto");
            }
        }
    }

    protected override void _Close_()
    {

    }

    void Clear()
    {
        if (isPostting == false)
        {
            // Only the sprites are destroyed. The lists and input fields are reset, so the next
            // UpdateImgs shows a single add slot.
            foreach (var sprite in dicSpritesCache.Values)
            {
                GameObject.DestroyObject(sprite);
            }
            dicSpritesCache.Clear();
            thumbnail_paths.Clear();
            image_paths.Clear();
            Title_InputField.text = string.Empty;
            Info_InputField.text = string.Empty;
        }
    }

    /// <summary>
    /// Slots below the image count show their sprite and a delete button, and the slot at the count
    /// shows only the add button. Later slots show nothing. With two images and five slots, slots 0
    /// and 1 show images, slot 2 shows the add button and slots 3 and 4 are empty. With as many
    /// images as slots, no add button shows.
    /// </summary>
    void UpdateImgs()
    {
        for (int i = 0; i < items.Length; ++i)
        {
            Sprite sprite;
            if (i < thumbnail_paths.Count)
            {
                // A path missing from the cache leaves the slot with whatever sprite it had.
                if (dicSpritesCache.TryGetValue(thumbnail_paths[i], out sprite))
                {
                    items[i].Img.sprite = sprite;
                }
                items[i].Img.gameObject.SetActive(true);
                items[i].AddBtn.gameObject.SetActive(false);
                items[i].DelBtn.gameObject.SetActive(true);
            }
            else if (i == thumbnail_paths.Count)
            {
                if (i < items.Length)
                {
                    items[i].Img.gameObject.SetActive(false);
                    items[i].AddBtn.gameObject.SetActive(true);
                    items[i].DelBtn.gameObject.SetActive(false);
                }
            }
            else
            {
                items[i].Img.gameObject.SetActive(false);
                items[i].AddBtn.gameObject.SetActive(false);
                items[i].DelBtn.gameObject.SetActive(false);
            }

        }
    }
    public void OnClickPost()
    {
        LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
        if (!UserInfo.IsLogin)
        {
            MessageBox.ShowConfirm("您尚未登录", string.Empty, null, null, "确定");
            return;
        }
        // Checks run in order: login, post in progress, empty title, empty body. The first that
        // fails shows a prompt and stops.
        if (isPostting == true)
        {
            MessageBox.ShowConfirm("正在上传中", string.Empty, null, null, "确定");
            return;
        }
        else if (string.IsNullOrEmpty(Title_InputField.text))
        {
            MessageBox.ShowConfirm("标题不能为空", string.Empty, null, null, "确定");
            return;
        }
        else if (string.IsNullOrEmpty(Info_InputField.text))
        {
            MessageBox.ShowConfirm("内容不能为空", string.Empty, null, null, "确定");
            return;
        }
        isPostting = true;
        // One STS credential request per image; each reply starts an upload. The post goes out
        // when every upload has answered with its URL, with URLs in reply order, not selection
        // order; the loading panel stays up until then, or until one fails.
        if (image_paths.Count > 0)
        {
            LoadingPanel.Show(gameObject.name);
            currUploadCount = image_paths.Count;
            List<string> fileUrls = new List<string>();
            for (int i = 0; i < image_paths.Count;++i)
            {
                // path is declared inside the loop, so each callback sees its own image.
                string path = image_paths[i];
                // The extension is the text after the last dot, e.g. "jpg" for "/a/b/pic.jpg". A
                // path without a dot yields the whole path.
                string file_ext = path.Substring(path.LastIndexOf('.') + 1);
                HttpTask task = new HttpTask("/api/0/sts/get", (string text, bool succ) =>
                {
                    if (succ)
                    {
                        AliyunOssSTSMsg msg = JsonUtility.FromJson<AliyunOssSTSMsg>(text);
                        if (msg.status == 0)
                        {
                            fileUrls.Add(msg.data.uri);
                            // The upload answers its URL, or an empty string when it failed.
                            uploadImgs2AliyunossLibary.Upload(msg.data.uri, path, msg.data.access_key_id, msg.data.access_key_secret, msg.data.security_token, "media-bucket", (arg) =>
                            {
                                if (string.IsNullOrEmpty(arg))
                                {
                                    isPostting = false;
                                    LoadingPanel.Show(gameObject.name, false);
                                    MessageBox.ShowOnlyText("图片上传失败");
                                    return;
                                }
                                currUploadCount -= 1;
                                if (currUploadCount <= 0)
                                {
                                    LoadingPanel.Show(gameObject.name, false);
                                    Post2Server(fileUrls.ToArray());
                                }
                            });
                        }
                        else
                        {
                            // A non-zero status stops the post: this image is never uploaded, so
                            // currUploadCount stays above zero and Post2Server is not reached.
                            isPostting = false;
                            MessageBox.ShowOnlyText(msg.msg);
                        }
                    }
                    else
                    {
                        isPostting = false;
                        MessageBox.ShowOnlyText(text);
                    }
                    // Both failure branches above clear isPostting, so this hides the panel only
                    // on failure. On success the panel stays up through the upload.
                    if (!isPostting)
                    {
                        LoadingPanel.Show(gameObject.name, false);
                    }
                });
                task.AddValue("file_ext", file_ext);
                HttpMgr.AddTask(task);
            }
        }
        else
        {
            // With no images the post goes out at once with a null image list.
            Post2Server(null);
        }
    }

    /// <summary>
    /// Publishes the title, body and comma-joined image URLs. On any reply it clears isPostting and
    /// hides its own loading panel; on status 0 it also closes this panel and opens UINewsList.
    /// </summary>
    void Post2Server(string[] images)
    {
        LoadingPanelEx.Show(gameObject.name);
        HttpTask task = new HttpTask("/api/0/school_message/publish_message", (string text, bool succ) =>
        {
            if (succ)
            {
                NewsPostMessageMsg msg = JsonUtility.FromJson<NewsPostMessageMsg>(text);
                if (msg.status == 0)
                {
                    MessageBox.ShowConfirm("发送成功", string.Empty, null, null, "确定");
                    OnBack();
                    UIManager.OpenUI("UINewsList");
                }
                else
                {
                    // The failure prompt keeps its text as is; msg.msg carries the server's reason.
                    MessageBox.ShowConfirm("发送成功失败：images " + msg.msg, string.Empty, null, null, "确定");
                }
            }
            else
            {
                MessageBox.ShowConfirm(text, string.Empty, null, null, "确定");
            }
            isPostting = false;
            LoadingPanelEx.Show(gameObject.name, false);
        });
        task.AddValue("content", Info_InputField.text);
        task.AddValue("images", Utility.GUFunc.mergeStringsByTarget(images,","));
        task.AddValue("title", Title_InputField.text);
        HttpMgr.AddTask(task);
    }

    public void OnClickAddImg(int idx)
    {
        LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
        currAddImgIdx = idx;
        selectformPnl.gameObject.SetActive(true);
    }

    /// <summary>
    /// Removes the slot's entry from both path lists at the same index, and an index past the image
    /// count does nothing. The slot's sprite stays cached until Clear.
    /// </summary>
    public void OnClickDelImg(int idx)
    {
        LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
        if (idx < thumbnail_paths.Count)
        {
            thumbnail_paths.RemoveAt(idx);
            if (idx < image_paths.Count)
            {
                image_paths.RemoveAt(idx);
            }
            UpdateImgs();
        }
    }

    /// <summary>
    /// JSON shape of the album picker's reply. JsonUtility needs these types serializable, with
    /// public fields named as in the JSON.
    /// </summary>
    [System.Serializable]
    public struct DataItem
    {
        public string image_path;
        public string thumbnail_path;
    }

    [System.Serializable]
    public struct DataItems
    {
        public int count;
        public DataItem[] items;
    }
    IEnumerator LoadTexture(string thumbnail_path, string image_path)
    {
        string path = "file:///" + thumbnail_path;
        using (WWW www = new WWW(path))
        {
            yield return www;
            if (null == www.error)
            {
                Sprite sprite = null;
                if (www.texture != null)
                {
                    sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                }
                if (sprite != null)
                {
                    // The guard keeps Dictionary.Add from throwing when the same thumbnail is
                    // picked twice, but the paths are still appended again.
                    if (!dicSpritesCache.ContainsKey(thumbnail_path))
                    {
                        dicSpritesCache.Add(thumbnail_path, sprite);
                    }
                    thumbnail_paths.Add(thumbnail_path);
                    image_paths.Add(image_path);

                    UpdateImgs();
                }
            }
        }
    }

    public void selectformBtnClick(int idx)
    {
        // The limit is checked first, so a full set of five blocks every choice, cancel included.
        if (image_paths.Count >= maxSelPicCount)
        {
            MessageBox.ShowConfirm("最多上传5张图片", string.Empty, null, null, "确定");
            return;
        }
        LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
        if (idx == 0)//拍摄
        {
            isOpenClear = false;
            selectformPnl.gameObject.SetActive(false);
            UIManager.OpenUI("TakePhotoModule");
        }
        else if (idx == 1)//相册
        {
            selectformPnl.gameObject.SetActive(false);
            // The picker is told how many more images fit, and its reply is clamped again. With
            // three chosen and four returned, only the first two load.
            takePhotoLibary.Call("TakePhotoThumbnails", (maxSelPicCount - image_paths.Count).ToString(), (arg) =>
            {
                DataItems picked = JsonUtility.FromJson<DataItems>(arg);
                int loadCount = maxSelPicCount - image_paths.Count;//max remain select count
                loadCount = (loadCount > picked.items.Length) ? picked.items.Length : loadCount;
                for (int i = 0; i < loadCount; ++i)
                {
                    if (image_paths.Count < maxSelPicCount)
                    {
                        StartCoroutine(LoadTexture(picked.items[i].thumbnail_path, picked.items[i].image_path));
                    }
                }
            });
        }
        else if (idx == 2)//cancel
        {
            selectformPnl.gameObject.SetActive(false);
        }
    }
    Texture2D t2dPhoto = null;
    /// <summary>
    /// Waits one frame, then writes the camera texture as a JPG under AppConfig.ImageSavePath with
    /// a timestamp name, using that one path as both thumbnail and image. The sprite is built from
    /// the texture itself, not from the saved file.
    /// </summary>
    IEnumerator SaveT2DPhoto()
    {
        yield return null;
        if (t2dPhoto != null)
        {
            byte[] jpgBytes = t2dPhoto.EncodeToJPG();
            string path = string.Format("{0}/{1}.jpg", AppConfig.ImageSavePath, DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-ms"));
            File.WriteAllBytes(path, jpgBytes);
            Debug.Log(path);
            Sprite sprite = Sprite.Create(t2dPhoto, new Rect(0, 0, t2dPhoto.width, t2dPhoto.height), new Vector2(0.5f, 0.5f));
            if (sprite != null)
            {
                if (!dicSpritesCache.ContainsKey(path))
                {
                    dicSpritesCache.Add(path, sprite);
                }
                thumbnail_paths.Add(path);
                image_paths.Add(path);
                UpdateImgs();
            }
        }
    }
}
