/*
 * One page-indicator button: it holds its index and RectTransform, forwards a click to
 * onItemClicked with that index, and marks the current page by making its button non-interactable.
 */
using UnityEngine;
using UnityEngine.UI;
    

public class ImgPageIdx : MonoBehaviour {
     
	private RectTransform rtTransform;
	public delegate void delegate_OnItemClicked (int realIndex);
	public delegate_OnItemClicked onItemClicked;

	private int realIndex;

    public Button btnCheck;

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

	void Start () {
	    
	}
    public void OnItemClicked () {
        if (onItemClicked != null) { 
            onItemClicked (RealIndex);
        }
	}

    public void SetChecked(bool isChecked) {
        // The checked page's button stops taking clicks.
        btnCheck.interactable = !isChecked;
    }
}
