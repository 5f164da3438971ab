/*
 * Loads asset bundles from local file paths in coroutines and passes the loaded assets, or an
 * error message, to a per-request callback. Callers queue an ABTask through the static AddTask.
 * AddTask only has an effect after Start has registered the shared instance, and the coroutine
 * runs on that instance.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class AssetBundleLoader : MonoBehaviour {
	static AssetBundleLoader Self = null;


	// Use this for initialization
	void Start () {
		Self = this;
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	public class ABTask{
		public string URL;
		public delegate_OnResult OnResult;

		public ABTask( string _url , delegate_OnResult _onResult = null ){
			this.URL = _url;
			this.OnResult = _onResult;
		}

		public delegate void delegate_OnResult( string text , Object[] objs );
	}

	IEnumerator LocalLoad( ABTask task ){
		if( File.Exists( task.URL ) ){
			string url = "file:///" + task.URL;
			WWW www = new WWW( url );
			yield return www;
			if( www.isDone && www.error == null ){
				Object[] objs = www.assetBundle.LoadAllAssets();
				if( task.OnResult != null ){
					// Success is signalled by the literal text "succ"; on failure the objects
					// argument is null.
					task.OnResult( "succ" , objs );
				}
				// Unload(false) frees the bundle but leaves the assets already handed to the
				// callback usable.
				www.assetBundle.Unload( false );
			} else {
				if( task.OnResult != null ){
					task.OnResult( "解析错误:" + task.URL , null );
				}
			}
			www.Dispose();
		} else {
			if( task.OnResult != null ){
				task.OnResult( "找不到URL：" + task.URL , null );
			}
		}
	}

	void _AddTask( ABTask task ){
		StartCoroutine( LocalLoad( task ) );
	}


	public static void AddTask( ABTask task ){
		if( Self != null ){
			Self._AddTask( task );
		}
	}
}
