/// <summary>
/// Lists four fit cases, valued 0 to 3 in declaration order.
/// </summary>
public enum AutoFitType
{
	VideoPrice,	
	ARWordPrice,
	MoreVideoPrice,
	VideoTest,
}
