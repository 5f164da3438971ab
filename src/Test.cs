/*
 * Provides test hooks. One button calls a method on the current Android activity, another toggles
 * the tester object's active state, and ReceiveMessage shows a string as a toast.
 */
using UnityEngine;

public class Test : MonoBehaviour {

	public Transform tester;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	public void click(){
		// Any exception is only logged, for example one raised when the Java class or method is
		// unavailable.
		try{
			using(AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using(AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity"))
				{
					activity.Call( "TestUnitySendMessage" ,new string[]{"xxx" , "xxxxxxxxxxxxxxx"} );
				}
			}
		}catch(System.Exception ex){
			Debug.Log( ex.Message );
		}
	}

	public void click2(){
		// Each call flips tester between active and inactive.
		tester.gameObject.SetActive(!tester.gameObject.activeSelf);
	}

	void ReceiveMessage( string str ){
		// Received text goes through the toast queue, so empty or duplicate strings are ignored.
		MessageBox.ShowOnlyText( str );
	}



}
