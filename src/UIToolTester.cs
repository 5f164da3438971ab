/*
 * Debug panel that edits the HTTP base address. _Start_ fills the field with the address saved in
 * PlayerPrefs, or with the placeholder text when nothing is saved. Button 1 applies and saves the
 * address, and button 0 opens the local video list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIToolTester : UIBase 
{
	public InputField Url;

	protected override void _Start_()
	{
		string urlInMemory = PlayerPrefs.GetString( "UIToolTester_Url" );
		if (!string.IsNullOrEmpty( urlInMemory )) 
		{
			Url.text = urlInMemory;
		}
		else 
		{
			// The placeholder must be a Text component, or the cast throws.
			Text placeholder = (Text)Url.placeholder;
			if (!string.IsNullOrEmpty(placeholder.text)) 
			{
				Url.text = placeholder.text;
			}
		}
		
		Url.MoveTextEnd(false);
	}

	private void OnSubmit( string text )
	{
		Debug.Log(text);
		Url.MoveTextEnd(false);
	}

	public char OnValidateInput( string text, int charIndex, char addedChar )
	{
		Debug.Log( text + "  " + charIndex + "   " + addedChar );
		Url.MoveTextEnd (false);
		// Logs the input and returns a space character.
		return ' ';
	}

	protected override void _Update_()
	{
		// Selects the field again every frame, so it keeps the input focus.
		EventSystem.current.SetSelectedGameObject( Url.gameObject );
	}
	
	protected override void _Open_()
	{
		
	}
	
	protected override void _Close_()
	{
		
	}
	
	//buttonClicked
	public void OnBtnClicked(int type)
	{
		if (type == 0) 
		{
			UIManager.OpenUI("UILocalVideoList", null);
		} 
		else if(( type == 1 ) ) 
		{
			// Switches the request base address for the rest of the session and saves it for the
			// field's restore in _Start_.
			AppConfig.HttpRequestUrl = Url.text;
			PlayerPrefs.SetString( "UIToolTester_Url", Url.text );
		}
	}
}
