/*
 * Holds status, msg and data, where data has an id, a title, content and a list of image URIs.
 */
using System.Collections.Generic;

[System.Serializable]
public struct NewsFullInfoMsg
{
	public int status;
	public string msg;
	public Data data;
	
	[System.Serializable]
	public struct Data
	{
		public string content;
		public string id;
		public List<string> image_uris;
		public string title;
	}
}
