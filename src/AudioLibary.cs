/// <summary>
/// Effect sounds, each the index of its clip in LocalAudioPlayer.ACEFTs.
/// </summary>
public static class AudioLibary
{
	public enum EFT
	{
		Back,		//返回、关闭
		Button,		//按钮点击
	}
}
