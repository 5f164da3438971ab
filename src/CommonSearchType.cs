/// <summary>
/// Gives Video the value 0 and ARWord 1, and Max, valued 2, equals the number of members before it.
/// </summary>
public enum CommonSearchType
{
	Video,
	ARWord,
	Max,
}
