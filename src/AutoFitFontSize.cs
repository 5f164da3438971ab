/*
 * Writes a string into the UI Text on the same object and chooses a font size from the string's
 * length and the configured AutoFitType; assigning StrText runs the fit.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoFitFontSize : MonoBehaviour {
	public AutoFitType AFT;
	Text uiText;
	string strText;

	public Text UIText{
		get{
			if( uiText == null ){
				uiText = this.GetComponent<Text>();
			}
			return uiText;
		}
	}

	public string StrText{
		get{ return strText; }
		set{
			strText = value;
			AutoFit();
		}
	}

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	void AutoFit(){
		UIText.text = StrText;
		switch( AFT ){
		case AutoFitType.VideoPrice:
		case AutoFitType.ARWordPrice:
		case AutoFitType.MoreVideoPrice:
			// Price types drop 2 points per character, from 24 at one character to 18 at four. For
			// example, "123" gives 20. Empty or longer strings keep the current size.
			if( StrText.Length == 1 ){
				UIText.fontSize = 24;
			} else if( StrText.Length == 2 ){
				UIText.fontSize = 22;
			} else if( StrText.Length == 3 ){
				UIText.fontSize = 20;		
			} else if( StrText.Length == 4 ){
				UIText.fontSize = 18;		
			}
			break;
		// For example, 12 characters gives 20 and 25 characters gives 15. Any type not listed only
		// sets the text.
		case AutoFitType.VideoTest:
			if( StrText.Length <= 10 ){
				UIText.fontSize = 24;
			} else if( StrText.Length <= 15 ){
				UIText.fontSize = 20;
			} else if( StrText.Length <= 20 ){
				UIText.fontSize = 16;
			} else {
				UIText.fontSize = 15;
			}
			break;
		}
	}

}
