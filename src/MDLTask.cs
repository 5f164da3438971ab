/*
 * Describes one media download for MediaDownloadMgr: source URL, media type, optional file name,
 * and result and progress callbacks. GetSavePath maps Video and Audio to their configured folders
 * and VideoEx to the path from GetDCIMPath, and returns null for any other type.
 */
using System;

public class MDLTask
{
    public string URL = null;
    public MediaType Type = MediaType.Null;
    public string SaveName = string.Empty;
    public delegate_OnProgress OnProgress;
    public delegate_OnResult OnResult;
    public delegate void delegate_OnProgress(float pro);
    public delegate void delegate_OnResult(string text);
    public MDLTask(MediaType _type, string _url, delegate_OnResult _onResult = null)
    {
        Type = _type;
        URL = _url;
        OnResult = _onResult;
    }

    public string GetSavePath()
    {
        if (Type == MediaType.Video)
            return AppConfig.VideoSavePath;
        if (Type == MediaType.Audio)
            return AppConfig.AudioSavePath;
        if (Type == MediaType.VideoEx)
            return Utility.GUFunc.GetDCIMPath();
        return null;
    }

}
