/// <summary>
/// Holds status, msg and data, where data has the coin, sign-day and sign-count numbers, todayFlag,
/// and begin and end time strings.
/// </summary>
[System.Serializable]
public struct SigninMsg
{
	public int status;
	public string msg;
	public Data data;
	
	[System.Serializable]
	public struct Data
	{
		public int giveCoin;
		public int signDays;
		public int signCount;
		public bool todayFlag;
		public string beginTime;
		public string endTime;
	}
}
