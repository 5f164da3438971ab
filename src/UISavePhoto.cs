/*
 * Previews the photo held in STCamDeviceController.t2dPhoto and saves it to the gallery. _Open_
 * wraps the texture in a sprite for ImgShow. OnClickBTN either goes back or, when album permission
 * is granted, starts SaveT2DPhoto. That coroutine encodes the texture as JPG, writes it under the
 * DCIM path, registers it with the platform's gallery and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;


public class UISavePhoto : UIBase
{
	public Image ImgShow;
	/// <summary>
	/// Taken from the camera controller on each open, so it always points to the latest capture.
	/// </summary>
	Texture2D t2dPhoto; 
	
	protected override void _Start_() 
	{

	}
	
	protected override void _Update_()
	{
		
	}
	
	protected override void _Open_()
	{
		t2dPhoto = STCamDeviceController.t2dPhoto;
		// The sprite covers the whole texture and its pivot is at the centre.
		ImgShow.sprite = Sprite.Create(t2dPhoto
		                               ,new Rect( 0,0,
		          						 				t2dPhoto.width,
		          						 				t2dPhoto.height)
		                               ,new Vector2( 0.5f,0.5f) );
	}
	
	protected override void _Close_()
	{
		
	}

	public void OnClickBTN( string type )
	{
		switch( type ) 
		{
		case "Again_BTN":
			if (Is_OnBack_)
				_OnBack_();
			break;
		case "Save_BTN":
			// Without permission nothing is saved. Android and iPhone each get their own hint, and
			// other platforms get no message.
			if (!Utility.GUFunc.CheckPermission("album"))
			{
				if (Application.platform == RuntimePlatform.Android) 
				{
					MessageBox.ShowConfirm( "请在应用权限管理中，允许蛋计划访问你的手机相册" , string.Empty, null, null, "我知道了" );
				} 
				else if (Application.platform == RuntimePlatform.IPhonePlayer) 
				{
					MessageBox.ShowConfirm( "请在iPhone的“设置－隐私－照片”选项中，允许蛋计划访问你的手机相册" , string.Empty, null, null, "我知道了" );
				}

				break;
			}

			// The coroutine is started by its name as a string.
			StartCoroutine( "SaveT2DPhoto" );


			break;
		default:
			break;
		}
	}

	IEnumerator SaveT2DPhoto()
	{
		// Waits one frame, so the click handler returns before the encoding and file write run.
		yield return null;

		// With no texture nothing is written and the panel stays open.
		if (t2dPhoto != null) 
		{
			byte[] bytes = t2dPhoto.EncodeToJPG();
			// File name is the local timestamp to the millisecond.
			string savePath = string.Format("{0}/{1}.jpg", Utility.GUFunc.GetDCIMPath() ,System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fff" ) );
			Debug.Log( savePath );
			File.WriteAllBytes( savePath, bytes );
			
			if (Application.platform == RuntimePlatform.Android) 
			{
				// On Android the saved file is passed to RefreshDCIMPath before the toast is
				// shown.
				Utility.GUFunc.RefreshDCIMPath( savePath );
				MessageBox.ShowOnlyText( "照片已保存至相册" );
			} 
			else if (Application.platform == RuntimePlatform.IPhonePlayer) 
			{
				AppStore.SavePhoto( savePath, ( string result ) => 
	     		{
					MessageBox.ShowOnlyText( result );
				});
			}
			
			// OnBack runs straight after the iPhone save starts; it does not wait for that
			// callback.
			OnBack();
		}
		
	}
	
}
