/// <summary>
/// Lists three loading modes, valued 0 to 2: sync, asyn and none.
/// </summary>
public enum HttpLoadingType
{
	sync,
	asyn,
	none,
}
