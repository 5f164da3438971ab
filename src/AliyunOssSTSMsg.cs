/*
 * Holds status, msg and data, where data carries an access key pair, a security token, an
 * expiration string and a uri.
 */
using System;

[Serializable]
public struct AliyunOssSTSMsg
{
	public int		status;
	public string	msg;
	public Data		data;

	[Serializable]
	public struct Data
	{
		public string access_key_id;
		public string access_key_secret;
		public string expiration;
		public string security_token;
		public string uri;
	}
}
