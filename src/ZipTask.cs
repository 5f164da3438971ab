/// <summary>
/// Holds a URL and a callback that receives a success flag and a text.
/// </summary>
public class ZipTask
{
    public string URL = null;
    public delegate_OnResult OnResult;
    public delegate void delegate_OnResult(bool succ, string text);

    public ZipTask(string _url, delegate_OnResult _onResult = null)
    {
        URL = _url;
        OnResult = _onResult;
    }
}
