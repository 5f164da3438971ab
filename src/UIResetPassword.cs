/*
 * Runs the same two-step phone verification as sign-up, but finishes by resetting the password.
 * fromWhere is read from the open parameters: 0 is the forgotten-password mode and 1 is the mode
 * opened from settings, which locks the phone field. Each open also requests the user's info to
 * prefill the phone, calling itself again every second while no one is logged in. When the reset
 * succeeds, the account type, value and new password are stored on UserInfo.Self, and the panel
 * either goes back or returns to the main UI, depending on fromWhere.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResetPassword : UIBase
{
	public Countdown countdown;
	public Button GetCodeBTN;
	public Text getCodeTxt;
	public InputField PhoneNumber_InputField;
	public InputField Code_InputField;
	public InputField Password1_InputField;
	public InputField Password2_InputField;

	private int currStepId;
	private GameObject[] stepUIs;

	/// <summary>
	/// Changed only in _Open_, and only when parameters are passed; an open without parameters
	/// keeps the value from the last open.
	/// </summary>
	private int fromWhere = 0; // 0为忘记密码 1为重置密码


	/// <summary>
	/// Set by a verification that succeeds and sent with the reset; _Open_ does not clear it.
	/// </summary>
	string identity_code = string.Empty;

	protected override void _Start_() 
	{
		if (_BodyPart_) 
		{
			stepUIs = new GameObject[ 2 ];
			
			string sName = "Step";
			for( int i = 0; i < stepUIs.Length; ++i ) 
			{
				stepUIs[ i ] = _BodyPart_.FindChild( sName + (i+1).ToString() ).gameObject;
			}
			ShowStepUI();
		}

		if (countdown) 
		{
			countdown.onTickEndFunc = onTickEndFunc;
		}
	}

	protected override void _Update_()
	{

	}

	protected override void _Open_()
	{
		if (openParams != null && openParams.Length > 0) 
		{
			// openParams[0] must be a boxed int. UISetup passes new object[]{ 1 }.
			fromWhere = (int)openParams[0]; // 0为忘记密码 1为重置密码
		}
		if (fromWhere == 1) // 0为忘记密码 1为重置密码
		{
			// In settings mode the phone comes from the user-info request, so it cannot be edited.
			PhoneNumber_InputField.interactable = false;
		} 
		else 
		{
			PhoneNumber_InputField.interactable = true;
		}

		// The phone is cleared here, and GetUserInfoMsg may fill it in again later,
		// asynchronously.
		PhoneNumber_InputField.text = string.Empty;
		Code_InputField.text = string.Empty;
		Password1_InputField.text = string.Empty;
		Password2_InputField.text = string.Empty;

		currStepId = 0;
		ShowStepUI();

		// Runs on every open, in either mode.
		GetUserInfoMsg();
	}

	protected override void _Close_()
	{

	}

	// 获取用户信息
	private void GetUserInfoMsg()
	{
		if (!UserInfo.IsLogin) 
		{
			// Invoke uses the method's name as a string, so renaming GetUserInfoMsg would stop
			// this retry. The call repeats once a second until the user is logged in.
			Invoke( "GetUserInfoMsg", 1f );
			return;
		}

		LoadingPanel.Show( gameObject.name, true );
		HttpTask httpTask = new HttpTask( "/api/0/app/user_info", ( string text, bool succ ) => 
         {
			LoadingPanel.Show( gameObject.name, false );
			if (succ) 
			{
				UserInfoMsg msg = JsonUtility.FromJson<UserInfoMsg>( text );
				if (msg.status == 0) 
				{
					// Only a status of 0 fills in the phone; every other result leaves the field
					// empty and shows nothing.
					PhoneNumber_InputField.text = msg.data.phone_no;
				}
			}
		 });
		HttpMgr.AddTask( httpTask );
	}

	// 下一步
	public void OnNext() 
	{
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);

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
		
		LoadingPanel.Show( gameObject.name, true );

		HttpTask httpTask = new HttpTask( "/api/0/auth/vphone", ( string text, bool succ ) => 
         {
			LoadingPanel.Show( gameObject.name, false );
			if (succ) 
			{
				HttpCommonMsg commonMsg = JsonUtility.FromJson<HttpCommonMsg>( text );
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
				MessageBox.ShowOnlyText( text);
			}
		});
		// This panel sends literal operation types: "2" for the code request and the verification,
		// and "1" for the final reset.
		httpTask.AddValue( "opt_type", "2");
		httpTask.AddValue( "phone_no", PhoneNumber_InputField.text );
		httpTask.AddValue( "vcode", Code_InputField.text);
		httpTask.RequestHttps = true;
		HttpMgr.AddTask( httpTask );
	}
	// 保存密码
	public void OnSure() 
	{
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);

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
		if (Password1_InputField.text != Password2_InputField.text) 
		{
			MessageBox.ShowConfirm("两次输入的密码不一致", string.Empty, null, null, "确定");
			return;
		}

		LoadingPanel.Show( gameObject.name, true );

		HttpTask httpTask = new HttpTask("/api/0/auth/resetp",  ( string text, bool succ ) => 
         {
			LoadingPanel.Show( gameObject.name, false );
			if (succ) 
			{
				HttpResetPSMsg resetpsMsg = JsonUtility.FromJson<HttpResetPSMsg>( text );
				if (resetpsMsg.status == 0) //成功  跳转主页面登录
				{
					// An "@" in the account text marks the account as Email; anything else counts
					// as Phone.
					if(PhoneNumber_InputField.text.Contains("@")) //邮箱登录

					{
						UserInfo.Self.AccountType = "Email";
					}
					else 

					{
						UserInfo.Self.AccountType = "Phone";
					}

					 // The account value and the new password are stored on the shared user
					 // object.
					 UserInfo.Self.AccountValue = PhoneNumber_InputField.text;//重置密码login
					 UserInfo.Self.PassWord = Password1_InputField.text; 

					// A value of 0 goes back one panel; any other value returns to the main UI.
					if(fromWhere == 0)// 0为忘记密码 1在个人中心设置
						  OnBack();
					else 
						UIManager.Pop2MainUI();
				} 
				else if (!string.IsNullOrEmpty( resetpsMsg.msg )) 
				{
					MessageBox.ShowConfirm(resetpsMsg.msg, string.Empty, null, null, "确定");
				}
			} 
			else 
			{
				MessageBox.ShowOnlyText(text);
			}
		});
		httpTask.AddValue( "opt_type", "1");
		httpTask.AddValue( "phone_no", PhoneNumber_InputField.text );
		httpTask.AddValue( "new_pws", Password1_InputField.text );
		httpTask.AddValue( "repeat_pws", Password2_InputField.text );
		httpTask.AddValue( "identity_code", identity_code );

		httpTask.RequestHttps = true;
		HttpMgr.AddTask( httpTask );
	}

	// 获取验证码
	public void OnGetCode() 
	{
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);

		if (PhoneNumber_InputField.text.Length != 11) 
		{
			// Unlike in the other checks, the error here is a text-only message instead of a
			// confirm box.
			MessageBox.ShowOnlyText("请输入11位手机号");
			return;
		}
		
		if (countdown) 
		{
			// Same lockout as sign-up: 60 ticks, a grey label and a disabled button until
			// onTickEndFunc runs.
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
					countdown.allTick = 0;
				}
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
		httpTask.AddValue( "opt_type", "2");
		httpTask.AddValue( "phone_no", PhoneNumber_InputField.text);
		httpTask.RequestHttps = true;
		HttpMgr.AddTask( httpTask );
	}

	private void ShowStepUI() 
	{
		// Assumes _Start_ filled stepUIs before the first call.
		for( int i = 0; i < stepUIs.Length; ++i ) 
		{
			stepUIs[ i ].gameObject.SetActive( false );
		}
		stepUIs[ currStepId ].gameObject.SetActive( true );
	}

	private void onTickEndFunc()
	{
		GetCodeBTN.interactable = true;
		getCodeTxt.color = Color.white;
		getCodeTxt.text = "重新发送";
	}
}
