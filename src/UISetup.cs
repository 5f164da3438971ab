/*
 * Settings panel. Each open checks the server's app version, showing the Imgnew badge when a newer
 * version exists, and refreshes the school name. Button names sent to OnClickBTN open other
 * panels, start an update, clear caches or log out. Clearing the cache deletes files synchronously
 * and marks the work through IsClearingCache, whose setter shows or hides a panel. A spinner
 * rotates in _Update_ while that flag is true. Logging out posts to the server, then clears the
 * stored token and password and opens the login UI.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;
using Utility;

public class UISetup : UIBase 
{
	public GameObject Imgnew;
	public Toggle soundToggle;
	public Text schoolNameTxt;

	public RectTransform[] rtbtns;
    public RectTransform btnpnl;

	private bool isCheckingUpdate;
	private VersionInfoMsg versionInfo;

	private Vector2[] btnPositions;
	private bool updateBtnPositionsed = false;

	/// <summary>
	/// Static, so every instance of this panel shares the flag, while the panel it toggles belongs
	/// to each instance.
	/// </summary>
	private static bool isClearingCache = false;
	public Transform clearCachePnl;
	public Transform imgRotater;
	/// <summary>
	/// Set the flag through this property so that clearCachePnl stays in step with it.
	/// </summary>
	public bool IsClearingCache
	{
		get{ return isClearingCache;}
		set
		{
			isClearingCache = value;
			clearCachePnl.gameObject.SetActive( isClearingCache );
		}
	}

	/// <summary>
	/// Degrees per second for the spinner, applied around the forward axis.
	/// </summary>
	float speed = -350f;

	/// <summary>
	/// Lets one EnableSound call be skipped. If _Start_ must change the toggle, the next
	/// EnableSound call only sets this flag and does not apply the value back.
	/// </summary>
	bool IsInitSoundToggle;
	protected override void _Start_()
	{
		clearCachePnl.gameObject.SetActive( false );
		
		UpdateBtnPositions();

		// When the toggle already matches the stored setting, later toggle changes are applied at
		// once.
		if (soundToggle.isOn == LocalAudioPlayer.SoundEnabled) 
		{
			IsInitSoundToggle = true;
		} 
		else 
		{
			soundToggle.isOn = LocalAudioPlayer.SoundEnabled; 
		}
	}

	protected override void _OnEnable_()
	{

	}

	protected override void _Update_()
	{
		if ( IsClearingCache ) 
		{
			imgRotater.Rotate( Vector3.forward, Time.deltaTime * speed);
		}
	}
	
	protected override void _Open_()
	{
		CheckUpdate();
		UpdateSchoolName();
	}

	protected override void _Close_()
	{
		
	}
	
	public void OnClickBTN( string type )
	{
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
        switch( type ) 
        {
            case "Personal_BTN":
                UIManager.OpenUI( "UIUserInfo", null );
                break;
            case "Update_BTN":
                GotoUpdate();
                break;
            case "Clear_BTN":
                ClearLocalCache();
                break;
            case "About_BTN":
                UIManager.OpenUI( "UIAboutUs", null );
                break;
            case "Quit_BTN":
                Logout();
                break;
            case "PassWord_BTN":
                // Passes 1 so the reset panel opens in settings mode: the phone is locked, and a
                // successful reset returns to the main UI.
                UIManager.OpenUI( "UIResetPassword", new object[]{ 1 } );
                break;
            case "Time_BTN":
                PopUIManager.PopUI( "PopUIResttime", null );
                break;
            default:
                break;
        }
	}
	
	#region 检查版本
	private void CheckUpdate()
	{
		if( Imgnew )
		{
			Imgnew.SetActive( false );
		}
		
		// Blocks a second check while one is still waiting; the callback clears the flag on both
		// paths.
		if (isCheckingUpdate) 
		{
			MessageBox.ShowConfirm( "版本信息确认中", string.Empty, null, null, "确定" );
			return;
		}

		isCheckingUpdate = true;

		HttpTask httpTask = new HttpTask( "/api/0/version/app", ( string text , bool succ ) => 
         {
			if (succ) 
			{
				versionInfo = JsonUtility.FromJson<VersionInfoMsg>( text );
				// The badge shows only when the status is 0, the server version counts as newer
				// and Imgnew is assigned.
				if (versionInfo.status == 0 
				    && GUFunc.CheckNewAppVersion( versionInfo.data.version_code ) 
				    && Imgnew) 
				{
					Imgnew.SetActive( true );
				} 
				LoadingPanel.Show( gameObject.name, false );
			} 
			else 
			{
				MessageBox.ShowOnlyText( text );
			}
			isCheckingUpdate = false;
		} );
		HttpMgr.AddTask( httpTask );
	}

	private void GotoUpdate()
	{
		if (isCheckingUpdate) 
		{
			MessageBox.ShowConfirm( "版本信息确认中", string.Empty, null, null, "确定" );
			return;
		}

		// Depends on versionInfo from a finished check; if the check failed (its error was shown
		// then), no version code is known and there is nothing to compare.
		if (string.IsNullOrEmpty( versionInfo.data.version_code ))
		{
			return;
		}
		if (GUFunc.CheckNewAppVersion( versionInfo.data.version_code ) ) 
		{
			// An APK for that version that is already saved is installed directly; otherwise the
			// version is downloaded.
			string path = GUFunc.GetApkPathByVersionCode(versionInfo.data.version_code);
			if (File.Exists( path ) ) 
			{
				Main.GoInstall( path, false );
			} 
			else 
			{
				Main.DownLoadVersion( versionInfo, false );
			}
		} 
		else 
		{
			MessageBox.ShowConfirm( "已是最新版本", string.Empty, null, null, "确定" );
		}
	}

    #endregion

	// 清除本地缓存
	private void ClearLocalCache() 
	{
		// The four download directories that are emptied.
		string[] cachePaths = 
		{
			AppConfig.MediaSavePath,
			AppConfig.ImageSavePath,
			AppConfig.ZipFilePath,
                AppConfig.UIDataPath
		};
		
		// Ignored while a clear is already marked as running.
		if (!IsClearingCache) 
		{
			IsClearingCache = true;
			
			// 删掉所以下载目录
			for (int i = 0; i < cachePaths.Length; i++) 
			{
				string path = cachePaths[i];
				
				if ( !Directory.Exists( path ) ) 
				{
					continue;
				}
				
				DirectoryInfo dir = new DirectoryInfo( path );
				
				if (dir.Exists) 
				{
					try
					{
						// Clears the files in each direct subdirectory and then in the top
						// directory. Deeper levels and the folders themselves are left, and an
						// exception stops the rest of that directory.
						DirectoryInfo[] dirs = dir.GetDirectories();
						foreach ( DirectoryInfo subDir in dirs ) 
						{
							ClearFileByPathe( subDir.FullName );
						}
						
						ClearFileByPathe( dir.FullName );
					}
					catch (System.Exception)
					{
						
					}
				}
			}

			// 删APK
			DirectoryInfo persistentDataPathDir = new DirectoryInfo(Application.persistentDataPath);
			FileInfo[] files = persistentDataPathDir.GetFiles();

			try
			{
				foreach ( FileInfo file in files ) 
				{
					// Matches ".apk" or ".APK" anywhere in the name; a mixed-case form such as
					// ".Apk" does not match.
					if (file.Name.Contains(".apk") || file.Name.Contains(".APK"))
					{
						File.Delete( file.FullName );
					}
				}
			}
			catch (System.Exception)
			{
				
			}
			
			// 删除独立包下的所有文件
			DirectoryInfo planEggDir = new DirectoryInfo(Application.persistentDataPath + "/PlanEgg");
			if (planEggDir.Exists) 
			{
				// Only files directly inside PlanEgg are deleted; its subfolders stay.
				files = planEggDir.GetFiles();
				try
				{
					foreach ( FileInfo file in files ) 
					{
						File.Delete( file.FullName );
					}
				}
				catch (System.Exception)
				{
					
				}
			}

			//  删除路径和数据　通知重建
			ARWordModule.IsNeedClear = true;
			
			// Clearing runs within this one call, so the flag is set back before the completion
			// message.
			IsClearingCache = false;

			MessageBox.ShowConfirm("清理完成", string.Empty, null, null, "确定");
		}
	}
	
	// 清理缓存文件夹
	private void ClearFileByPathe( string path ) 
	{
		if ( !Directory.Exists( path ) ) 
		{
			return;
		}
		
		DirectoryInfo dir = new DirectoryInfo( path );
		FileInfo[] files = dir.GetFiles();

		try
		{
			// The try surrounds the whole loop, so the first delete that fails ends the pass for
			// that directory.
			foreach( FileInfo file in files ) 
			{
				File.Delete( file.FullName );
			}
		}
		catch (System.Exception)
		{
			
		}
	}
	#region 退出登录
	private void Logout()
	{
		// When no one is logged in, no request is sent and the login UI opens directly.
		if (!UserInfo.IsLogin) 
		{
			GoUILogin();
			return;
		}
	
		LoadingPanel.Show( gameObject.name, true );

		HttpTask httpTask = new HttpTask( "/api/0/auth/logout", ( string text, bool succ ) => 
         {
			LoadingPanel.Show( gameObject.name, false );
			if (succ) 
			{
				HttpMsgNormal msg = JsonUtility.FromJson<HttpMsgNormal>( text );
				if (msg.status == 0) 
				{
					// A non-zero status is ignored without a message, and the panel stays.
					GoUILogin();
				}
			} 
			else 
			{
                // A failure whose text contains the timeout word sends the whole logout again, and
                // the loading panel shows again.
                if (text.Contains("超时"))
                {
                    Logout();
                }
                else
                {
                    MessageBox.ShowOnlyText(text);
                }

				
			}
		});
		httpTask.AddValue( "op_type", "2" );

		HttpMgr.AddTask( httpTask );
	}

	private void GoUILogin() 
	{
		switch( UserInfo.Self.AccountType ) 
		{
		// Third-party account types lose their stored account value; for other types the value is
		// kept.
		case "WX":
		case "QQ":
		case "Sina":
			UserInfo.Self.AccountValue = string.Empty;
			break;
		default:
			break;
		}
		
		// The token and password are cleared for every account type before the login UI opens.
		UserInfo.Self.Accesstoken = string.Empty;
		UserInfo.Self.PassWord = string.Empty;
        UIManager.OpenUI( "UILogin", null );
	}
	#endregion
	public void EnableSound()
	{
		if (IsInitSoundToggle) 
		{
			LocalAudioPlayer.EnableSound( soundToggle.isOn );
		} 
		else 
		{
			IsInitSoundToggle = true;
		}
	}

	private void UpdateSchoolName()
	{
		if (!UserInfo.IsLogin) 
		{
			return;
		}

		HttpTask httpTask = new HttpTask( "/api/0/app/user_info", ( string text, bool succ ) => 
         {
				if (succ) 
				{
					UserInfoMsg msg = JsonUtility.FromJson<UserInfoMsg>( text );
					if (msg.status == 0) 
					{
						// Only school accounts show the school name; for other accounts the label
						// is emptied.
						if (UserInfo.IsSchoolAccount) 
						{
							schoolNameTxt.text = msg.data.school_name;
						} 
						else 
						{
							schoolNameTxt.text = string.Empty;
						}
					}
				} 
			});
		HttpMgr.AddTask( httpTask );
	}


	
	
	private void UpdateBtnPositions()
	{

	}
}
