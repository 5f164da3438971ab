/// <summary>
/// Holds status, msg and data, where data has one order_no string.
/// </summary>
[System.Serializable]
public struct PayOeder2Msg
{
	public Data data;
	public int status;
	public string msg;
	
	[System.Serializable]
	public struct Data
	{
		public string order_no;
	}
}
