/*
 * Loads remote images as Sprites, with a disk cache and an in-memory cache keyed by URL. Load
 * answers at once from spriteCache. Otherwise it queues the callback in loadTex, so concurrent
 * requests for one URL share a single DownLoadImageASync coroutine. The coroutine reads the local
 * copy under AppConfig.ImageSavePath when present, or else fetches the URL and writes the image to
 * disk. It then fills spriteCache, fires the queued callbacks and removes the loadTex entry, so a
 * later failure can be retried.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ImageCloud : MonoBehaviour
{
    public class sprCache
    {
        public Sprite spr;
        /// <summary>
        /// Updated to Time.time on each cache hit in Load.
        /// </summary>
        public float last_time;
        public sprCache(Sprite _spr, float lastTime)
        {
            spr = _spr;
            last_time = lastTime;
        }
    }

    public class LoadTex
    {
        /// <summary>
        /// Multicast: later Load calls for the same pending URL are appended with +=, so one result
        /// reaches all of them.
        /// </summary>
        public Action<string, Sprite, Exception> onResult;
        public LoadTex(Action<string, Sprite, Exception> _onResult)
        {
            onResult = _onResult;
        }
    }

    static ImageCloud _This = null;

    private Hashtable spriteCache = Hashtable.Synchronized(new Hashtable());
    private Hashtable loadTex = Hashtable.Synchronized(new Hashtable());

    /// <summary>
    /// Throws on a second instance, so _This and Self refer to the first one created.
    /// </summary>
    public ImageCloud()
    {
        if (_This != null)
        {
            throw new Exception("ImageCloud重复定义");
        }
        _This = this;
    }

    void Start()
    {
        if (!Directory.Exists(AppConfig.ImageSavePath))
        {
            Directory.CreateDirectory(AppConfig.ImageSavePath);
        }
    }

    public void Load(string url, Action<string, Sprite, Exception> onResult)
    {
        if (spriteCache.ContainsKey(url))
        {
            sprCache cache = (sprCache)spriteCache[url];
            cache.last_time = Time.time;
            onResult(url, cache.spr, null);
        }
        else
        {
            if (loadTex.ContainsKey(url))
            {
                LoadTex pending = (LoadTex)loadTex[url];
                pending.onResult += onResult;
            }
            else
            {
                // The loadTex entry must exist before the coroutine starts, because the completion
                // paths look it up by URL.
                loadTex.Add(url, new LoadTex(onResult));
                StartCoroutine(DownLoadImageASync(url));
            }
        }
    }

    /// <summary>
    /// 根据url转换需要保存到本地的名字
    /// </summary>
    public static string URLToImageName(string _url)
    {
        // With a query string, the name is the converted path before '?' plus everything after the
        // last ',' in the URL. If there is no ',', LastIndexOf gives -1 and the whole URL is
        // appended.
        int queryStart = _url.IndexOf('?');
        if (queryStart >= 0)
        {
            string baseName = Utility.GUFunc.URLToFileName(_url.Substring(0, queryStart));
            string suffix = _url.Substring(_url.LastIndexOf(',') + 1);
            return baseName + suffix;
        }
        else
        {
            return Utility.GUFunc.URLToFileName(_url);
        }
    }

    private IEnumerator DownLoadImageASync(string url)
    {
        string filepath = Path.Combine(AppConfig.ImageSavePath, URLToImageName(url));
        if (File.Exists(filepath))
        {
            string loadPath = "file:///" + filepath;

            using (WWW www = new WWW(loadPath))
            {
                yield return www;

                if (www.error == null)
                {
                    Sprite sprite = null;
                    Texture2D tex = www.texture;
                    if (tex != null)
                    {
                        // The loadTex entry is left in place, so the restarted coroutine finds no
                        // file, downloads from the URL and still reaches the callbacks queued for
                        // this request.
                        if (www.size < 1024)  //删除小于1K的图片,重新下载
                        {
                            File.Delete(filepath);
                            StartCoroutine(DownLoadImageASync(url));
                        }
                        else
                        {
                            sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

                            // Added before the one-frame yield below, so a Load during that frame
                            // is answered from the cache while the pending callbacks wait.
                            spriteCache.Add(url, new sprCache(sprite, Time.time));

                            yield return null;

                            ((LoadTex)loadTex[url]).onResult(url, sprite, null);
                            loadTex.Remove(url);
                        }
                    }
                }
                else
                {
                    Debug.Log(www.error);

                    ((LoadTex)loadTex[url]).onResult(url, null, null);
                    loadTex.Remove(url);
                }
            }
        }
        else
        {
            using (WWW www = new WWW(url))
            {
                yield return www;

                if (www.error == null)
                {
                    Sprite sprite = null;
                    Texture2D tex = www.texture;
                    if (tex != null)
                    {
                        // A download under 1 KB is treated as not found: it is reported, not
                        // cached and not saved.
                        if (www.size < 1024)
                        {
                            MessageBox.ShowOnlyText("图片未找到：" + url + " " + www.error);

                            // Like an error: callbacks get a null sprite and the next Load tries again.
                            ((LoadTex)loadTex[url]).onResult(url, null, null);
                            loadTex.Remove(url);
                        }
                        else
                        {
                            sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

                            spriteCache.Add(url, new sprCache(sprite, Time.time));

                            SaveJPG2Local(tex, filepath);

                            yield return null;

                            ((LoadTex)loadTex[url]).onResult(url, sprite, null);
                            loadTex.Remove(url);
                        }
                    }
                }
                else
                {
                    Debug.Log(www.error);

                    ((LoadTex)loadTex[url]).onResult(url, null, null);
                    loadTex.Remove(url);
                }
            }
        }
    }

    private IEnumerator UpLoadImageASync(string url)
    {
        WWW www = new WWW("file:///" + url);
        yield return www.isDone;
    }

    public static ImageCloud Self { get { return _This; } }

    private void SaveJPG2Local(Texture2D tex, string filepath)
    {
        if (tex)
        {
            string filename = Utility.GUFunc.URLToFileName(filepath);
            byte[] bytes = null;
            // The encoder is chosen from the converted file name; a name with none of these
            // extensions leaves bytes null, and nothing is written.
            if (filename.Contains(".jpg") || filename.Contains(".jpeg"))
            {
                bytes = tex.EncodeToJPG();
            }
            else if (filename.Contains(".png"))
            {
                bytes = tex.EncodeToPNG();
            }

            if (bytes != null)
            {
                SaveFile2Local(bytes, filepath);
            }
        }
    }

    private void SaveFile2Local(byte[] bytes, string filepath)
    {
        File.WriteAllBytes(filepath, bytes);
    }

}
