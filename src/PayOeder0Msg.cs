/// <summary>
/// Holds status, msg and data, where data has pay_way_code and order_info as strings.
/// </summary>
[System.Serializable]
public struct PayOeder0Msg
{
	public Data data;
	public int status;
	public string msg;
	
	[System.Serializable]
	public struct Data
	{
		public string pay_way_code;
		public string order_info;
	}
}
