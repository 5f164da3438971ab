/// <summary>
/// Lists two log targets: show is 0 and file is 1.
/// </summary>
public enum LogType
{
	show,
	file
}
