/// <summary>
/// Lists media kinds; UIVideoTest passes Audio to MDLTask when it downloads clips.
/// </summary>
public enum MediaType
{
	Video,
	Audio,
	VideoEx,
	Null
}
