/// <summary>
/// Holds status, msg and data, where data has pay_balance and a param object with access_token,
/// p_price, product_id, salt and sign strings.
/// </summary>
[System.Serializable]
public struct ReadyToPayMsg
{
	public Data data;
	public int status;
	public string msg;
	
	[System.Serializable]
	public struct Data
	{
		public string pay_balance;
		public DataItem param;
	}
	
	[System.Serializable]
	public struct DataItem
	{
		public string access_token;
		public string p_price;
		public string product_id;
		public string salt;
		public string sign;
	}
}
