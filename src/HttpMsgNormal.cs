/*
 * Holds status and msg, with data kept as a plain string.
 */
using System;

[Serializable]
public struct HttpMsgNormal
{
	public int status;
	public string msg;
	public string data;
}
