/*
 * Holds status, msg and data, where data has lists of Arword, Video and VideoSupport entries, each
 * with an amount, plus pay_balance, func_vip, activityFlag and childMessages.
 */
using System.Collections.Generic;

[System.Serializable]
public class UIMainMsg
{
	/// <summary>
	/// Unlike the struct types beside it, UIMainMsg is a class, so an assignment copies a reference
	/// rather than the fields.
	/// </summary>
	public int status;
	public string msg;
	public Data data;
	
	[System.Serializable]
	public struct Video
	{
		public int amount;
		public string cid;
	}
	
	[System.Serializable]
	public struct Arword
	{
		public int amount;
		public string cid;
	}
	
	[System.Serializable]
	public struct VideoSupport
	{
		public int amount;
		public string video_type;
	}

	[System.Serializable]
	public struct Data
	{
		public List<Arword> arwords;
		public List<Video> videos;
		public List<VideoSupport> video_supports;
		public string pay_balance;
		public string func_vip;
		public int activityFlag;
		public int childMessages;
	}
}
