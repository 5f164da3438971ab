/// <summary>
/// Holds status, msg and data, where data has QR_CODE and SHARE_URL strings.
/// </summary>
public struct QRCodeImgMsg
{
	public Data data;
	public int status;
	public string msg;
	
	[System.Serializable]
	public struct Data
	{
		public string QR_CODE;
		public string SHARE_URL;
	}
}
