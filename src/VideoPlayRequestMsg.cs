/*
 * Holds the test data that UIVideoTest parses through JsonUtility: video fields and the question
 * list that drives its quiz.
 */
using System;
using System.Collections.Generic;

[Serializable]
public struct VideoPlayRequestMsg
{
	public int      status;
	public string   msg;
	public Data     data;
	
	[Serializable]
	public struct Data
	{
		public string                cid;
		public string                id;
		public string                image_uri;
		public List<Question> questions;
		public string                video_name;
		public string                video_uri;
	}
	
	[Serializable]
	public struct Item
	{
		/// <summary>
		/// UIVideoTest shows val as the choice text and key as its label.
		/// </summary>
		public string key;
		public string val;
	}
	
	[Serializable]
	public struct Question
	{
		/// <summary>
		/// Compared with the picked item's key to judge the answer.
		/// </summary>
		public string       answer;
		public string       content;
		public string       correct_dub;
		public string       id;
		public List<Item> items;
		public string       vid;
		public string       voice_uri;
		public string       wrong_dub;
	}
}
