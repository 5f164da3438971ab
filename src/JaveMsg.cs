/// <summary>
/// Holds a flat record of four strings: id, cid, type and data.
/// </summary>
[System.Serializable]
public struct JaveMsg
{
	public string id;
	public string cid;
	public string type;
	public string data;
}
