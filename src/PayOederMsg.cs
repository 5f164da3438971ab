 /// <summary>
 /// Holds status, msg and data, where data has only pay_way_code.
 /// </summary>
 public struct PayOederMsg
{
	public Data data;
	public int status;
	public string msg;
	
	[System.Serializable]
	public struct Data
	{
		public string pay_way_code;
	}
}
