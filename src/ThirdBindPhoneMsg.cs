/// <summary>
/// Holds status, msg and data, where data has only an access_token string.
/// </summary>
[System.Serializable]
public struct ThirdBindPhoneMsg
{
	public Data data;
	public int status;
	public string msg;
	
	[System.Serializable]
	public struct Data
	{
		public string access_token;
	}
}
