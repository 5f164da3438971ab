/*
 * Fills one grid row of the AR word list. A cell slot is shown only when there is data for it; it
 * gets the image URL with a height-resize query appended and the name cut by StringLimit_Len to 8.
 */
using UnityEngine;
using Utility;
using UnityEngine.UI;

public class UIARWordsListItem : ScrollViewLoopUseItemBase
{	
	public GameObject[] oneItem;
	public WebImage[] imgs;
	public Text[] names;
	
	private const string ImgResizeH = "?x-oss-process=image/resize,h_320";

	public override void Initialize()
	{
		
	}
	
	public void UpdateItem(string[] _imgs,string[] _names,bool[] isnews,bool[] isplays, int[] psy_coin)
	{
		for(int i = 0; i < oneItem.Length; i++)
		{
			if(i < _imgs.Length)
			{
				oneItem[i].SetActive(true);
				imgs[i].URL = _imgs[i] + ImgResizeH;
				names[i].text = GUFunc.StringLimit_Len(_names[i],8);
			}
			else
			{
				oneItem[i].SetActive(false);
			}
		}
	}
}
