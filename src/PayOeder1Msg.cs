 /// <summary>
 /// Matches PayOeder0Msg except that order_info is an object of seven strings: appid, noncestr,
 /// package, partnerid, prepayid, sign and timestamp.
 /// </summary>
 public struct PayOeder1Msg
{
	public Data data;
	public int status;
	public string msg;
	
	[System.Serializable]
	public struct Data
	{
		public string pay_way_code;
		public DataItem order_info;
	}
	
	[System.Serializable]
	public struct DataItem
	{
		public string appid;
		public string noncestr;
		public string package;
		public string partnerid;
		public string prepayid;
		public string sign;
		public string timestamp;
	}
}
