/*
 * Handles a double press of Back to exit, but only on the main, login and bind-phone screens. The
 * first Escape shows a hint panel, and a second within resetTime seconds quits. The hint hides
 * once that window passes.
 */
using UnityEngine;

public class UIAppQuiter : MonoBehaviour {

	Transform pnlQuitTmp;

	/// <summary>
	/// Starting at -10 ensures the first press can never count as the second.
	/// </summary>
	float lastTime = -10f;
	static float resetTime = 1f;

	// Use this for initialization
	void Start () {
		pnlQuitTmp = this.transform.FindChild("pnlQuitTmp");
		pnlQuitTmp.gameObject.SetActive( false );
	}
	
	// Update is called once per frame
	void Update () {
		if( UIManager.IsInMainUI || UIManager.IsOpened("UILogin") || UIManager.IsOpened("UIBindPhone") ){
			if( Input.GetKeyDown( KeyCode.Escape ) ){
				// For example, a press at 5.0 followed by one at 5.8 quits; a second press at 6.5
				// only restarts the window.
				if( Time.time - lastTime <= resetTime ){
					Quit();
				} else {
					lastTime = Time.time;
					pnlQuitTmp.gameObject.SetActive( true );
				}
			}
			if( pnlQuitTmp.gameObject.activeInHierarchy ){
				if( Time.time - lastTime > resetTime ){
					pnlQuitTmp.gameObject.SetActive( false );
				}
			}
		}
	}





	public static void Quit(){
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity"))
			{
				// The Android activity is told through UnityCallQuit before Application.Quit runs.
				jo.Call("UnityCallQuit" ,new string[]{});

				Application.Quit();
			}
		}
	}




}
