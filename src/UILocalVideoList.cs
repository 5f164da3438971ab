using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Test tool opened from UIToolTester: one row for each video saved under AppConfig.VideoSavePath.
/// Tapping a row plays that file through LocalMediaPlayerLibary.
/// </summary>
public class UILocalVideoList : UIBase
{
	/// <summary>
	/// Row template: a Button with a Text child. Rows are cloned beside it, one row height apart.
	/// </summary>
	public RectTransform TempItem;

	private List<RectTransform> items = new List<RectTransform>();
	private string[] videoPaths = new string[0];

	protected override void _Start_()
	{
		TempItem.gameObject.SetActive( false );
	}

	protected override void _Update_()
	{

	}

	protected override void _Open_()
	{
		// The folder is read again on every open, so videos saved since then show up.
		if (Directory.Exists( AppConfig.VideoSavePath )) 
		{
			videoPaths = Directory.GetFiles( AppConfig.VideoSavePath );
			System.Array.Sort( videoPaths );
		}
		else 
		{
			videoPaths = new string[0];
		}

		// The rows only grow; surplus rows are hidden.
		for( int i = items.Count; i < videoPaths.Length; ++i ) 
		{
			int selfIdx = i;
			RectTransform row = Instantiate<RectTransform>( TempItem );
			row.SetParent( TempItem.parent, false );
			row.anchoredPosition = new Vector2( TempItem.anchoredPosition.x, TempItem.anchoredPosition.y - i * TempItem.sizeDelta.y );
			row.GetComponent<Button>().onClick.AddListener( () => 
			{
				OnItemClicked( selfIdx );
			});
			items.Add( row );
		}
		for( int i = 0; i < items.Count; ++i ) 
		{
			items[ i ].gameObject.SetActive( i < videoPaths.Length );
			if (i < videoPaths.Length) 
			{
				items[ i ].GetComponentInChildren<Text>().text = Path.GetFileName( videoPaths[ i ] );
			}
		}
	}

	protected override void _Close_()
	{

	}

	public void OnItemClicked( int idx )
	{
		LocalAudioPlayer.PlayEFT( (int)AudioLibary.EFT.Button );
		// The path lies under VideoSavePath, so the player finds the file and plays it locally.
		BlackPanel.Show( true );
		LocalMediaPlayerLibary.Play( videoPaths[ idx ], new VideoPlayRequestMsg() );
	}
}
