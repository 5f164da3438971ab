/// <summary>
/// Holds status and msg, with data as a single integer rather than an object.
/// </summary>
[System.Serializable]
public struct NewsLeftCountMsg
{
	public int status;
	public string msg;
	public int data;
}
