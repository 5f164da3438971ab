/*
 * Base for components that keep string settings in PlayerPrefs. SetString and GetString work on a
 * dictionary under keys prefixed with FrontName, and Update flushes that dictionary to PlayerPrefs
 * whenever a write has marked it dirty.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfoSaveBase : MonoBehaviour
{
    /// <summary>
    /// 脏标记
    /// </summary>
    private bool IsDirty = false;

    protected string FrontName = string.Empty;

    private Dictionary<string, string> dicStrings = new Dictionary<string, string>();

    protected void SetString(string key, string value)
    {
        // With FrontName "UserInfo" and key "NickName", the stored key is "UserInfo_NickName";
        // FrontName must be set before the first access, or keys start with "_".
        key = string.Format("{0}_{1}", FrontName, key);
        if (dicStrings.ContainsKey(key))
        {
            dicStrings.Remove(key);
        }
        dicStrings.Add(key, value);
        IsDirty = true;
    }

    protected string GetString(string key)
    {
        key = string.Format("{0}_{1}", FrontName, key);
        if (dicStrings.ContainsKey(key))
        {
            return dicStrings[key];
        }
        string saved = PlayerPrefs.GetString(key);
        // Empty results are not cached, so an unset key is read from PlayerPrefs again on each
        // call.
        if (!string.IsNullOrEmpty(saved))
        {
            dicStrings.Add(key, saved);
        }
        return saved;
    }

    void Start()
    {
        _Start_();
    }

    void Update()
    {
        Save();
        _Update_();
    }

    void Save()
    {
        if (!IsDirty)
        {
            return;
        }

        foreach (KeyValuePair<string, string> kv in dicStrings)
        {
            PlayerPrefs.SetString(kv.Key, kv.Value);
        }
        IsDirty = false;
    }

    public virtual void _Start_()
    {
    }

    public virtual void _Update_()
    {
    }

}
