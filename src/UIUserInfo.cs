/*
 * Shows the user's profile: nickname and phone, plus the school name and address for school
 * accounts. Each open returns to display mode and requests the user's info, calling itself again
 * every second while no one is logged in. OnBtn(1) switches to editing with the current nickname.
 * OnBtn(0) sends the new name and switches back at once, and the label changes only when the
 * server answers with status 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIUserInfo : UIBase 
{
	public InputField NickName_InputField;
	public Text NickName;
	public Text PhoneNumber;
	public Text SchoolName;
	public Text SchollAddr;
	public RectTransform changeBtn;
	public GameObject SchoolNameObj;
	public GameObject SchollAddrObj;

	const string URL_INFO = "/api/0/app/user_info";
	const string URL_MN = "/api/0/app/modify_nickename";

	
	protected override void _Start_()
	{
	}

    protected override void _Update_()
    {
        if (NickName.gameObject.activeSelf)
        {
            // Keeps the change button 10 units to the right of the nickname text. For example, a
            // preferred width of 120 puts the button at x = 130.
            changeBtn.anchoredPosition = new Vector2(NickName.preferredWidth + 10f, changeBtn.anchoredPosition.y);
        }
    }

	protected override void _Open_()
	{
		NickName.gameObject.SetActive( true );
		NickName_InputField.gameObject.SetActive( false );
		NickName_InputField.text = string.Empty;
		
		// The school label and its object are shown only for school accounts.
		SchoolName.gameObject.SetActive( UserInfo.IsSchoolAccount );
		SchollAddr.gameObject.SetActive( UserInfo.IsSchoolAccount );
		SchoolNameObj.SetActive(UserInfo.IsSchoolAccount);
		SchollAddrObj.SetActive(UserInfo.IsSchoolAccount);

		GetUserInfoMsg();
	}
	
	protected override void _Close_()
	{
		
	}

	public void OnBtn( int idx)
	{
		if (idx == 1)
		{
			NickName.gameObject.SetActive( false );
			NickName_InputField.gameObject.SetActive( true );
			NickName_InputField.text = NickName.text;
		}
		else if(idx == 0) 
		{
			string newNickName = NickName_InputField.text;
			if (string.IsNullOrEmpty( newNickName )) 
			{
				MessageBox.ShowConfirm("请输入昵称", string.Empty, null, null, "确定");
				return;
			}

			SendModifyNickenameMsg(newNickName);
			// Returns to display mode before any answer, so the old name stays visible until the
			// server answers with status 0.
			NickName.gameObject.SetActive( true );
			NickName_InputField.gameObject.SetActive( false );
		}
	}

	// 获取用户信息
	private void GetUserInfoMsg()
	{
		if (!UserInfo.IsLogin) 
		{
			// Calls itself again by name after one second, until someone is logged in.
			Invoke( "GetUserInfoMsg", 1f);
			return;
		}
		
		LoadingPanelEx.Show( gameObject.name, true );
		HttpTask httpTask = new HttpTask( URL_INFO, ( string text, bool succ ) => 
         {
			if (succ) 
			{
				UserInfoMsg msg = JsonUtility.FromJson<UserInfoMsg>( text );
				if (msg.status == 0) 
				{
					if (UserInfo.IsSchoolAccount) 
					{
						NickName.text = msg.data.nick_name;
						PhoneNumber.text = msg.data.phone_no;
						SchoolName.text = msg.data.school_name;
						SchollAddr.text = msg.data.school_address;
					} 
					else 
					{
						NickName.text = msg.data.nick_name;
						PhoneNumber.text = msg.data.phone_no;
					}
				}
			}
			// The loading panel is hidden on every path, including failures.
			LoadingPanelEx.Show( gameObject.name, false );
		});
		HttpMgr.AddTask( httpTask );
	}

	private void SendModifyNickenameMsg( string newnickname )
	{
		if (!UserInfo.IsLogin) 
		{
			// When no one is logged in, nothing is sent, although the caller has already switched
			// back to display mode.
			return;
		}
		
		LoadingPanelEx.Show( gameObject.name, true );
		HttpTask httpTask = new HttpTask( URL_MN, ( string text, bool succ ) => 
         {
			if (succ) 
			{
				HttpMsgNormal msg = JsonUtility.FromJson<HttpMsgNormal>( text );
				if (msg.status == 0) 
				{
					// Reads the input field when the response arrives, not the newnickname
					// argument.
					NickName.text = NickName_InputField.text;
				}
			}
			LoadingPanelEx.Show( gameObject.name, false );
		});
		httpTask.AddValue( "nick_name", newnickname );
		HttpMgr.AddTask( httpTask );
	}

	
}
