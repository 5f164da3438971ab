/*
 * Describes one HTTP request: its path, result callback, form key-value pairs, access token,
 * method, timeout, and how loading is shown. The object holds request settings and result state,
 * and the request is queued elsewhere, as through HttpMgr.AddTask. The token comes from the
 * logged-in user or from an explicit argument. An empty token stays string.Empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HttpTask{
	public delegate void delegate_OnResult( string text , bool succ );
	public delegate_OnResult OnResult;
	public string URL = string.Empty;

	// 网络返回的结果
	public WWW www;

	// 内部数据： 超时时间
	public float timeOut = 20f;

	// 是否已经马上被撤销
	public bool isDispose;

	// 发送是否已经完成
	public bool isDone;

	// Http连接类型
	public HttpType Type = HttpType.POST;

	// 是否加载https
	public bool RequestHttps = false;

	// Post请求加载的json数据结构
	public Base_PMsg postJson;

	// 键值对
	public Dictionary<string, string> Values = new Dictionary<string, string>();
	string accesstoken = string.Empty;

	// 是否加载DURL地址
	public bool DURL = false;

	// 连接时是否显示loading界面
	public HttpLoadingType LoadingType = HttpLoadingType.none;

	public HttpTask (string _url ,  delegate_OnResult _OnResult) {
		// The token is copied only when a user object exists and holds a non-empty token.
		if (UserInfo.Self && !string.IsNullOrEmpty (UserInfo.Self.Accesstoken)) {
			Accesstoken = UserInfo.Self.Accesstoken;
		}
		this.URL = _url;
		this.OnResult = _OnResult;
	}

	/// <summary>
	/// This constructor takes an explicit token, which wins over the logged-in user's token.
	/// </summary>
	public HttpTask (string _url ,  string access_token , delegate_OnResult _OnResult) {
		if (!string.IsNullOrEmpty (access_token)) {
			Accesstoken = access_token;
		}
		this.URL = _url;
		this.OnResult = _OnResult;
	}

	public string Accesstoken{
		get{ return accesstoken; }
		set{
			accesstoken = value;
		}
	}

	/// <summary>
	/// Adding a key a second time overwrites its value instead of throwing.
	/// </summary>
	public void AddValue(string key, string value){
		if (Values.ContainsKey(key)) {
			Values[key] = value;
		}
		else {
			Values.Add(key, value);
		}
	}

	/// <summary>
	/// Each pair becomes a "key=value" line; for example, a=1 and b=2 give "a=1\nb=2\n".
	/// </summary>
	public string DataToString(){
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		foreach (var item in Values){
			sb.Append(string.Format("{0}={1}\n", item.Key, item.Value));
		}
		return sb.ToString();
	}

	/// <summary>
	/// Only sync mode shows the loading panel here. OutLoading takes no action for any mode.
	/// </summary>
	public void InLoading(){
		switch (LoadingType) {
		case HttpLoadingType.none:
			break;
		case HttpLoadingType.sync:
			LoadingPanel.Show(string.Empty, true);
			break;
		case HttpLoadingType.asyn:
			break;
		}
	}

	public void OutLoading(){
		switch (LoadingType) {
		case HttpLoadingType.none:
			break;
		case HttpLoadingType.sync:
			break;
		case HttpLoadingType.asyn:
			break;
		}
	}

}
