/*
 * Holds status, msg and data, where data carries two URL strings, arword_url and image_url.
 */
using System;

[Serializable]
public struct ARWordsPlayRequestMsg
{
	public int		status;
	public string	msg;
	public ARWordsPlayRequestData data;
}

[Serializable]
public struct ARWordsPlayRequestData
{
	public string	arword_url;
	public string	image_url;
}
