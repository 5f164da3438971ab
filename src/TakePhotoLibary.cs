/*
 * Passes each reply string to the stored callback, and its Start and Update hooks are empty.
 */
using UnityEngine;

public class TakePhotoLibary : BaseLibary
{
    private void Start()
    {
    }

    private void Update()
    {
    }

    protected override void ReceiveMessage(string str)
    {
        if (OnCallBack != null)
        {
            OnCallBack(str);
        }
    }
}
