/*
 * Abstract base for page-view items. Subclasses implement Initialize, while the base stores the
 * item's RectTransform and index and relays a click to onItemClicked with that index. Nothing
 * happens when no handler is attached.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class PageViewItemBase : MonoBehaviour {
    private RectTransform rtTransform;
	public delegate void delegate_OnItemClicked (int realIndex);
	public delegate_OnItemClicked onItemClicked;

	private int realIndex;
    public abstract void Initialize ();
	#region Property
	public RectTransform RTTransform {
		get {
			return rtTransform;
		}

		set { 
			rtTransform = value;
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
	#endregion

	public void OnItemClicked () {
		if (onItemClicked != null) { 
			onItemClicked (RealIndex);
		}
	}
}
