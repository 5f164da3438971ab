/*
 * Camera screen that starts the device camera on open, stops it on close, and takes a photo with
 * argument 1, where ARWordModule passes 0.
 */
using UnityEngine;
using UnityEngine.UI;


public class TakePhotoModule : UIBase
{
    public STCamDeviceController stCamDeviceController;

    protected override void _Start_()
    {
    }

    protected override void _Update_()
    {
    }

    protected override void _Open_()
    {
        if (stCamDeviceController)
        {
            stCamDeviceController.PlayCamera();
        }
    }

    protected override void _Close_()
    {
        if (stCamDeviceController)
        {
            stCamDeviceController.StopCamera();
        }
    }

    public void TakePhoto()
    {
        if (stCamDeviceController)
        {
            stCamDeviceController.TakePhoto(1);
        }
    }
}
