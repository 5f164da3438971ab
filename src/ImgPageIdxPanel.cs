/*
 * Shows a row of page-indicator items cloned from a hidden template. Refresh grows the pool to the
 * requested count and hides the extras instead of destroying them. Item clicks are relayed outward
 * with their index, and pageTo marks one item as the current page.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ImgPageIdxPanel : MonoBehaviour {
     
    public RectTransform TempItem;
	public delegate void delegate_OnItemClicked (int realIndex);
	public delegate_OnItemClicked onItemClicked;

    private int currShowItemCount;
    List<ImgPageIdx> items = new List<ImgPageIdx>();

    int currPage = -1;

    void Start() {
        TempItem.gameObject.SetActive(false);
    }

    void Update() {
    }

    public void Refresh(int _itemCount) {
        currShowItemCount = _itemCount;
        // This is negative or zero when the pool is already big enough. For example, 3 pooled
        // items and a count of 5 clone 2 more.
        int _instantiateCount = _itemCount - items.Count;
        for (int i = 0; i < _instantiateCount; i++) {
            RectTransform rt = Instantiate<RectTransform>(TempItem);
            rt.gameObject.SetActive(true);
            // Passing false keeps the clone's local layout values instead of its world position.
            rt.SetParent(transform, false);
            ImgPageIdx imgitem = rt.GetComponent<ImgPageIdx>();
            imgitem.RTTransform = rt;
			imgitem.onItemClicked = OnItemClicked;
            items.Add(imgitem);
        }

        for(int i = 0; i < items.Count; i ++)
        {
            ImgPageIdx imgitem = items[i];
            // Indices are reassigned on every refresh so that they match the list position.
            imgitem.RealIndex = i;
			imgitem.gameObject.SetActive(i < _itemCount);
        }
    }

	public void OnItemClicked (int realIndex) {
        if (onItemClicked != null)  {
            // currPage changes only when an outside handler is attached.
            currPage = realIndex;
            onItemClicked(realIndex);
        }
	}

    public void pageTo(int idx) {
        // The bound uses the pooled count, which can include hidden items.
        if (idx >= 0 && idx < items.Count) {
            for (int i = 0; i < items.Count; i ++) {
                items[i].SetChecked(idx == i);
            }

            currPage = idx;
        }
    }
}
