using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Login screen shown over the main screen on every start and after a failed or ended login. The
/// input goes into UserInfo, whose Login() sends the request and leaves this screen on success.
/// </summary>
public class UILogin : UIBase
{
	public InputField PhoneNumber_InputField;
	public InputField Password_InputField;

	protected override void _Start_() 
	{
		// There is nothing to go back to without a login; Escape is left to UIAppQuiter.
		Is_OnBack_ = false;
	}

	protected override void _Update_()
	{

	}

	protected override void _Open_()
	{
		// The last phone or e-mail account is filled in; the password is typed again.
		PhoneNumber_InputField.text = UserInfo.LastLoginAccount;
		Password_InputField.text = string.Empty;
	}

	protected override void _Close_()
	{

	}

	// 登录
	public void OnLogin() 
	{
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);

		if (string.IsNullOrEmpty( PhoneNumber_InputField.text )) 
		{
			MessageBox.ShowConfirm("请输入手机号", string.Empty, null, null, "确定");
			return;
		}
		if (string.IsNullOrEmpty( Password_InputField.text )) 
		{
			MessageBox.ShowConfirm("请输入密码", string.Empty, null, null, "确定");
			return;
		}

		if(PhoneNumber_InputField.text.Contains("@")) //邮箱登录
		{
			UserInfo.Self.AccountType = "Email";
		}
		else 
		{
			UserInfo.Self.AccountType = "Phone";
		}
		UserInfo.Self.AccountValue = PhoneNumber_InputField.text;
		// The seen-marks (UIDataMgr) are kept per user under PhoneNumber, as a third-party login sets it.
		UserInfo.Self.PhoneNumber = PhoneNumber_InputField.text;
		UserInfo.Self.PassWord = Password_InputField.text;

		UserInfo.Self.Login();
	}

	// 注册
	public void OnRegister() 
	{
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
		UIManager.OpenUI("UIRegister", null);
	}

	// 忘记密码
	public void OnForgetPassword() 
	{
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
		UIManager.OpenUI("UIResetPassword", new object[]{ 0 }); // 0为忘记密码 1为重置密码
	}

	/// <summary>
	/// platform is "WX", "QQ" or "Sina". A successful login ends in UserInfo's
	/// OnThirdPlatformLoginSucc, as a saved third-party account does.
	/// </summary>
	public void OnThirdPlatformLogin( string platform ) 
	{
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
		ThirdPlatformLoginLibary.Login( platform, ( object value ) => 
		{
			UserInfo.SendMsg( "OnThirdPlatformLoginSucc", value );
		});
	}
}
