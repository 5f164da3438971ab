/*
 * Uploads images through the Android activity and requests storage credentials from the server.
 * One Upload joins several image paths into one comma-separated string plus a count. The other
 * Upload sends one object's key, path and credentials for a bucket. Replies reach the caller's
 * callback via ReceiveMessage.
 */
using System.Text;
using UnityEngine;

public class UploadImgs2AliyunossLibary : BaseLibary
{
    private static HttpTask.delegate_OnResult da;

    public void Upload(string[] urls, delegate_CallBack _OnCallBack = null)
    {
        StringBuilder stringBuilder = new StringBuilder();
        if (urls != null)
        {
            for (int i = 0; i < urls.Length; i++)
            {
                stringBuilder.Append(urls[i] + ",");
            }
        }
        // Example: ["a.jpg","b.jpg"] builds "a.jpg,b.jpg,", then the last comma is trimmed,
        // sending "a.jpg,b.jpg" with count "2". A null or empty array sends nothing and never
        // calls back.
        string joinedUrls = stringBuilder.ToString();
        if (!string.IsNullOrEmpty(joinedUrls))
        {
            joinedUrls = joinedUrls.Remove(joinedUrls.Length - 1);
            Call("uploadImgs", joinedUrls, urls.Length.ToString(), _OnCallBack);
        }
    }

    public void Upload(string objectKey, string objectPath, string accessKeyId, string accessKeySecret, string security_token, string bucketname = "YOUR_OSS_BUCKET", delegate_CallBack _OnCallBack = null)
    {
        Call("uploadImg2AliyunOss", objectKey, objectPath, accessKeyId, accessKeySecret, security_token, bucketname, _OnCallBack);
    }

    protected override void ReceiveMessage(string str)
    {
        if (OnCallBack != null)
        {
            OnCallBack(str);
        }
    }

    public static void InitAliyunOss()
    {
        // Requests the STS data only for a logged-in user, asking for the jpg file extension.
        if (UserInfo.IsLogin)
        {
            HttpTask httpTask = new HttpTask("/api/0/sts/get", delegate (string text, bool succ)
            {
                if (succ)
                {
                    AliyunOssSTSMsg aliyunOssSTSMsg = JsonUtility.FromJson<AliyunOssSTSMsg>(text);
                    if (aliyunOssSTSMsg.status == 0)
                    {
                    }
                }
                else
                {
                    MessageBox.ShowOnlyText(text);
                }
            });
            httpTask.AddValue("file_ext", "jpg");
            HttpMgr.AddTask(httpTask);
        }
    }
}
