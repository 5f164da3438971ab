/// <summary>
/// Holds status, msg and data, where data carries access_token, identity_code and send_status
/// strings.
/// </summary>
[System.Serializable]
public struct HttpCommonMsg
{
	public int status;
	public string msg;
	public HttpCommonMsgData data;
}

[System.Serializable]
public struct HttpCommonMsgData
{
	public string access_token;
	public string identity_code;
	public string send_status;
}
