/*
 * Saves and loads text or bytes as files in AppConfig.UIListDataSaveLoadPath, creating that folder
 * on save when needed.
 */
using System.IO;
using System.Text;
using UnityEngine;

public class UILDLSMgr
{
    public UILDLSMgr()
    {
    }

    public static void Save(string filename, string str)
    {
        // Null or empty text returns without touching disk, so an existing file keeps its old
        // contents.
        if (string.IsNullOrEmpty(str))
            return;

        string filePath = AppConfig.UIListDataSaveLoadPath + "/" + filename;
        if (!Directory.Exists(AppConfig.UIListDataSaveLoadPath))
            Directory.CreateDirectory(AppConfig.UIListDataSaveLoadPath);

        // FileMode.Create truncates an existing file, so each save replaces it whole; the text is
        // written as UTF-8 without a byte order mark.
        using (FileStream fs = File.Open(filePath, FileMode.Create))
        {
            byte[] bytes = Encoding.UTF8.GetBytes(str);

            fs.Write(bytes, 0, bytes.Length);
            fs.Close();
        }

    }

    public static void Save(string filename, byte[] bytes)
    {
        // Same rule as the string overload: null or empty bytes leave any existing file untouched.
        if (bytes == null || bytes.Length == 0) return;
        string filePath = AppConfig.UIListDataSaveLoadPath + "/" + filename;
        if (!Directory.Exists(AppConfig.UIListDataSaveLoadPath))
            Directory.CreateDirectory(AppConfig.UIListDataSaveLoadPath);

        using (FileStream fs = File.Open(filePath, FileMode.Create))
        {
            fs.Write(bytes, 0, bytes.Length);
            fs.Close();
        }
    }


    /// <summary>
    /// A missing file gives an empty string, the same as an empty file.
    /// </summary>
    public static string Load(string filename)
    {
        string str = string.Empty;

        string filePath = AppConfig.UIListDataSaveLoadPath + "/" + filename;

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

}
