/// <summary>
/// Holds a token reply with expires_in as an integer and no status or msg.
/// </summary>
[System.Serializable]
public struct WXLoginMsg
{
	public string access_token;
	public int expires_in;
	public string refresh_token;
	public string openid;
	public string scope;
	public string unionid;
}
