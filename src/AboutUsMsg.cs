/// <summary>
/// Holds status, msg and data, where data has name and qr_code_url.
/// </summary>
[System.Serializable]
public struct AboutUsMsg
{
	public int status;
	public string msg;
	public Data data;
	
	[System.Serializable]
	public struct Data
	{
		public string name;
		public string qr_code_url;
	}
}
