/*
 * Queues and runs media downloads on one component instance, which Start records and uses to
 * create the save folders. Tasks added through AddTask are deduplicated by a URL-derived key and
 * wait in a list. A timer runs every two seconds and moves them into the running list, up to
 * AppConfig.MaxMediaDownloadCount at once. A coroutine per task downloads with WWW and, once the
 * request finishes, writes the bytes to disk and reports through OnResult. It then releases the
 * task's key and slot so the same URL can be queued again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class MediaDownloadMgr : MonoBehaviour
{

    const float checkTaskTime = 2.0f;
    #region getSet
    static MediaDownloadMgr _This = null;
    #endregion getSet

    #region var
    /// <summary>
    /// Keys of tasks that are queued or running; HasDLTask adds to this set and RemoveDLTask clears
    /// the key when a download ends.
    /// </summary>
    HashSet<string> hasTasks = new HashSet<string>();
    List<MDLTask> doingTasks = new List<MDLTask>();
    List<MDLTask> waittingTasks = new List<MDLTask>();
    #endregion var

    void Start()
    {
        _This = this;
        if (!Directory.Exists(AppConfig.MediaSavePath))
            Directory.CreateDirectory(AppConfig.MediaSavePath);


        if (!Directory.Exists(AppConfig.VideoSavePath))
            Directory.CreateDirectory(AppConfig.VideoSavePath);


        if (!Directory.Exists(AppConfig.AudioSavePath))
            Directory.CreateDirectory(AppConfig.AudioSavePath);


        Invoke("CheckTasks", checkTaskTime);

    }

    void CheckTasks()
    {
        // Free slots, clamped to the queue length; e.g. a limit of 3 with 1 running and 5 waiting
        // starts 2, oldest first.
        int count = AppConfig.MaxMediaDownloadCount - doingTasks.Count;
        count = count > waittingTasks.Count ? waittingTasks.Count : count;
        if (count > 0)
        {
            List<MDLTask> starting = waittingTasks.GetRange(0, count);
            waittingTasks.RemoveRange(0, count);

            doingTasks.AddRange(starting);
            foreach (MDLTask task in starting)
            {
                StartCoroutine(GoDowanload(task));
            }
        }
        Invoke("CheckTasks", checkTaskTime);
    }

    /// <summary>
    /// Tests and claims the key in one step: the first time it adds the key and returns false, and
    /// afterwards it returns true. Video and Audio share a suffix, so one URL queued as both counts
    /// once.
    /// </summary>
    bool HasDLTask(string _url, MediaType _type)
    {
        string key = Utility.GUFunc.URLToFileName(_url) + "DL";

        if (_type == MediaType.Video)
            key += "OL";
        else if (_type == MediaType.Audio)
            key += "OL";
        else if (_type == MediaType.VideoEx)
            key += "DL";

        if (hasTasks.Contains(key)) return true;

        hasTasks.Add(key);

        return false;
    }

    void RemoveDLTask(string _url, MediaType _type)
    {
        string key = Utility.GUFunc.URLToFileName(_url) + "DL";

        if (_type == MediaType.Video)
            key += "OL";
        else if (_type == MediaType.Audio)
            key += "OL";
        else if (_type == MediaType.VideoEx)
            key += "DL";

        hasTasks.Remove(key);

    }

    void addTask(string _url, MediaType _type)
    {
        if (HasDLTask(_url, _type))
            return;
        MDLTask task = new MDLTask(_type, _url);
        waittingTasks.Add(task);
    }

    public static void AddTask(string _url, MediaType _type)
    {
        if (_This != null)
            _This.addTask(_url, _type);

    }

    bool addTask(MDLTask task)
    {
        if (HasDLTask(task.URL, task.Type))
            return false;

        waittingTasks.Add(task);
        return true;
    }

    public static bool AddTask(MDLTask task)
    {
        if (_This != null)
            return _This.addTask(task);
        return false;
    }



    /// <summary>
    /// Starts the download at once, outside the queue, the concurrency limit and the duplicate
    /// check; the coroutine still releases the URL's key when it ends.
    /// </summary>
    void _DoTask(MDLTask task)
    {
        StartCoroutine(GoDowanload(task));
    }

    public static void DoTask(MDLTask task)
    {
        if (_This != null)
            _This._DoTask(task);
    }



    IEnumerator GoDowanload(MDLTask task)
    {
        // With no network the task ends without calling OnResult, after showing a message and
        // releasing its key and slot.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MessageBox.ShowOnlyText("当前无网络环境,无法下载");
            RemoveDLTask(task.URL, task.Type);
            doingTasks.Remove(task);
            yield break;
        }
        WWW mdl = new WWW(task.URL);

        // With a progress callback the request is polled once per frame, reporting after each
        // wait; otherwise the coroutine simply waits for it to finish.
        if (task.OnProgress != null)
        {
            while (!mdl.isDone)
            {
                yield return null;
                task.OnProgress(mdl.progress);
            }
        }
        else
        {
            yield return mdl;
        }

        if (mdl.isDone && mdl.error == null)
        {
            string savePath = string.Empty;
            // Without a SaveName the file is named from the URL; with one, it is written as
            // SaveName plus .mp4 in the type's folder.
            if (string.IsNullOrEmpty(task.SaveName))
            {
                savePath = Path.Combine(task.GetSavePath(), Utility.GUFunc.URLToFileName(task.URL));
            }
            else
            {
                savePath = string.Format("{0}/{1}.mp4", task.GetSavePath(), task.SaveName);
            }
            // A file that can't be opened or written is reported as the failure text.
            string result = "succ";
            try
            {
                using (FileStream fs = File.Open(savePath, FileMode.Create))
                {
                    fs.Write(mdl.bytes, 0, mdl.bytes.Length);
                    fs.Close();

                    if (task.Type == MediaType.VideoEx)
                    {
                        //通知系统显示..
                        UpdateSys(savePath);
                    }
                }
            }
            catch (System.Exception e)
            {
                result = e.Message;
            }

            if (task.OnResult != null)
                task.OnResult(result);
        }
        else
        {
            if (task.OnResult != null)
                task.OnResult(mdl.error.ToString());
        }
        // The key and slot are released last, so CheckTasks can fill the slot and the same URL can
        // be queued again.
        mdl.Dispose();
        RemoveDLTask(task.URL, task.Type);
        doingTasks.Remove(task);
    }


    static AppStore.Delegate_vs dj;
    private void UpdateSys(string filepath)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            AppStore.SaveVideo(filepath, delegate (string result)
            {
                return;
            });
        }
        else
        {
            Utility.GUFunc.RefreshDCIMPath(filepath);
        }
      
    }


}
