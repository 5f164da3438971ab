/*
 * Binds a phone number either to the current login or, when opened with a third-party account type
 * and account, to that third-party account. The user first requests a six-digit code, which starts
 * a 60-tick countdown and disables the button. OnSure then checks the input lengths and sends the
 * bind to one of two endpoints. A successful third-party bind replaces the stored identity and
 * token in UserInfo.Self before returning to the main screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBindPhone : UIBase {

	public Countdown countdown;
	public UnityEngine.UI.Button GetCodeBTN;
	public UnityEngine.UI.Text getCodeTxt;
	public UnityEngine.UI.InputField PhoneNumber_InputField;
	public UnityEngine.UI.InputField Code_InputField;

	public GameObject stepUI;

	/// <summary>
	/// "-1" selects the plain bind path and opt_type 3 for the code request. Any other value
	/// selects the third-party path and opt_type 4.
	/// </summary>
	private string thridAccountType = "-1";
	private string thridAccount = "-1";

	protected override void _Start_()
	{
		if(countdown){
			countdown.onTickEndFunc = onTickEndFunc;
		}
	}
	
	protected override void _Update_()
	{
		
	}
	
	protected override void _Open_()
	{
		// Exactly two open parameters switch to third-party mode; any other count falls back to
		// the plain bind path.
		if (openParams != null && openParams.Length == 2) {
						thridAccountType = openParams[0].ToString();
						thridAccount = openParams[1].ToString();
				} else
						thridAccountType = "-1";

		PhoneNumber_InputField.text = string.Empty;
		Code_InputField.text = string.Empty;
		
	}
	protected override void _Close_()
	{
		
	}

	public void OnSure()
	{
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
		// Checks length only: 11 characters for the phone and 6 for the code. Neither field is
		// checked for digits here.
		if(PhoneNumber_InputField.text.Length != 11){
			
			MessageBox.ShowConfirm(
				"请输入11位手机号",	
				string.Empty, 
				null,
				null,
				"确定");
			return ;
		}
		if(Code_InputField.text.Length != 6){
			
			MessageBox.ShowConfirm(
				"请输入6位验证码",	
				string.Empty, 
				null,
				null,
				"确定");
			return ;
		}

		if (thridAccountType == "-1")
			OnSureBind ();
		else
			OnSureBindThirdPlatform();
	}

	public void OnSureBind()
	{
		LoadingPanel.Show(gameObject.name,true);
		HttpTask task = new HttpTask("/api/0/auth/app/bind_phone", delegate(string text, bool succ) {

			LoadingPanel.Show(gameObject.name,false);
		
			if(succ)
			{
				HttpMsgNormal msg = JsonUtility.FromJson <HttpMsgNormal>(text);
			
				if(msg.status == 0)
				{
					// On success, the stored phone number is updated before popping to the main
					// screen. Failures show the server message only when it is non-empty.
					UserInfo.Self.PhoneNumber = PhoneNumber_InputField.text;
					UIManager.Pop2MainUI(); 
				}
				else
				{	
					if((msg.msg != null) && (msg.msg != string.Empty))
					{
						MessageBox.ShowConfirm(
							msg.msg,	
							string.Empty, 
							null,
							null,
							"确定");
					}
				}
			}
			else
			{
				MessageBox.ShowOnlyText(text);
			}
		});
				
		task.AddValue("opt_type", "3");
		task.AddValue("phone_no", PhoneNumber_InputField.text);
		task.AddValue("vcode", Code_InputField.text);
		task.RequestHttps = true;
		
		HttpMgr.AddTask(task);
	}
	public void OnSureBindThirdPlatform()
	{
		LoadingPanel.Show(gameObject.name,true);
		HttpTask task = new HttpTask("/api/1/auth/app/thridBindPhone" , delegate(string text, bool succ) {
			
			LoadingPanel.Show(gameObject.name,false);
			
			if(succ)
			{
				ThirdBindPhoneMsg msg = JsonUtility.FromJson <ThirdBindPhoneMsg>(text);
				
				if(msg.status == 0)
				{
					// The type string is mapped through ThirdPlatformLoginLibary.getPlatform and
					// the password is cleared. Gold is then reset to "0", school status cleared,
					// check saves reloaded and Main.ReGetui set.
					UserInfo.Self.AccountType = ThirdPlatformLoginLibary.getPlatform(thridAccountType);
					UserInfo.Self.AccountValue = thridAccount;
					UserInfo.Self.PhoneNumber = PhoneNumber_InputField.text;
					UserInfo.Self.PassWord = string.Empty;
					UserInfo.Self.Accesstoken = msg.data.access_token;
					
					UserInfo.IsSchoolAccount = false;
					UserInfo.Gold = "0";
					UIDataMgr.ReLoadCheckSaves();
					Main.ReGetui = true;
					UIManager.Pop2MainUI(); 
				}
				else
				{	
					if((msg.msg != null) && (msg.msg != string.Empty))
					{
						MessageBox.ShowConfirm(
							msg.msg,	
							string.Empty, 
							null,
							null,
							"确定");
					}
				}
			}
			else
			{
				MessageBox.ShowOnlyText(text);
			}
		});
		
		// Unlike the plain bind, this request sends its fields as postJson rather than through
		// AddValue.
		ThirdBindPhone_PMsg postJson = new ThirdBindPhone_PMsg();
		postJson.phoneNo = PhoneNumber_InputField.text;
		postJson.thridAccount = thridAccount;
		postJson.thridAccountType = thridAccountType;
		postJson.vcode = Code_InputField.text;
		
		task.postJson = postJson;
		task.RequestHttps = true;
		
		HttpMgr.AddTask(task);
	}

	
	public void OnGetCode()
	{
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
		if(PhoneNumber_InputField.text.Length != 11){
			
			MessageBox.ShowOnlyText("请输入11位手机号");
			return ;
		}

		// The countdown starts and the button is disabled before the request goes out. The button
		// stays disabled until onTickEndFunc runs.
		if(countdown)
		{
			countdown.allTick = 60;
			countdown.DoTick();
			
			getCodeTxt.color = new Color(0.83f, 0.83f, 0.83f, 1);
			GetCodeBTN.interactable = false;
		}

		var task = new HttpTask("/api/0/auth/vcode", delegate(string text, bool succ ) {
			if(succ)
			{
				HttpCommonMsg msg = JsonUtility.FromJson<HttpCommonMsg>(text);
				if(msg.status != 0 && countdown)
				{
					// When the server refuses, the countdown (if the panel has one) is zeroed so the
					// user can ask again sooner.
					countdown.allTick = 0;
				}
				
				if(!string.IsNullOrEmpty(msg.msg))
				{
					MessageBox.ShowConfirm(
						msg.msg,	
						string.Empty, 
						null,
						null,
						"确定");
				}
			}
			else
			{
				MessageBox.ShowOnlyText(text);
			}
		});
		
		task.AddValue("opt_type", thridAccountType == "-1" ? "3" : "4");
		task.AddValue("phone_no", PhoneNumber_InputField.text);
		task.RequestHttps = true;
		
		HttpMgr.AddTask(task);
	}
	
	/// <summary>
	/// Called by the countdown when it ends. It re-enables the button, restores its color and
	/// relabels it for resending.
	/// </summary>
	private void onTickEndFunc()
	{
		GetCodeBTN.interactable = true;
		getCodeTxt.color = Color.white;
		getCodeTxt.text = "重新发送";
	}
	
}
