/// <summary>
/// Uses the same status, msg and string data layout as HttpMsgNormal.
/// </summary>
[System.Serializable]
public struct HttpResetPSMsg
{
	public int status;
	public string msg;
	public string data;
}
