/// <summary>
/// Holds status, msg and data, where data has one txt string.
/// </summary>
public struct AboutCoinMsg
{
	public Data data;
	public int status;
	public string msg;

	[System.Serializable]
	public struct Data
	{
		public string txt;
	}
}
