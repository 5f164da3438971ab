/*
 * Holds status, msg and data, where data carries ar_id, is_play and psy_coin.
 */
using System;

[Serializable]
public struct ARWordInfoMsg
{
	public int		status;
	public string	msg;
	public Data		data;
	
	[Serializable]
	public struct Data
	{
		public string  ar_id;
		public string	is_play;
		public int    psy_coin;
	}
}
