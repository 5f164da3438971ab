/*
 * Shows a seconds countdown in a Text and calls a callback once the count drops below zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class Countdown : MonoBehaviour {
	public delegate void TickEndFunc();
	public TickEndFunc onTickEndFunc;

	public int allTick = -1;
	public int intervalTick = 1;
	Text showText;

	// Use this for initialization
	void Start () {
		this.showText = this.GetComponent<Text>();
	}
	
	public void DoTick () {
		if( showText ){
			showText.text = allTick.ToString() + "s";
			// With allTick 3 and interval 1 this shows 3s, 2s, 1s and 0s, then fires the callback.
			// Before Start finds the Text, nothing happens.
			allTick -= intervalTick;
			if( allTick >= 0 ){
				Invoke( "DoTick" ,intervalTick );
			} else {
				if( onTickEndFunc != null ){
					onTickEndFunc();
				}
			}
		}
	}

	public bool IsTicking{
		get{ return allTick >= 0; }
	}
}
