/// <summary>
/// Holds status, msg and data, where data has nick_name, phone_no, school_name and school_address
/// strings.
/// </summary>
public struct UserInfoMsg
{
	public Data data;
	public int status;
	public string msg;
	
	[System.Serializable]
	public struct Data
	{
		public string nick_name;
		public string phone_no;
		public string school_address;
		public string school_name;
	}
}
