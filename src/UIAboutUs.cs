/*
 * Runs the share screen. On open it requests the user's QR code image and share URL, plus today's
 * and total share rewards, and displays them. Sharing stays blocked until the QR request succeeds.
 * Then the ImgQR sprite is saved as a JPG at AppConfig.ImageQRFilePath and passed to the platform
 * share call chosen by shareType. Results come back as a "source#code" string, which GetShareAward
 * turns into a message.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;

public class UIAboutUs : UIBase {

	private const string ImgResizeH = "?x-oss-process=image/resize,h_300";

	const string APP_ID = "YOUR_WECHAT_APP_ID";
	const string URL = "YOUR_WECHAT_APP_ID";
	const string _title_ = "蛋计划";
	const string _description_ = "《蛋计划》－丰富的早教故事和趣味的AR 3D动画，陪伴您的孩子健康快乐的成长！—示例科技公司";

	/// <summary>
	/// Static, so a server-provided SHARE_URL replaces it for every later instance as well.
	/// </summary>
	static string _webpageUrl_ = "http://m.appsite.example/download.html";

	private int shareType = 1;

	public Image ImgQR;
	public WebImage webImgQR;
	/// <summary>
	/// Cleared only after a successful QR response; until then OnShareEx refuses to share.
	/// </summary>
	private bool isLoadingImg = true;

	public ShareLibary shareLibary;

	public GameObject btnPnl;
	public GameObject btnWX1;
	public GameObject btnWX2;
	public GameObject btnSina;

	public Text txtShare;

	protected override void _Start_()
	{
		
	}
	protected override void _OnEnable_()
	{
		
	}
	protected override void _Update_()
	{
		
	}
	
	protected override void _Open_()
	{
		GetQRCodeImg();
		GetHttpShareMsgs ();
		initAppsInstalled ();
	}
	protected override void _Close_()
	{
		
	}

	private void initAppsInstalled()
	{
	}

	private void GetQRCodeImg()
	{
		// Without a login no request is sent and isLoadingImg stays true, so sharing stays
		// blocked.
		if(!UserInfo.IsLogin)
			return;
		
		LoadingPanelEx.Show(gameObject.name,true);
		HttpTask task = new HttpTask("/api/1/activity/app/viewQR", delegate(string text, bool succ) {
			
			LoadingPanelEx.Show(gameObject.name,false);
			
			if(succ)
			{
				QRCodeImgMsg msg = JsonUtility.FromJson <QRCodeImgMsg>(text);
				if(msg.status == 0)
				{
					_webpageUrl_ = msg.data.SHARE_URL;
					isLoadingImg = false;
					
					webImgQR.URL = msg.data.QR_CODE + ImgResizeH;
				}
			}
			else
			{
				MessageBox.ShowOnlyText( text);
			}
		});
		
		HttpMgr.AddTask(task);
		
	}

	/// <summary>
	/// Waits one frame, then encodes the sprite's texture to JPG and writes it to the shared path
	/// before sharing. A null sprite means nothing is written and no share starts.
	/// </summary>
	IEnumerator SaveSpritePhoto(Sprite spr)
	{
		yield return null;
		if (spr != null)
		{
			byte[] bytes = spr.texture.EncodeToJPG();
			Debug.Log(AppConfig.ImageQRFilePath);
			File.WriteAllBytes(AppConfig.ImageQRFilePath, bytes);
			GoShare();
		}
	}

	private void GoShare()
	{
		// shareType 1 and 2 both go to WeChat and differ only in the third argument ("1" or "0").
		// 3 goes to Sina Weibo, and any other value does nothing. Android reports its result
		// through ReceiveMessageEx.
		if (Application.platform== RuntimePlatform.Android)
		{
			switch (shareType)
			{
			case 1:
				shareLibary.Share_WX_webpageUrl(APP_ID, AppConfig.ImageQRFilePath, "1", _title_, _description_, _webpageUrl_, ReceiveMessageEx);
				break;
			case 2:
				shareLibary.Share_WX_webpageUrl(APP_ID, AppConfig.ImageQRFilePath, "0", _title_, _description_, _webpageUrl_, ReceiveMessageEx);
				break;
			case 3:
				shareLibary.Share_Sina_webpageUrl(_title_, _description_, AppConfig.ImageQRFilePath, _webpageUrl_, ReceiveMessageEx);
				break;
			default:
				break;
			}
		}
		if (Application.platform== RuntimePlatform.IPhonePlayer)
		{
			switch (shareType)
			{
			case 1:
				// On iOS, a missing WeChat app is reported at once through GetShareAward as code
				// -1 from source 1. The Weibo case has no such check.
				if (AppStore.HasWeiXin (APP_ID))
					AppStore.WxShare (APP_ID, AppConfig.ImageQRFilePath, "1", _title_, _description_, _webpageUrl_);
				else
					GetShareAward ("1", "-1");
				break;
			case 2:
				if (AppStore.HasWeiXin (APP_ID))
					AppStore.WxShare (APP_ID, AppConfig.ImageQRFilePath, "0", _title_, _description_, _webpageUrl_);
				else
					GetShareAward ("1", "-1");
				break;
			case 3:
				AppStore.WbShare (_title_, _description_, AppConfig.ImageQRFilePath, _webpageUrl_);
				break;
			default:
				break;
			}
		}
	}

	public void OnShareEx(int idx)
	{
		if (isLoadingImg)
		{
			MessageBox.ShowConfirm(
				"二维码下载中,暂时不能分享！",	
				string.Empty, 
				null,
				null,
				"确定");
		}
		else
		{
			shareType = idx;
			StartCoroutine(SaveSpritePhoto(ImgQR.sprite));
		}
	}

	private void ReceiveMessageEx(string str)
	{
		// Expects exactly two '#'-separated parts, source then result code, such as "1#0". Any
		// other shape is ignored.
		string[] resultStr = str.Split('#');
		if (resultStr != null && resultStr.Length == 2)
		{
			GetShareAward(resultStr[0], resultStr[1]);
		}
	}

	private void GetShareAward(string _from, string _reterr)
	{
		// Code -1 means the app is missing: source "1" names WeChat and any other source names
		// Weibo. Code 0 is success and 2 is failure; other codes show nothing.
		if (_reterr == "-1")
		{
			if (_from == "1")
				MessageBox.ShowConfirm(
					"您未安装微信！",	
					string.Empty, 
					null,
					null,
					"确定");
			else
				MessageBox.ShowConfirm(
					"您未安装微博！",	
					string.Empty, 
					null,
					null,
					"确定");
		}
		else if (_reterr == "0")
		{
			MessageBox.ShowConfirm(
				"分享成功！",	
				string.Empty, 
				null,
				null,
				"确定");
		}
		else if (_reterr == "2")
		{
			MessageBox.ShowConfirm(
				"分享失败！",	
				string.Empty, 
				null,
				null,
				"确定");
		}
	}

	/// <summary>
	/// Status 0 fills txtShare with today's and total shared coins, and status 1 shows the server
	/// message. Unlike GetQRCodeImg, this runs without a login check.
	/// </summary>
	private void GetHttpShareMsgs()
	{
		LoadingPanelEx.Show(gameObject.name,true);
		HttpTask task = new HttpTask("/api/1/activity/app/showShare", delegate(string text, bool succ) {
			
			LoadingPanelEx.Show(gameObject.name,false);
			
			if(succ)
			{
				UIShareMsg msg = JsonUtility.FromJson <UIShareMsg>(text);
				if(msg.status == 0)
				{
					txtShare.text = string.Format("今日分享获得<color=#FF0000FF>{0}</color>龙币，累计分享获得<color=#FF0000FF>{1}</color>龙币。", msg.data.todayShareCoin, msg.data.shareTotalCoin);
				}
				else if(msg.status == 1)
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
				MessageBox.ShowOnlyText( text);
			}
		});
		
		HttpMgr.AddTask(task);
	}
}
