/// <summary>
/// Holds status, msg and data, where data has access_token, phone, respCode and residenceTime
/// strings.
/// </summary>
[System.Serializable]
public struct WX_LoginMsg
{
	public int status;
	public string msg;
	public Data data;
	
	[System.Serializable]
	public struct Data
	{
		public string access_token;
		public string phone;
		public string respCode;
		public string residenceTime;
	}
}
