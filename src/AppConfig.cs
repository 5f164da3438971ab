/*
 * Central static settings for the app: storage folders under Unity's persistent data path, remote
 * base addresses, named UI colours and numeric limits. The path properties rebuild their string on
 * each read and never create the folder, so callers that write there must create it first.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AppConfig
{
    public static bool IsShowTimeOutTxt = true;

    public const string ImageCloudUrl = "http://images.example/";

    public static string UIListDataSaveLoadPath
    {
        get { return Application.persistentDataPath + "/UILSDP"; }
    }
    public static string ImageSavePath
    {
        get { return Application.persistentDataPath + "/Images"; }
    }
    public static string MediaSavePath
    {
        get { return Application.persistentDataPath + "/Medias"; }
    }
    public static string VideoSavePath
    {
        // Nested inside MediaSavePath, as is AudioSavePath, so both sit below the Medias folder.
        get { return Application.persistentDataPath + "/Medias/Videos"; }
    }
    public static string AudioSavePath
    {
        get { return Application.persistentDataPath + "/Medias/Audios"; }
    }

    public static string UIDataPath
    {
        get { return Application.persistentDataPath + "/UIDatas"; }
    }
    public static string ZipFilePath
    {
        get { return Application.persistentDataPath + "/Zips"; }
    }

    public static string deviceInfoID;

    public static string HttpRequestUrl = "http://game.example";



    /// <summary>
    /// Colours are looked up by string key; Color takes channels in the 0–1 range, hence 58f/255
    /// for a byte value of 58.
    /// </summary>
    public static Dictionary<string, Color> dicMyColours = new Dictionary<string, Color>()
    {
        {"orange_0",new Color(1f,58f/255,0f,1) }
        ,{"gray_0",new Color(0.5f,0.5f,0.5f,1) }
    };

    public const float MaxThumbnailWidthHeight = 256;
    public const int MaxHttpTaskCount = 5;
    public static int MaxMediaDownloadCount = 3;

	#region 库存网络相关
	/// <summary>
	/// 文件保存地址
	/// </summary>
	public static string ImageQRFilePath
	{
		get
		{
			return string.Format("{0}/ImgQR.jpg",Application.persistentDataPath);
		}
	}
    public static string MacAddress = string.Empty;
    #endregion
}
