/*
 * Provides a shared dialog and a toast layer. The dialog has one or two buttons, and their
 * callbacks receive the params given when it was shown. Short text messages wait in a queue and
 * show one at a time for showTickTime seconds each. The static Show methods go through the
 * instance set in Start and ignore empty text. The toast queue is static, so messages can be
 * queued before Start runs. Update sizes the visible toast every frame and pops the next message
 * once its display time has passed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MessageBox : MonoBehaviour {
	public static MessageBox Self;

	private delegate_OnConfirmCancel OnConfirmFunc;
	private delegate_OnConfirmCancel OnCancelFunc;
	/// <summary>
	/// These are the params stored by the last Show call. They are passed back to whichever button
	/// callback fires.
	/// </summary>
	private object[] inParams;

	public RectTransform rtMsgBoxPnl;
	public RectTransform rtMsgBox;
	public Text txtTitle;
	public Text txtInfo;
	public RectTransform ConfirmBtn;
	public RectTransform CancelBtn;
	public Text txtConfirm;
	public Text txtCancel;

	public RectTransform rtOnlyTxt;
	public Text txtOnlytext;

	/// <summary>
	/// This queue holds pending toasts. lastShow and lastShowTxt track the toast on screen so
	/// duplicates can be rejected.
	/// </summary>
	static List<string> onlytextLs = new List<string>();
	static float showTickTime = 2f;
	/// <summary>
	/// Starting at showTickTime makes the first Update pop a queued message at once.
	/// </summary>
	float nextTickTime = showTickTime;
	static bool lastShow = false;
	static string lastShowTxt = string.Empty;

	public delegate void delegate_OnConfirmCancel( object[] ps );

	// Use this for initialization
	void Start () {
		Self = this;
		this.gameObject.SetActive( true );

		HideOnlyText();
		HideMsgBox();
	}
	
	// Update is called once per frame
	void Update () {
		// 动态设置提示文本的大小
		if( this.rtOnlyTxt.gameObject.activeSelf ){
			// wcount is how many half-screen widths the text needs. Above one, the box is capped
			// at half the screen width in units; otherwise it fits the text. For example, with
			// screen width 1080, pixelsPerUnit 1 and text 700 wide, wcount is 2 and the width is
			// 540 plus 20.
			float wcount = Mathf.Ceil( this.txtOnlytext.preferredWidth * this.txtOnlytext.pixelsPerUnit / (Screen.width / 2f) );
			if( wcount > 1f ){
				float w = Screen.width / 2f / this.txtOnlytext.pixelsPerUnit;
				this.rtOnlyTxt.sizeDelta = new Vector2( w+20f ,this.txtOnlytext.preferredHeight+20f );
			} else {
				this.rtOnlyTxt.sizeDelta = new Vector2( this.txtOnlytext.preferredWidth+20f ,this.txtOnlytext.preferredHeight+20f );
			}	
		}
		// 刷新下一个提示文字
		if( this.nextTickTime >= showTickTime ){
			ShowNextOnlyText();		
		} else {
			this.nextTickTime += Time.deltaTime;
		}
	}

	public void OnConfirm(){
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
		// The box is hidden before the callback runs, so a callback can open a new box without it
		// being hidden right afterward.
		HideMsgBox();
		if ( OnConfirmFunc != null ) {
			OnConfirmFunc( inParams );		
		}
	}
	public void OnCancel(){
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
		HideMsgBox();
		if ( OnCancelFunc != null ) {
			OnCancelFunc( inParams );		
		}
	}

	void HideMsgBox(){
		this.rtMsgBoxPnl.gameObject.SetActive( false );
	}

	void _ShowConfirm( string _info = "" , string _title = "" , object[] ps = null , delegate_OnConfirmCancel _OnConfirm = null ,string _confirm = "确定")
	{
		this.txtInfo.text = _info;
		this.txtTitle.text = _title;
		this.inParams = ps;
		this.OnConfirmFunc = _OnConfirm;

		this.rtMsgBoxPnl.gameObject.SetActive( true );

		this.txtConfirm.text = _confirm;
		// The single-button layout centres Confirm horizontally and hides Cancel.
		this.ConfirmBtn.anchoredPosition = new Vector2( 0f , this.ConfirmBtn.anchoredPosition.y );
		this.ConfirmBtn.gameObject.SetActive( true );
		this.CancelBtn.gameObject.SetActive( false );
	}

	public static void ShowConfirm( string _info = "" , string _title = "" , object[] ps = null , delegate_OnConfirmCancel _OnConfirm = null ,string _confirm = "确定") {
		if( string.IsNullOrEmpty( _info ) ){
			return;
		}
		if( Self ){
			Self._ShowConfirm( _info , _title , ps , _OnConfirm , _confirm );
		}
	}




	void _ShowConfirmCancel( string _info = "" , string _title = "" , object[] ps = null , delegate_OnConfirmCancel _OnConfirm = null , delegate_OnConfirmCancel _OnCancel = null ){
		this.txtInfo.text = _info;
		this.txtTitle.text = _title;
		this.inParams = ps;
		this.OnConfirmFunc = _OnConfirm;
		this.OnCancelFunc = _OnCancel;

		this.rtMsgBoxPnl.gameObject.SetActive( true );
		
		this.txtConfirm.text = "确定";
		// Confirm sits a quarter of the box width right of centre and Cancel a quarter left. For
		// example, a 600-wide box gives plus and minus 150.
		this.ConfirmBtn.anchoredPosition = new Vector2( this.rtMsgBox.rect.width / 4f , this.ConfirmBtn.anchoredPosition.y );
		this.ConfirmBtn.gameObject.SetActive( true );
		this.txtCancel.text = "取消";
		this.CancelBtn.anchoredPosition = new Vector2( -this.rtMsgBox.rect.width / 4f , this.CancelBtn.anchoredPosition.y );
		this.CancelBtn.gameObject.SetActive( true );
	}
	public static void ShowConfirmCancel( string _info = "" , string _title = "" , object[] ps = null , delegate_OnConfirmCancel _OnConfirm = null , delegate_OnConfirmCancel _OnCancel = null ){
		if( string.IsNullOrEmpty( _info ) ){
			return;
		}
		if( Self ){
			Self._ShowConfirmCancel( _info , _title , ps , _OnConfirm , _OnCancel );
		}
	}

	void _ShowConfirmCancelEx( string _info = "" , string _title = "" , object[] ps = null , delegate_OnConfirmCancel _OnConfirm = null , delegate_OnConfirmCancel _OnCancel = null , string _confirm = "确定" , string _cancel = "取消"){
		this.txtInfo.text = _info;
		this.txtTitle.text = _title;
		this.inParams = ps;
		this.OnConfirmFunc = _OnConfirm;
		this.OnCancelFunc = _OnCancel;

		this.rtMsgBoxPnl.gameObject.SetActive( true );
		
		// This works like ShowConfirmCancel but uses button labels from the caller.
		this.txtConfirm.text = _confirm;
		this.ConfirmBtn.anchoredPosition = new Vector2( this.rtMsgBox.rect.width / 4f , this.ConfirmBtn.anchoredPosition.y );
		this.ConfirmBtn.gameObject.SetActive( true );
		this.txtCancel.text = _cancel;
		this.CancelBtn.anchoredPosition = new Vector2( -this.rtMsgBox.rect.width / 4f , this.CancelBtn.anchoredPosition.y );
		this.CancelBtn.gameObject.SetActive( true );
	}
	public static void ShowConfirmCancelEx( string _info = "" , string _title = "" , object[] ps = null , delegate_OnConfirmCancel _OnConfirm = null , delegate_OnConfirmCancel _OnCancel = null , string _confirm = "确定" , string _cancel = "取消"){
		if( string.IsNullOrEmpty( _info ) ){
			return;
		}
		if( Self ){
			Self._ShowConfirmCancelEx( _info , _title , ps , _OnConfirm , _OnCancel , _confirm , _cancel );
		}
	}

	void HideOnlyText(){
		this.rtOnlyTxt.gameObject.SetActive( false );
	}
	void ShowNextOnlyText(){
		if( onlytextLs.Count > 0 ){
			this.nextTickTime = 0f;

			string strinfo = onlytextLs[0];
			onlytextLs.RemoveAt( 0 );
			this.rtOnlyTxt.gameObject.SetActive( true );
			this.txtOnlytext.text = strinfo;
			lastShowTxt = strinfo;
			lastShow = true;

			// This sets an initial size with 40 padding. Update resizes the box with 20 padding on
			// later frames.
			this.rtOnlyTxt.sizeDelta = new Vector2( this.txtOnlytext.preferredWidth+40f ,this.txtOnlytext.preferredHeight+20f );
		} else {
			this.rtOnlyTxt.gameObject.SetActive( false );
			lastShow = false;
		}
	}


	public static void ShowOnlyText( string _info ){
		// Messages that contain the timeout text are dropped when AppConfig turns them off. The
		// null check comes before Contains.
		if( !AppConfig.IsShowTimeOutTxt && _info != null && _info.Contains("请求超时") ){
			return ;
		}

		if( string.IsNullOrEmpty( _info ) ){
			return;
		}

		// A message already in the queue, or currently on screen, is not queued again.
		foreach( string str in onlytextLs ){
			if( str == _info ){
				return;
			}
		}

		if( lastShow && lastShowTxt == _info ){
			return;
		}

		onlytextLs.Add( _info );
	}


}
