/*
 * Base for pooled list items. The scroll view assigns each item its RectTransform, its fixed pool
 * slot (WrapIndex) and its current data index (RealIndex), and subclasses supply Initialize.
 * Clicks are forwarded through onItemClicked; the int overload passes the given index in place of
 * WrapIndex.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ScrollViewLoopUseItemBase : MonoBehaviour {
    RectTransform rtTransform;
	public delegate void delegate_OnItemClicked(int itemIndex,int realIndex);
	public delegate_OnItemClicked onItemClicked;

	int wrapIndex;
	int realIndex;

    public RectTransform RTTransform {
        get {
            return rtTransform;
        }
        set {
            rtTransform = value;
        }
    }

	public int WrapIndex {
		get {
			return wrapIndex;
		}
		set {
			wrapIndex = value;
		}
	}
	public int RealIndex {
		get {
			return realIndex;
		}
		set {
			realIndex = value;
		}
	}

    public abstract void Initialize();

	public void OnItemClicked()
	{
		if(onItemClicked != null)
		{
            onItemClicked(WrapIndex,RealIndex);
		}
	}

	public void OnItemClicked(int idx)
	{
		Debug.Log("idx:" + idx);
		if (onItemClicked != null)
		{
			onItemClicked(idx, RealIndex);
		}
	}
}
