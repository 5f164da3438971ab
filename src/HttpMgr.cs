/*
 * Runs HTTP GET and POST requests as coroutines on one MonoBehaviour reached through a static
 * instance, and reports each outcome through the task's OnResult callback. AddTask starts a
 * request at once and records the task in DoingTask. CheckTimeOut runs every frame from Update; it
 * drops finished tasks and fails tasks whose deadline has passed. A timed-out task is flagged with
 * isDispose, so when its request later returns, the coroutine skips the callback and only disposes
 * the WWW object. While no instance has run Start, static AddTask drops tasks and IsInTask returns
 * false.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utility;
using System.Text;

public class HttpMgr : MonoBehaviour
{
    /// <summary>
    /// Set in Start; the static AddTask and IsInTask rely on it being non-null.
    /// </summary>
    private static HttpMgr _This;

    /// <summary>
    /// Queue drained by Update, which starts each task, moves it to DoingTask and then clears this
    /// list. AddTask bypasses it.
    /// </summary>
    List<HttpTask> Tasks = new List<HttpTask>();

    /// <summary>
    /// Tasks whose request is running or awaits cleanup. IsInTask searches this list and
    /// CheckTimeOut removes entries from it.
    /// </summary>
    List<HttpTask> DoingTask = new List<HttpTask>();

    /// <summary>
    /// Header sets for JSON and form POST bodies. Both also carry the app version, Unity version
    /// and platform.
    /// </summary>
    private Dictionary<string, string> jsonHeaders;
    private Dictionary<string, string> formHeaders;

    void Start()
    {
        _This = this;
        initHeaders();
        // Invoke runs CheckTimeOut once, after one second. The repeated check comes from Update.
        this.Invoke("CheckTimeOut", 1.0f);
    }

    void initHeaders()
    {
        // Builds both dictionaries only when the JSON set is missing or empty, so a repeated call
        // keeps the existing ones.
        if (jsonHeaders == null || jsonHeaders.Count == 0)
        {
            jsonHeaders = new Dictionary<string, string>()
            {
                {"Content-Type", "application/json"},
                {"appver",UnityEngine.Application.version },
                {"unityver",Application.unityVersion },
                {"platform",Application.platform.ToString() }
            };

            formHeaders = new Dictionary<string, string>()
            {
                {"Content-Type", "application/x-www-form-urlencoded"},
                {"appver",UnityEngine.Application.version },
                {"unityver",Application.unityVersion },
                {"platform",Application.platform.ToString() }
            };

        }
    }

    void Update()
    {
        foreach (var task in Tasks)
        {
            DoingTask.Add(task);

            // timeOut arrives as a duration in seconds and becomes an absolute Time.time deadline.
            // For example, 10 added at time 35 gives 45. A value of zero or less means no
            // deadline.
            if (task.timeOut > 0)
                task.timeOut += Time.time;

            if(task.Type ==HttpType.GET)
            {
                StartCoroutine(GET(task));
            }
            else if(task.Type == HttpType.POST)
            {
                StartCoroutine(POST(task));
            }
        }

        // Cleared after the loop, because a collection cannot be changed during foreach.
        Tasks.Clear();
        CheckTimeOut();
    }

    void CheckTimeOut()
    {
        // Removals are collected and applied after the loop, so removing entries does not shift
        // the indexes still being walked.
        List<HttpTask> removeList = new List<HttpTask>();

        for (int i = 0; i < DoingTask.Count; i++)
        {
            var task = DoingTask[i];
            // A finished task leaves the list only here, so IsInTask still reports its URL until
            // this next check.
            if (task.isDone)
            {
                removeList.Add(task);
                continue;
            }


            // The timeOut > 0 test keeps tasks without a deadline from ever timing out.
            if (Time.time > task.timeOut && task.timeOut > 0)
            {
                if (task.OnResult != null)
                    task.OnResult("请求超时", false);
                // With this flag set, the coroutine on return makes no second callback and just
                // disposes the WWW object.
                task.isDispose = true;
                removeList.Add(task);
            }
        }

        foreach (var task in removeList)
        {
            DoingTask.Remove(task);
        }
    }

    /// <summary>
    /// 添加任务
    /// </summary>
    public void _AddTask(HttpTask task)
    {
        DoingTask.Add(task);

        // timeOut is changed in place, so adding the same task again would push its deadline out a
        // second time.
        if (task.timeOut > 0)
            task.timeOut += Time.time;

        if(task.Type == HttpType.GET)
            StartCoroutine(GET(task));
        else if(task.Type == HttpType.POST)
            StartCoroutine(POST(task));
    }
    public static void AddTask(HttpTask task)
    {
        if(_This!=null)
            _This._AddTask(task);
    }

    /// <summary>
    /// Compares against task.URL as stored. For POST that is the path relative to
    /// AppConfig.HttpRequestUrl; for GET it is the full address.
    /// </summary>
    public static bool IsInTask(string url)
    {
        if (_This != null)
        {
            foreach(var task in _This.DoingTask)
            {
                if (task.URL == url) return true;
            }
        }
        return false;
    }

    IEnumerator POST(HttpTask task)
    {
        // POST paths are prefixed with AppConfig.HttpRequestUrl, while GET uses task.URL
        // unchanged.
        string url = AppConfig.HttpRequestUrl + task.URL;

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            WWW www = null;
            // A postJson object is sent as a UTF-8 JSON body. Otherwise a form is built with
            // access_token first, followed by every entry of Values.
            if (task.postJson != null)
            {
                www = new WWW(url, task.postJson.GetBytes_UTF8(), jsonHeaders);
            }
            else
            {
                WWWForm form = new WWWForm();
                form.AddField("access_token", task.Accesstoken);
                foreach (var nameval in task.Values)
                {
                    form.AddField(nameval.Key, nameval.Value);
                }
                www = new WWW(url, form.data, formHeaders);
            }
            
            task.www = www;

            yield return www;
            
            if (!task.isDispose)
            {
                if (www.error == null)
                {
                    // Any successful body that contains both the substrings "401" and "error" ends
                    // the session. The caller gets a failure with an empty string, then a confirm
                    // box is shown, the login UI is opened and the loading panel is closed.
                    if(www.text.Contains("401") && www.text.Contains("error")){
                        if (task.OnResult != null)
                            task.OnResult(string.Empty, false);

                        MessageBox.ShowConfirm("您的账号在另一地方被登录", string.Empty, null, null, "确定");
                        UIManager.OpenUI("UILogin", null);
                        LoadingPanel.ForceClsoe();
                    }
                    else if (task.OnResult != null)
                        task.OnResult(www.text, true);
                }
                else
                {
                    if (task.OnResult != null)
                        task.OnResult("请求超时", false);
                }
                www.Dispose();
            }
            else
            {
                www.Dispose();
            }
        }
        else
        {
            // No request is made when there is no network. The callback receives a fixed failure
            // message, and isDone is still set below.
            if (task.OnResult != null)
                task.OnResult("当前无网络", false);
        }

        // Reached on every path after the callback, so CheckTimeOut removes the task on its next
        // run if it is still listed.
        task.isDone = true;
    }

    IEnumerator GET(HttpTask task)
    {
        string url = task.URL;
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // The fixed first parameter lets each later pair start with "&". Values are
            // URL-escaped; keys are appended as given.
            StringBuilder sb = new StringBuilder("?xxx=0");

            foreach (var pair in task.Values)
            {
                sb.Append(string.Format("&{0}={1}", pair.Key, Uri.EscapeDataString(pair.Value)));
            }

            // Sent without the custom header sets that POST uses.
            WWW www = new WWW(url + sb);
            Debug.Log("Http task [[Get send]]:" + task.URL);
            yield return  www;
            Debug.Log("Http task [[Get Back]]:" + task.URL);

            // Same result handling as POST, including the timeout guard and the "401"/"error"
            // check.
            if (!task.isDispose)
            {
                if (www.error == null)
                {
                    if (www.text.Contains("401") && www.text.Contains("error"))
                    {
                        if (task.OnResult != null)
                            task.OnResult(string.Empty, false);

                        MessageBox.ShowConfirm("您的账号在另一地方被登录", string.Empty, null, null, "确定");
                        UIManager.OpenUI("UILogin", null);
                        LoadingPanel.ForceClsoe();
                    }
                    else if (task.OnResult != null)
                        task.OnResult(www.text, true);
                }
                else
                {
                    if (task.OnResult != null)
                        task.OnResult("请求超时", false);
                }
                www.Dispose();
            }
            else
            {
                www.Dispose();
            }
        }
        else
        {
            if (task.OnResult != null)
                task.OnResult("当前无网络", false);
        }

        task.isDone = true;
    }
}
