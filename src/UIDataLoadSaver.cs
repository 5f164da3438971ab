/*
 * Tracks a map of item ids to integer marks for each logged-in user and screen, and writes each
 * map to its own text file. The static UIDataMgr methods build the key from the user's phone
 * number and the screen name without Unity's clone suffix, and keep records in a static cache.
 * SetCheck passes the record's text form to Add, which queues it on the instance set in Awake. A
 * timer running every saveTime seconds starts a save coroutine for each queued record whose file
 * is not already being written. ReLoadCheckSaves rebuilds the cache from those files for a fixed
 * list of screens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// 界面未读列表
/// </summary>
[Serializable]
public class UIDataCheckSave
{
    public string saveName;
    /// <summary>
    /// Maps an id to its mark; values above zero count as checked.
    /// </summary>
    public Dictionary<string, int> dicDatas = new Dictionary<string, int>();

    public UIDataCheckSave(string _name)
    {
        saveName = _name;
    }

    /// <summary>
    /// Inserts or overwrites, so the last value set for an id wins.
    /// </summary>
    public void SetCheck(string id,int v)
    {
        if(dicDatas.ContainsKey(id))
        {
            dicDatas[id] = v;
        }
        else
        {
            dicDatas.Add(id,v);
        }
    }

    /// <summary>
    /// An absent id reads as 0, the same as unchecked.
    /// </summary>
    public int GetCheck(string id)
    {
        if(dicDatas.ContainsKey(id))
        {
            return dicDatas[id];
        }
        return 0;
    }

    public bool IsChecked(string id)
    {
        if(dicDatas.ContainsKey(id))
        {
            return dicDatas[id] > 0;
        }
        return false;
    }

    public void Load()
    {
        string filePath = AppConfig.UIDataPath + "/" + ToString();
        string json = UIDataMgr.Load(filePath);
        Dictionary <string,bool> parsed = 
            JsonUtility.FromJson<Dictionary<string, bool>>(json);
    }

    /// <summary>
    /// Writes one key=value line per entry, the format ReLoadCheckSaves parses; e.g. ids a and b
    /// marked 1 and 0 give the lines a=1 and b=0.
    /// </summary>
    public string toString()
    {
        StringBuilder sB = new StringBuilder();
        foreach (var item in dicDatas)
        {
            sB.Append(item.Key + "=" + item.Value + '\n');
        }
        return sB.ToString();
    }
}




public class UIDataMgr : MonoBehaviour
{
    #region static
    private static UIDataMgr Self = null;
    public float saveTime = 1;
    /// <summary>
    /// Static, so cached records outlive any single instance; entries are keyed by phone number
    /// plus screen name.
    /// </summary>
    private static Dictionary<string, UIDataCheckSave> dicUIDataCheckSaves = new Dictionary<string, UIDataCheckSave>();
    #endregion static

    #region save

    public class UIDataBase
    {
        public bool IsDirty = false;
        public string saveName = string.Empty;
        public string saveStr = string.Empty;
    }
    /// <summary>
    /// Records waiting to be written, at most one per saveName because _Add merges repeats.
    /// </summary>
    List<UIDataBase> Datas = new List<UIDataBase>();
    /// <summary>
    /// Names whose Save coroutine has not finished; CheckSave leaves their pending records queued
    /// until then.
    /// </summary>
    HashSet<string> IsSaving = new HashSet<string>();

    #endregion save

    /// <summary>
    /// Self is set before Start runs, because Add does nothing while Self is null.
    /// </summary>
    void Awake()
    {
        Self = this;
    }

    // Use this for initialization
    void Start()
    {
        if (!Directory.Exists(AppConfig.UIDataPath))
            Directory.CreateDirectory(AppConfig.UIDataPath);

        CheckSave();
    }


    void CheckSave()
    {
        // Rescheduling first keeps the timer alive even if starting a save throws.
        Invoke("CheckSave", saveTime);

        List<UIDataBase> started = new List<UIDataBase>();
        foreach(UIDataBase data in Datas)
        {
            if (IsSaving.Contains(data.saveName))
                continue;
            StartCoroutine(Save(data));
            started.Add(data);
        }

        // Removal happens after the loop because changing Datas during the foreach would throw.
        foreach(UIDataBase data in started)
        {
            Datas.Remove(data);
        }
    }


    void _Add(UIDataBase data)
    {
        // A record already pending under the same name takes the newer text, so only the latest
        // state is written.
        foreach (UIDataBase pending in Datas)
        {
            if (pending.saveName == data.saveName)
            {
                pending.saveStr = data.saveStr;
                return;
            }
        }

        Datas.Add(data);
    }

    public static void Add(string saveName,string saveStr)
    {
        if (Self != null)
        {
            UIDataBase data = new UIDataBase();
            data.saveName = saveName;
            data.saveStr = saveStr;
            Self._Add(data);
        }
    }


    IEnumerator Save(UIDataBase data)
    {
        // The name is claimed before the one-frame wait, so the next CheckSave cannot start a
        // second write to the same file; FileMode.Create then truncates that file.
        IsSaving.Add(data.saveName);
        yield return null;

        string filePath = AppConfig.UIDataPath + "/" + data.saveName;
        // A write that throws still releases the name, so the record's next change is saved.
        try
        {
            using (FileStream fs = File.Open(filePath, FileMode.Create))
            {
                StreamWriter sw = new StreamWriter(fs);
                sw.Write(data.saveStr);
                sw.Close();
                fs.Close();
            }
        }
        finally
        {
            IsSaving.Remove(data.saveName);
        }
    }

    /// <summary>
    /// Returns an empty string when the file does not exist.
    /// </summary>
    public static string Load(string filePath)
    {
        string str = string.Empty;

        if (File.Exists(filePath))
        {
            using (StreamReader sr = new StreamReader(filePath))
            {
                str = sr.ReadToEnd();
                sr.Close();
            }
        }

        return str;
    }

    public static bool IsCheck(string id, string screenName)
    {
        screenName = screenName.Replace("(Clone)", string.Empty);
        if (UserInfo.IsLogin)
        {
            string saveName = UserInfo.Self.PhoneNumber + screenName;
            UIDataCheckSave data = null;

            // When the record is not cached yet, an empty one is created and cached, and false is
            // returned; a user who is not logged in also gets false.
            if (dicUIDataCheckSaves.TryGetValue(saveName, out data))
            {
                return data.IsChecked(id);
            }
            else
            {
                data = new UIDataCheckSave(saveName);
                dicUIDataCheckSaves.Add(saveName, data);
            }
        }
        return false;
    }
    public static void SetCheck(string id, string screenName, int v  = 1)
    {
        // Strips Unity's clone suffix so instantiated screens share one key, as IsCheck, GetCheck
        // and GetCheckSave do.
        screenName = screenName.Replace("(Clone)", string.Empty);
		if (UserInfo.IsLogin)
        {
            string saveName = UserInfo.Self.PhoneNumber + screenName;
            UIDataCheckSave data = null;
            if (dicUIDataCheckSaves.TryGetValue(saveName, out data))
            {
                data.SetCheck(id, v);
            }
            else
            {
                data = new UIDataCheckSave(saveName);
                dicUIDataCheckSaves.Add(saveName, data);
                data.SetCheck(id, v);
            }
			
			// Each call queues the whole record's text, which _Add merges with any write still
			// pending.
			UIDataMgr.Add(saveName,data.toString());
        }
    }
    public static int GetCheck(string id, string screenName)
    {
        screenName = screenName.Replace("(Clone)", string.Empty);
        if (UserInfo.IsLogin)
        {
            string saveName = UserInfo.Self.PhoneNumber + screenName;
            UIDataCheckSave data = null;

            if (dicUIDataCheckSaves.TryGetValue(saveName, out data))
            {
                return data.GetCheck(id);
            }
            else
            {
                data = new UIDataCheckSave(saveName);
                dicUIDataCheckSaves.Add(saveName, data);
            }
        }
        return 0;
    }

	/// <summary>
	/// 切换手机后，重新读取检测数据
	/// </summary>
	static string[] checkSaveNames = {"UIChildrenVideoList", "UINewsList","UIARWordList","UIMoreVideoList","UIARWordsClassify",
            "UIChildrenVideoClassify", "MainVideoClassify","UIChildEducation"};
	
	/// <summary>
	/// The cache is cleared first, so a call while logged out leaves it empty; a screen with no
	/// file gets an empty record.
	/// </summary>
	public static void ReLoadCheckSaves()
	{ 
		dicUIDataCheckSaves.Clear();
        if (UserInfo.IsLogin)
        {
            foreach (string screenName in checkSaveNames)
            {
                string saveName = UserInfo.Self.PhoneNumber + screenName;
                string filePath = AppConfig.UIDataPath + "/" + saveName;
                UIDataCheckSave saveData = new UIDataCheckSave(saveName);
                if (File.Exists(filePath))
                {
                    using (FileStream fs = File.Open(filePath, FileMode.Open))
                    {
                        StreamReader sr = new StreamReader(fs);
                        string line = string.Empty;


                        while (!sr.EndOfStream)
                        {
                            line = sr.ReadLine();
                            string[] idAndValue = line.Split('=');

                            // Lines that do not split into exactly two parts are skipped. A value
                            // of True reads as 1 and any other value is parsed as an int, e.g.
                            // v7=3 gives 3. A repeated id makes Dictionary.Add throw.
                            if (idAndValue != null && idAndValue.Length == 2)
                            {
                                if(idAndValue[1]=="True")
                                {
                                    saveData.dicDatas.Add(idAndValue[0], 1);
                                }
                                else
                                {
                                    saveData.dicDatas.Add(idAndValue[0], Convert.ToInt32(idAndValue[1]));
                                }
                                
                            }
                          }


                        sr.Close();
                        fs.Close();
                    }
                }

                dicUIDataCheckSaves.Add(saveName, saveData);
            }
			
			UIMain.IsReLoadCheckSavesed = true;
        }
	}

    /// <summary>
    /// Unlike IsCheck and GetCheck, this never creates a record; it returns null when not logged in
    /// or not cached.
    /// </summary>
    public static UIDataCheckSave GetCheckSave(string screenName)
    {
        screenName = screenName.Replace("(Clone)", string.Empty);
        UIDataCheckSave checkSave = null;
        if (UserInfo.IsLogin)
        {
            string saveName = UserInfo.Self.PhoneNumber + screenName;

            if (dicUIDataCheckSaves.TryGetValue(saveName, out checkSave))
            {
                return checkSave;
            }
        }

        return checkSave;
    }




}
