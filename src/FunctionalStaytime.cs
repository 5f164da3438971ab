/*
 * Reports residence time to the server while the user is logged in, once per delayTime seconds of
 * real time. The interval can be reset from a minutes string, and ForceSendTimeMsg sends a report
 * at once.
 */
using UnityEngine;
using System;

public class FunctionalStaytime : MonoBehaviour {
	public static FunctionalStaytime Self;

	static float delayTime = 600;

	static HttpTask.delegate_OnResult dh;

	// Use this for initialization
	void Start () {
		Self = this;
	}
	
	// Update is called once per frame
	void Update () {
		if ( Time.realtimeSinceStartup >= lastSendTime + delayTime ) {
			// Moving lastSendTime forward by one interval, rather than to the current time, keeps
			// the reports on a fixed schedule.
			lastSendTime += delayTime;
			
			SendTimeMsg();
		}
	}

	void SendTimeMsg(){
		if( !UserInfo.IsLogin ){
			return;
		}
		
		HttpTask task = new HttpTask( "/api/1/auth/app/residence_time" ,(string text, bool succ)=>{
			if ( succ ) {
				HttpMsgNormal reply = JsonUtility.FromJson<HttpMsgNormal>( text );
				if( reply.status == 0 ){

				} else {
					
				}
			}
			return;
		});
		// The minutes reported come from the interval, so 600 seconds gives 10.
		int minute = (int)(delayTime / 60f);
		task.AddValue( "residenceTime" , minute.ToString() );
		HttpMgr.AddTask( task );
	}

	public static void ForceSendTimeMsg(){
		if (Self) {
			Self.SendTimeMsg();
		}
	}

	public static void SetDelayTime( string timeMin ){
		if ( !string.IsNullOrEmpty( timeMin ) ) {
			// Convert.ToInt32 throws on non-numeric text.
			delayTime = Convert.ToInt32( timeMin ) * 60;
		}
	}

	float lastSendTime;
}
