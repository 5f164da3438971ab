/*
 * Holds status, msg and data, where data has access_token, sid, residenceTime and an is_bind_phone
 * flag.
 */
using System;

[Serializable]
public struct LoginMsg
{
	public int status;
	public string msg;
	public Data data;
	
	[Serializable]
	public struct Data
	{
		public string access_token;
		public bool is_bind_phone;
		public string sid;
		public string residenceTime;
	}
}
