/*
 * Holds status, msg and data, where data has remain_num and a list of items, each with an id, a
 * name and an integer rec_type.
 */
using System.Collections.Generic;

[System.Serializable]
public struct GoodNewsRecommendMsg
{
	public int status;
	public string msg;
	public Data data;
	
	[System.Serializable]
	public struct Data
	{
		public int remain_num;
		public List<Item> data_list;
	}

	[System.Serializable]
	public struct Item
	{
		public string	 id;
		public string  name;
		public int rec_type;
	}
}
