/// <summary>
/// Holds a flat record of string fields, among them title, content, link, target, cid and popup
/// settings, with no status or msg.
/// </summary>
[System.Serializable]
public struct GetuiMsg
{
	public string summary;

	public string popupFlag;

	public string link;

	public string imageUris;

	public string client_type;

	public string title;

	public string type;

	public string content;

	public string target;

	public string activityId;

	public string messageType;

	public string popupStyle;
	
	public string cid;
}
