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
    /// <summary>
    /// Per-user, per-screen marker values keyed by item id; values above 0 count as checked.
    /// </summary>
    public string saveName;
    public Dictionary<string, int> dicDatas = new Dictionary<string, int>();

    public UIDataCheckSave(string _name)
    {
        saveName = _name;
    }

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
    /// Unknown ids read as 0, meaning unchecked.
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
        // Builds the path from ToString, not toString, and does not copy the parsed result into
        // dicDatas.
        string filePath = AppConfig.UIDataPath + "/" + ToString();
        string tmpJson = UIDataMgr.Load(filePath);
        Dictionary <string,bool> tmpDic = 
            JsonUtility.FromJson<Dictionary<string, bool>>(tmpJson);
    }

    /// <summary>
    /// Writes one id=value line per entry; ReLoadCheckSaves reads this format back.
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




/// <summary>
/// Batches file writes, debounced by saveTime, and holds markers in memory per user and screen.
/// </summary>
public class UIDataMgr : MonoBehaviour
{
    #region static
    private static UIDataMgr Self = null;
    public float saveTime = 1;
    private static Dictionary<string, UIDataCheckSave> dicUIDataCheckSaves = new Dictionary<string, UIDataCheckSave>();
    #endregion static

    #region save

    public class UIDataBase
    {
        public bool IsDirty = false;
        public string saveName = string.Empty;
        public string saveStr = string.Empty;
    }
    List<UIDataBase> Datas = new List<UIDataBase>();
    HashSet<string> IsSaving = new HashSet<string>();

    #endregion save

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


    /// <summary>
    /// Rescheduled first so the timer continues even if a save throws. Entries whose file is still
    /// being written stay for the next pass.
    /// </summary>
    void CheckSave()
    {
        Invoke("CheckSave", saveTime);

        List<UIDataBase> tmpDatas = new List<UIDataBase>();
        foreach(UIDataBase data in Datas)
        {
            if (IsSaving.Contains(data.saveName))
                continue;
            StartCoroutine(Save(data));
            tmpDatas.Add(data);
        }

        foreach(UIDataBase data in tmpDatas)
        {
            Datas.Remove(data);
        }
    }


    /// <summary>
    /// A pending entry with the same name has its text replaced, so only the latest text gets
    /// written.
    /// </summary>
    void _Add(UIDataBase data)
    {
        foreach (UIDataBase data_c in Datas)
        {
            if (data_c.saveName == data.saveName)
            {
                data_c.saveStr = data.saveStr;
                return;
            }
        }

        Datas.Add(data);
    }

    public static void Add(string _fn,string _str)
    {
        if (Self != null)
        {
            UIDataBase tmpData = new UIDataBase();
            tmpData.saveName = _fn;
            tmpData.saveStr = _str;
            Self._Add(tmpData);
        }
    }


    IEnumerator Save(UIDataBase data)
    {
        IsSaving.Add(data.saveName);
        // Waits a frame before writing; IsSaving blocks a second write to the same file meanwhile.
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

    /// <summary>
    /// The key is the phone number followed by the screen name; logged out always reads false. A
    /// miss adds an empty record instead of reading the file.
    /// </summary>
    public static bool IsCheck(string id, string _name)
    {
        _name = _name.Replace("(Clone)", string.Empty);
        if (UserInfo.IsLogin)
        {
            string _saveName = UserInfo.Self.PhoneNumber + _name;
            UIDataCheckSave data = null;

            if (dicUIDataCheckSaves.TryGetValue(_saveName, out data))
            {
                return data.IsChecked(id);
            }
            else
            {
                data = new UIDataCheckSave(_saveName);
                dicUIDataCheckSaves.Add(_saveName, data);
            }
        }
        return false;
    }
    public static void SetCheck(string id, string _name, int v  = 1)
    {
        // Strips Unity's clone suffix so instantiated screens share one key, as IsCheck, GetCheck
        // and GetCheckSave do.
        _name = _name.Replace("(Clone)", string.Empty);
		if (UserInfo.IsLogin)
        {
            string _saveName = UserInfo.Self.PhoneNumber + _name;
            UIDataCheckSave data = null;
            if (dicUIDataCheckSaves.TryGetValue(_saveName, out data))
            {
                data.SetCheck(id, v);
            }
            else
            {
                data = new UIDataCheckSave(_saveName);
                dicUIDataCheckSaves.Add(_saveName, data);
                data.SetCheck(id, v);
            }
			
			// Writes the whole record again on every change; nothing is stored while logged out.
			UIDataMgr.Add(_saveName,data.toString());
        }
    }
    public static int GetCheck(string id, string _name)
    {
        _name = _name.Replace("(Clone)", string.Empty);
        if (UserInfo.IsLogin)
        {
            string _saveName = UserInfo.Self.PhoneNumber + _name;
            UIDataCheckSave data = null;

            if (dicUIDataCheckSaves.TryGetValue(_saveName, out data))
            {
                return data.GetCheck(id);
            }
            else
            {
                data = new UIDataCheckSave(_saveName);
                dicUIDataCheckSaves.Add(_saveName, data);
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
	/// Only these screen names are read back from disk after a user change.
	/// </summary>
	public static void ReLoadCheckSaves()
	{ 
		dicUIDataCheckSaves.Clear();
        if (UserInfo.IsLogin)
        {
            foreach (string s in checkSaveNames)
            {
                string _saveName = UserInfo.Self.PhoneNumber + s;
                string filePath = AppConfig.UIDataPath + "/" + _saveName;
                UIDataCheckSave saveData = new UIDataCheckSave(_saveName);
                if (File.Exists(filePath))
                {
                    using (FileStream fs = File.Open(filePath, FileMode.Open))
                    {
                        StreamReader sr = new StreamReader(fs);
                        string str = string.Empty;


                        while (!sr.EndOfStream)
                        {
                            str = sr.ReadLine();
                            string[] datas = str.Split('=');

                            // Lines without exactly one '=' are skipped. "True" maps to 1; other
                            // values must be integers, or Convert throws. A repeated id throws on
                            // Add.
                            if (datas != null && datas.Length == 2)
                            {
                                if(datas[1]=="True")
                                {
                                    saveData.dicDatas.Add(datas[0], 1);
                                }
                                else
                                {
                                    saveData.dicDatas.Add(datas[0], Convert.ToInt32(datas[1]));
                                }
                                
                            }
                          }


                        sr.Close();
                        fs.Close();
                    }
                }

                dicUIDataCheckSaves.Add(_saveName, saveData);
            }
			
			UIMain.IsReLoadCheckSavesed = true;
        }
	}

    /// <summary>
    /// Returns null when logged out or when nothing has been loaded for this screen.
    /// </summary>
    public static UIDataCheckSave GetCheckSave(string _name)
    {
        _name = _name.Replace("(Clone)", string.Empty);
        UIDataCheckSave checkSave = null;
        if (UserInfo.IsLogin)
        {
            string _saveName = UserInfo.Self.PhoneNumber + _name;

            if (dicUIDataCheckSaves.TryGetValue(_saveName, out checkSave))
            {
                return checkSave;
            }
        }

        return checkSave;
    }




}
