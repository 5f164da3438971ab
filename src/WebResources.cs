/*
 * Loads assets from Resources by mapping a file name's extension to a folder, and reads files from
 * Application.persistentDataPath synchronously. The instance set in the constructor serves the
 * static Load and owns the assetBundle, which OnDestroy unloads while keeping objects already
 * loaded from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Xml;
using SevenZip;
using ICSharpCode.SharpZipLib.GZip;

internal class WebResources : MonoBehaviour
{
    private static WebResources _This = null;
    private AssetBundle assetBundle;
    public AssetBundle ABs { get { return assetBundle; } set { assetBundle = value; } }

    private WebResources()
    {
        _This = this;
    }

    void OnDestroy()
    {
        if (ABs != null)
        {
            // Passing false unloads the bundle data but leaves assets already loaded from it
            // alive.
            ABs.Unload(false);
            ABs = null;
        }
        _This = null;
    }

    private static string ParseAssetPath(string name)
    {
        string rootName = string.Empty;

        // Matched by Contains in this order, so "a.prefab.bytes" goes to prefabs; "hero.prefab"
        // becomes "prefabs/hero.prefab".
        if (name.Contains(".prefab"))
        {
            return rootName + "prefabs/" + name;
        }
        else if (name.Contains(".bytes"))
        {
            return rootName + "configs/" + name;
        }
        else if (name.Contains(".wav"))
        {
            return rootName + "Audios/" + name;
        }
        else if (name.Contains(".mp3"))
        {
            return rootName + "Audios/" + name;
        }
        else if (name.Contains(".txt"))
        {
            return rootName + "tabs/" + name;
        }
        return "未知资源！！！";
    }

    /// <summary>
    /// 加载Resources目录下内容
    /// </summary>
    public T _Load<T>(string name) where T : UnityEngine.Object
    {
        string realName = ParseAssetPath(name);
        // Strips from the last '.', so "prefabs/hero.prefab" becomes "prefabs/hero" as
        // Resources.Load expects. The unknown-resource text has no '.', so Remove gets -1 and
        // throws.
        int end = realName.LastIndexOf('.');
        realName = realName.Remove(end, realName.Length - end);
        return Resources.Load<T>(realName);
    }

    /// <summary>
    /// 加载Resources目录下内容
    /// </summary>
    public static T Load<T>(string name) where T : UnityEngine.Object
    {
        // Exceptions, including the one from an unknown extension or a missing instance, are
        // logged and turned into null.
        try
        {
            return _This._Load<T>(name);
        }
        catch (Exception e)
        {
            Debug.Log("异常：" + e.Message);
            return null;
        }
    }

    /// <summary>
    /// 读取Persist目录下的数据
    /// </summary>
    public static byte[] LoadBytes(string name)
    {
        string filePath = Application.persistentDataPath + "/" + name;
        if (File.Exists(filePath))
        {
            // Spins until the WWW finishes, blocking the caller; a missing file or a read error
            // gives null.
            WWW www = new WWW("file:///" + filePath);
            while (!www.isDone) ;
            if (www.error != null)
            {
                Debug.Log(www.error);
            }
            else
            {
                return www.bytes;
            }
        }
        return null;
    }

    /// <summary>
    /// 读取Presist目录下的数据
    /// </summary>
    public static string LoadText(string name)
    {
        string filePath = Application.persistentDataPath + "/" + name;
        if (File.Exists(filePath))
        {
            // Same blocking read as LoadBytes, returning the decoded text.
            WWW www = new WWW("file:///" + filePath);
            while (!www.isDone) ;
            if (www.error != null)
            {
                Debug.Log(www.error);
            }
            else
            {
                return www.text;
            }
        }
        return null;
    }
    
    public static void LoadXml()
    {
        // Any parse exception is caught and logged, so nothing reaches the caller.
        try
        {
            Debug.Log("开始解析xml");
            string xml = "<?xml version=\"1.0\" encoding=\"utf-16\"?>";
            xml += "<Versions> <Update> <File name=\"update.dll.bytes\" size=\"1240\" hash=\"293013261279FE0FEB58666B6D4A94DF4349FAA5\"/> </Update> </Versions>";
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }
}
