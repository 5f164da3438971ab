/// <summary>
/// Max counts the real kinds and must stay last.
/// </summary>
public enum ChineseWordType
{
	Name,		//姓名
	Animal,		//动物名称
	Noun,		//名词
	Verb,		//动词
	Abstract,	//抽象文本
	Max,
}
