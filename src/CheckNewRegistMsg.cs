/// <summary>
/// Holds status, msg and data, where data has one integer, giveCoin.
/// </summary>
[System.Serializable]
public struct CheckNewRegistMsg
{
	public int status;
	public string msg;
	public Data data;
	
	[System.Serializable]
	public struct Data
	{
		public int giveCoin;
	}
}
