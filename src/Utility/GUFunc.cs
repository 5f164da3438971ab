/*
 * Static helpers used across the app: time and size formatting, Unicode escaping, mapping download
 * URLs to local names and paths, platform-specific storage, permission and web-view calls, and
 * version and timestamp parsing. The methods are independent, except that the URL helpers build on
 * URLToFileName and CheckNewAppVersion compares two results of StringAppVersion2Int.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Utility
{
	// Class hosting general-purpose utility functions.
	public static class GUFunc
	{
		const string MoreWordsReplacer = "...";

		// Convert different seconds to standrand time like [ 03:48:01 ].
		public static string SecondToTime(int seconds)
		{
			// For example, 13681 seconds gives 228 minutes and 1 second, then 3 hours and 48
			// minutes, so 03:48:01. Hours are not wrapped at 24.
			int mins = seconds/ 60;
			seconds %= 60;
			int hours = mins/ 60;
			mins %= 60;

			return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, mins, seconds);
		}

		public static int TimeToSecond(string time)
		{
			//3600 * hour + 60 * min + sec;
			int firstColon = time.IndexOf(":");
			// Expects h:mm:ss with exactly two minute digits after the first colon; hours may be
			// any length. For example, 3:48:01 gives 3*3600+48*60+1 = 13681. Missing colons or
			// non-digits throw.
			int lastColon = time.LastIndexOf(":");

			int hour = Convert.ToInt32(time.Substring(0, firstColon));
			int min = Convert.ToInt32(time.Substring(firstColon + 1, 2));
			int sec = Convert.ToInt32(time.Substring(lastColon + 1));
			sec += min * 60 + hour * 3600;

			return sec;
		}

		// Convert byte-size with to Kb or Mb or Gb.
		public static string ByteToKbMbGb(long size)
		{
			// Each unit is truncated to a whole number, so 1536 bytes gives 1Kb; the thresholds
			// are 1024, 1024^2 and 1024^3.
			if (size < 1024) {
				return size.ToString() + "b";
			} else if (size < (1024 * 1024)) {
				return (size / 1024L).ToString() + "Kb";
			} else if (size < (1024 * 1024 * 1024)) {
				return (size / (1024 * 1024)).ToString() + "Mb";
			}

			return (size / (1024 * 1024 * 1024)).ToString() + "Gb";
		}

		// Gets a float dot count.
		public static string GetFloatDotCount(float f, int dot)
		{
			// Truncates the text form of f rather than rounding it. For example, 3.14159 with dot
			// 2 gives 3.14. Text with no '.', such as 5, comes back unchanged.
			string strF = f.ToString();
			int dotIndex = strF.IndexOf(".");
			if (dotIndex < 0) {
				return strF;
			}

			int subCount = dotIndex + dot + 1;
			if (subCount > strF.Length) {
				subCount = strF.Length;
			}

			return strF.Substring(0, subCount);
		}

		// Gets the numbers from zero up to count.
		public static List<int> GetRandomNumbers(int count)
		{
			// The list is in ascending order from 0 to count-1 with no shuffling; a count of zero
			// or less gives an empty list.
			List<int> numbers = new List<int> ();
			for (int i = 0; i < count; ++i) {
				numbers.Add (i);
			}

			return numbers;
		}

		// Gets a scale value by parameters.
		public static Vector2 GetScaleValueByParams(int src, int tar)
		{
			if (src != 0) {
				// Width is fixed at 256 and height keeps the tar:src ratio. For example, src 512
				// and tar 384 give (256,192), and src 0 gives a zero vector.
				return new Vector2 (256f, 256f * tar / src);
			}

			return Vector2.zero;
		}

		// Convert string to unicon-string.
		public static string StringToUnicon(string str)
		{
			string escaped = string.Empty;

			if (!string.IsNullOrEmpty(str)) {
				for (int i = 0; i < str.Length; i++) {
					escaped += "\\u" + ((int)str[i]).ToString("x");
				}
			}

			return escaped;
		}

        // Convert unicon-string to string.
		public static string UniconToString(string str)
		{
			string text = string.Empty;

			if (!string.IsNullOrEmpty(str)) {
				string[] hexCodes = str.Replace("\\", string.Empty).Split('u');

				try {
					for (int i = 1; i < hexCodes.Length; i++) {
						text += (char)int.Parse(
							hexCodes[i],
							System.Globalization.NumberStyles.HexNumber
						);
					}
				} catch (FormatException ex) {
					// On bad hex the result is the exception's message, not the partial text.
					text = ex.Message;
				}
			}

			return text;
		}

		// Convert url to file-name.
		public static string URLToFileName(string _url)
		{
			string fileName = _url;

			// A separator at index 0 is not treated as one, so /a.zip comes back unchanged.
			int lastSlash = _url.LastIndexOf('/');
			int lastBackslash = _url.LastIndexOf('\\');

			if (lastSlash > 0) {
				fileName = _url.Substring(lastSlash + 1);
			}
			if (lastBackslash > 0) {
				fileName = _url.Substring(lastBackslash + 1);
			}

			int endMarkIndex = fileName.IndexOf('?');
			if (endMarkIndex > 0) {
				fileName = fileName.Substring(0, endMarkIndex);
			}

			return fileName;
		}

		// Convert url to local-video-path.
		public static string URLToLocalVideoPath(string _url)
		{
			string fileName = URLToFileName(_url);
			return Path.Combine(AppConfig.VideoSavePath, fileName);
		}

		// Convert url to file-name without dots.
		public static string URLToFileNameNoext(string _url)
		{
			string fileName = URLToFileName(_url);
			// Removes every dot, not only the one before the extension, so a.b.mp4 gives abmp4.
			return fileName.Replace(".", string.Empty);
		}

		// Convert url to local-video-path without dots.
		public static string URLToLocalVideoPathNoext(string _url)
		{
			string fileName = URLToFileNameNoext(_url);
			return Path.Combine(AppConfig.VideoSavePath, fileName);
		}

		// Gets a directory of DCIM.
		public static string GetDCIMPath()
		{
			string dcimpath = string.Empty;
			// Platforms not listed here return an empty string; the Android, macOS editor and iOS
			// folders are created if they are missing.
			if (Application.platform == RuntimePlatform.WindowsEditor ||
				Application.platform == RuntimePlatform.WindowsPlayer
			) {
				dcimpath = Application.persistentDataPath;
			}
			else if (Application.platform == RuntimePlatform.Android) {
				dcimpath = "/mnt/sdcard/DCIM/PlanEgg";
                if (!Directory.Exists(dcimpath)) {
					Directory.CreateDirectory(dcimpath);
                }
			}
			else if (Application.platform == RuntimePlatform.OSXEditor) {
				dcimpath = Application.dataPath + "/PlanEgg";
				if (!Directory.Exists(dcimpath)) {
					Directory.CreateDirectory(dcimpath);
				}
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				dcimpath = Application.persistentDataPath + "/PlanEgg";
				if (!Directory.Exists(dcimpath)) {
					Directory.CreateDirectory(dcimpath);
				}
			}
		
			return dcimpath;
		}

		public static void RefreshDCIMPath(string filepath)
		{	
			try {
				// Calls freshenPhotos on the current Android activity; any exception thrown here
				// is only logged.
				using(AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					using(AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
						activity.Call("freshenPhotos", filepath);
					}
				}
			} catch ( Exception exception ) {
				Debug.Log(exception.Message);
			}
		}

		// Convert url to local-audio-path.
		public static string URLToLocalAudioPath(string _url)
		{
			string fileName = URLToFileName(_url);
			return Path.Combine(AppConfig.AudioSavePath, fileName);
		}


		// Merge specified-character.
		public static string mergeStringsByTarget(string[] strs, string tar)
		{
			StringBuilder sb = new StringBuilder();
			if (strs != null) {
				for (int i = 0; i < strs.Length; i++) {
					// Appends tar after every item, then drops the last character, so only a
					// one-character tar is fully removed from the end. For example, {a,b} with a
					// comma gives a,b.
					sb.Append(strs[i] + tar);
				}
			}
			
			string merged = sb.ToString();
			if (!string.IsNullOrEmpty(merged)) {
				merged = merged.Remove(merged.Length - 1);
			}
			
			return merged;
		}


		// Gets a mac-address.
		public static string GetMacAddress()
		{
			// A value already in AppConfig.MacAddress is returned without querying the interfaces.
			if (!string.IsNullOrEmpty(AppConfig.MacAddress)) {
				return AppConfig.MacAddress;
			}

			string addr = string.Empty;

			System.Net.NetworkInformation.NetworkInterface[] interfaces = 
                System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();

			foreach (System.Net.NetworkInformation.NetworkInterface nic in interfaces) {
				Debug.Log(nic.Description);

				// Stops at an interface described as en0, or else at the first interface with a
				// non-empty physical address; if none has one, the result is empty.
				if (nic.Description == "en0") {
					addr = nic.GetPhysicalAddress().ToString();
					break;
				}

				addr = nic.GetPhysicalAddress().ToString();
				if (addr != string.Empty) {
					break;
				}
			}

			return addr;
		}

		// Limit length for string.
		public static string StringLimit_Len(string src, int len = 10)
		{
			// For example, abcdefghijkl with len 10 gives abcdefghij...; null or short strings
			// come back as they are.
			if (src != null && src.Length > len) {
				return src.Substring(0, len) + MoreWordsReplacer;
			}

			return src;
		}

		// Gets a apk-path.
		public static string GetApkPathByVersionCode(string version_code)
		{
			return string.Format("{0}/蛋计划_{1}.apk", Application.persistentDataPath, version_code);
		}

		// Check the permission.
		public static bool CheckPermission(string permission)
		{
			// On iOS only camera and album are checked; every other name, and every other
			// platform, reports true.
			if (Application.platform == RuntimePlatform.Android) {
				using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
						return activity.Call<bool>("CheckPermission", permission);
					}
				}
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				if (permission == "camera") {
					return AppStore.CameraEnable();
				}else if (permission == "album") {
					return AppStore.EnablePhoto();
				}else {
					return true;
				}
			}
			else {
				return true;
			}
		}

		// OpenWebView
		public static void OpenWebView(string uri, string title)
		{
			// Android and iOS open an in-app view through native calls, with iOS calling
			// Main.DisableSound_WebView first; other platforms open the URI with
			// Application.OpenURL.
			if (Application.platform == RuntimePlatform.Android) {
				using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
						activity.Call("OpenWebView", uri, title);
					}
				}
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				Main.DisableSound_WebView();
				AppStore.openWebView(uri, title);
			}else {
				Application.OpenURL(uri);
			}
		}


		// Convert an app-version string to int.
		public static int StringAppVersion2Int(string vercode)
		{
			string[] parts = vercode.Split('.');
			int version = 0;
			if (parts != null && parts.Length > 0) {
				for (int i = 0; i < parts.Length; i++) {
					// Each part is weighted 100 times the part after it. For example, 1.2.3 gives
					// 10000+200+3 = 10203. Non-numeric parts throw.
					version += Convert.ToInt32(parts[i]) * (int)Math.Pow(100, parts.Length - (i + 1));
				}
			}

			return version;
		}

		// Check a new app-version.
		public static bool CheckNewAppVersion(string vercode)
		{
			return StringAppVersion2Int(vercode) > StringAppVersion2Int(Application.version);
		}


		// ConvertStringToDateTime
		public static DateTime ConvertStringToDateTime (string timeStamp)  
		{  
			//timestamp : milliseconds
            DateTime epoch = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970,1,1));  
			// Appending four zeros multiplies milliseconds by 10000, the number of 100-nanosecond
			// ticks in a millisecond. For example, 1000 becomes 10000000 ticks, one second after
			// the local-time epoch.
			long ticks = long.Parse(timeStamp + "0000");  
            TimeSpan toNow = new TimeSpan(ticks);          
			return epoch.Add(toNow);  
		}  
		//ConvertStringToDateString  
		public static string ConvertStringToDateString(string timeStamp)  
		{  
			// The month is unpadded and the day has two digits, with Chinese year, month and day
			// markers.
			return ConvertStringToDateTime(timeStamp).ToString("yyyy年M月dd日");  
		}  
	}
}
