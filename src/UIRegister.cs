/*
 * Runs a two-step phone sign-up. In step one, OnGetCode asks for an SMS code and locks its button
 * behind a 60-tick countdown. OnNext then sends the phone and code to /auth/vphone and keeps the
 * identity_code that comes back. A verified code switches the view to step two, where OnSure
 * checks both passwords and posts them with that identity_code to the register endpoint. The step
 * panels are children of _BodyPart_ picked by currStepId, and _Open_ clears every field and
 * returns to step one.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRegister : UIBase
{
	/// <summary>
	/// Every request from this panel uses this constant, so the code request, the verification and
	/// the registration all send the same operation type.
	/// </summary>
	private const string opt_type = "1"; // 账户注册为1

	public Countdown countdown;
	public Button GetCodeBTN;
	public Text getCodeTxt;
	public InputField PhoneNumber_InputField;
	public InputField Code_InputField;
	public InputField Password1_InputField;
	public InputField Password2_InputField;

	/// <summary>
	/// Index into stepUIs: 0 is the phone/code step and 1 is the password step. Only a verification
	/// that succeeds sets it to 1, and _Open_ sets it back to 0.
	/// </summary>
	private int currStepId;
	private GameObject[] stepUIs;

	/// <summary>
	/// Filled only by a verification that succeeds and sent by OnSure. _Open_ does not clear it, so
	/// it keeps the last verified value until a new verification replaces it.
	/// </summary>
	private string identity_code = string.Empty;

	protected override void _Start_() 
	{
		if (_BodyPart_) 
		{
			// The children must be named "Step1" and "Step2", because i+1 makes the names start at
			// 1; for example, i = 0 looks up "Step1".
			stepUIs = new GameObject[ 2 ];
			
			string sName = "Step";
			for( int i = 0; i < stepUIs.Length; ++i ) 
			{
				stepUIs[ i ] = _BodyPart_.FindChild( sName + (i+1).ToString() ).gameObject;
			}
			// currStepId still has its default of 0 here, so the first step is the one shown.
			ShowStepUI();
		}

		if (countdown) 
		{
			// When the countdown ends, the callback makes the get-code button usable again.
			countdown.onTickEndFunc = onTickEndFunc;
		}
	}

	protected override void _Update_()
	{

	}

	protected override void _Open_()
	{
		PhoneNumber_InputField.text = string.Empty;
		Code_InputField.text = string.Empty;
		Password1_InputField.text = string.Empty;
		Password2_InputField.text = string.Empty;

		currStepId = 0;
		ShowStepUI();
	}

	protected override void _Close_()
	{

	}

	// 下一步
	public void OnNext() 
	{
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
		
		// Only the character count is checked: exactly 11 for the phone and, below, exactly 6 for
		// the code.
		if (PhoneNumber_InputField.text.Length != 11) 
		{
			MessageBox.ShowConfirm("请输入11位手机号", string.Empty, null, null, "确定");
			return;
		}
		if (Code_InputField.text.Length != 6) 
		{
			MessageBox.ShowConfirm("请输入6位验证码", string.Empty, null, null, "确定");
			return;
		}

		// The loading panel is keyed by this object's name; the callback hides it at its end on
		// every path.
		LoadingPanel.Show( gameObject.name, true );

		HttpTask httpTask = new HttpTask( "/api/0/auth/vphone", ( string text, bool succ ) => 
         {
			if (succ) 
			{
				HttpCommonMsg commonMsg = JsonUtility.FromJson<HttpCommonMsg>( text );
				// Both conditions must hold before moving on. Otherwise the server message is
				// shown if there is one, and the panel stays on step one.
				if (!string.IsNullOrEmpty( commonMsg.data.identity_code ) && commonMsg.status == 0) 
				{
					identity_code = commonMsg.data.identity_code;
					currStepId = 1;
					ShowStepUI();
				} 
				else if (!string.IsNullOrEmpty( commonMsg.msg )) 
				{
					MessageBox.ShowConfirm(commonMsg.msg, string.Empty, null, null, "确定");
				}
			} 
			else 
			{
				// When the transport fails, text holds the error and is shown as-is.
				MessageBox.ShowOnlyText(text);
			}

			LoadingPanel.Show( gameObject.name, false );
         });

		httpTask.AddValue( "opt_type", opt_type);
		httpTask.AddValue( "phone_no", PhoneNumber_InputField.text );
        httpTask.AddValue( "vcode", Code_InputField.text);
		httpTask.RequestHttps = true;
		HttpMgr.AddTask( httpTask );
	}

	// 确定
	public void OnSure() 
	{
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
		
		// Both lengths must be between 6 and 18 inclusive: 5 characters is rejected and 18 is
		// accepted.
		if (Password1_InputField.text.Length < 6 || Password1_InputField.text.Length > 18) 
		{
			MessageBox.ShowConfirm("请输入6-18位新密码", string.Empty, null, null, "确定");
			return;
		}
		if (Password2_InputField.text.Length < 6 || Password2_InputField.text.Length > 18) 
		{
			MessageBox.ShowConfirm("请输入6-18位确认密码", string.Empty, null, null, "确定");
			return;
		}
		// Equality is checked only after both fields pass the length check.
		if (Password1_InputField.text != Password2_InputField.text) 
		{
			MessageBox.ShowConfirm("两次输入的密码不一致", string.Empty, null, null, "确定");
			return;
		}

		LoadingPanel.Show( gameObject.name, true );

		HttpTask httpTask = new HttpTask("/api/0/auth/app/register",  ( string text, bool succ ) => 
         {
			LoadingPanel.Show( gameObject.name, false );
			if (succ) 
			{
				HttpResetPSMsg resetpsMsg = JsonUtility.FromJson<HttpResetPSMsg>( text );
				if (resetpsMsg.status == 0) 
				{
					// The phone is stored on the user only when the status is 0, and the panel
					// then goes back.
					UserInfo.Self.PhoneNumber = PhoneNumber_InputField.text;
					MessageBox.ShowConfirm("注册成功", string.Empty, null, null, "确定");
					OnBack();
				} 
				else if (!string.IsNullOrEmpty( resetpsMsg.msg )) 
				{
					MessageBox.ShowConfirm(resetpsMsg.msg, string.Empty, null, null, "确定");
				}
			} 
			else 
			{
				MessageBox.ShowOnlyText( text );
			}
		});
		httpTask.AddValue( "opt_type", opt_type);
		httpTask.AddValue( "phone_no", PhoneNumber_InputField.text );
		httpTask.AddValue( "new_pws", Password1_InputField.text );
		httpTask.AddValue( "repeat_pws", Password2_InputField.text );
		httpTask.AddValue( "identity_code", identity_code );
		httpTask.AddValue( "source_type", "1" );

		httpTask.RequestHttps = true;
		HttpMgr.AddTask( httpTask );
	}

	// 获取验证码
	public void OnGetCode() 
	{
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);

		if (PhoneNumber_InputField.text.Length != 11) 
		{
			MessageBox.ShowConfirm("请输入11位手机号", string.Empty, null, null, "确定");
			return;
		}

		if (countdown) 
		{
			// The countdown starts before the request is sent. The label turns light grey and the
			// button stays disabled until onTickEndFunc runs.
			countdown.allTick = 60;
			countdown.DoTick();

			getCodeTxt.color = new Color( 0.83f, 0.83f, 0.83f, 1f);
			GetCodeBTN.interactable = false;
		}

		HttpTask httpTask = new HttpTask("/api/0/auth/vcode", ( string text, bool succ ) => 
         {
			if (succ) 
			{
				HttpCommonMsg commonMsg = JsonUtility.FromJson<HttpCommonMsg>( text );
				if (commonMsg.status != 0) 
				{
					// A non-zero status sets the remaining ticks to zero.
					countdown.allTick = 0;
				}
				// The server message is shown whatever the status is, so success messages appear
				// as well.
				if (!string.IsNullOrEmpty( commonMsg.msg )) 
				{
					MessageBox.ShowConfirm(commonMsg.msg, string.Empty, null, null, "确定");
				}
			} 
			else 
			{
				MessageBox.ShowOnlyText(text);
			}
		});
		httpTask.AddValue( "opt_type", opt_type);
		httpTask.AddValue( "phone_no", PhoneNumber_InputField.text);

		httpTask.RequestHttps = true;
		HttpMgr.AddTask( httpTask );
	}

	private void ShowStepUI() 
	{
		// stepUIs stays null when _Start_ found no _BodyPart_; in that case no step is switched.
		if (stepUIs == null) 
		{
			return;
		}
		for( int i = 0; i < stepUIs.Length; ++i ) 
		{
			// All steps are hidden first, so exactly one panel is visible afterwards.
			stepUIs[ i ].gameObject.SetActive( false );
		}
		stepUIs[ currStepId ].gameObject.SetActive( true );
	}

	private void onTickEndFunc()
	{
		// Runs at the end of the countdown: it enables the button, turns the label white and sets
		// it to the resend text.
		GetCodeBTN.interactable = true;
		getCodeTxt.color = Color.white;
		getCodeTxt.text = "重新发送";
	}
}
