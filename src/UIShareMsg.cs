/// <summary>
/// Holds status, msg and data, where data has todayShareCoin and shareTotalCoin integers.
/// </summary>
[System.Serializable]
public struct UIShareMsg
{
	public int status;
	public string msg;
	public Data data;
	
	[System.Serializable]
	public struct Data
	{
		public int todayShareCoin;
		public int shareTotalCoin;
	}
}
