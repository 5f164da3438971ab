/*
 * Warns once per instance when free storage is below 50 MB. Check reaches the instance set in
 * Start. _Check reads free bytes from AppStore on iOS, or from the activity's static
 * GetStoragespace on Android, and feeds a "code,bytes" string to ReceiveMessage.
 */
using UnityEngine;

public class StoragespaceLibary : BaseLibary
{
    private static StoragespaceLibary Self = null;

    private const long MinSizeMb = 50L;

    private bool isChecked;

    private void Start()
    {
        Self = this;
    }

    private void _Check()
    {
        if (!isChecked)
        {
            isChecked = true;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                long storagespace = AppStore.GetStoragespace();
                ReceiveMessage("0," + storagespace);
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                ReceiveMessage(CallStatic("GetStoragespace"));
            }
        }
    }

    protected override void ReceiveMessage(string str)
    {
        string[] codeAndBytes = str.Split(',');
        // Other shapes are ignored, including the empty string CallStatic returns on failure.
        if (codeAndBytes != null && codeAndBytes.Length == 2)
        {
            long code = System.Convert.ToInt64(codeAndBytes[0]);
            long freeBytes = System.Convert.ToInt64(codeAndBytes[1]);
            // Integer division: 52428800 bytes gives 50 MB with no warning, while 41943040 gives
            // 40 MB, which warns.
            long freeMb = freeBytes / 1048576;
            if (freeMb < MinSizeMb)
            {
                MessageBox.ShowConfirm("您当前的储存空间不足，可能影响使用！");
            }
        }
    }

    public static void Check()
    {
        if (Self != null)
        {
            Self._Check();
        }
    }
}
