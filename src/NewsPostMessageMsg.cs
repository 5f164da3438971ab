/// <summary>
/// Holds status, msg and data, where data has one images string.
/// </summary>
[System.Serializable]
public struct NewsPostMessageMsg
{
	public int status;
	public string msg;
	public Data data;
	
	[System.Serializable]
	public struct Data
	{
		public string images;
	}
}
