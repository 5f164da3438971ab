/// <summary>
/// Holds status, msg and data, where data has apk_url, appstore, version, version_code and a
/// forceVer flag.
/// </summary>
[System.Serializable]
public struct VersionInfoMsg
{
	public int status;
	public string msg;
	public Data data;
	
	[System.Serializable]
	public struct Data
	{
		public string apk_url;
		public string appstore;
		public string version;
		public string version_code;
		public bool forceVer;
	}
}
