/*
 * List item that loads its category image from the given URL with a fixed query string appended,
 * and shows or hides the new-marker object.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIARWordsClassifyItem : ScrollViewLoopUseItemBase {
	//类型图片设置一个占位符，保证清晰度
	private static string ImgResizeH = "?x-oss-process=image/resize,h_480";

	public WebImage img;
	public GameObject newimg;

	public override void Initialize() {
	}
	public void UpdateItem(string url,bool isNew) {
		img.URL = url+ ImgResizeH;
		newimg.SetActive(isNew);
	}
}
