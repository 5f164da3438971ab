using UnityEngine;
using UnityEngine.UI;

//分页滑动组件
/// <summary>
/// Paged horizontal view on the ScrollRect of the same object: one item per page, cloned from
/// TempItem into the content and laid side by side, each as wide as TempItem. The page shown is
/// read from the content position every frame.
/// </summary>
public class PageView : MonoBehaviour {
    //翻页的委托
    public delegate void delegate_OnPageChanged(int idx);
    public delegate void delegate_Initialized();

    delegate_OnPageChanged OnPageChanged;
    delegate_Initialized OnInitialized;

    /// <summary>
    /// Kept as the template, hidden; its sizeDelta is the page size.
    /// </summary>
    public RectTransform TempItem;                  //每一页的模板
    bool isInitialized = false;

    /// <summary>
    /// The pool only grows: surplus pages are hidden, and Items[i] is page i.
    /// </summary>
    PageViewItemBase[] items = new PageViewItemBase[0];
    public PageViewItemBase[] Items {
        get { return items; }
    }

    int itemCount = 0;                              //页数
    int currPage = -1;                              //当前页
    float pageWidth = 0;                            //每页的宽度

    ScrollRect scrollRect;                          //滑动组件
    RectTransform srContent;                        //ScrollRect的Content

    ///初始化函数
    public void Initialize(delegate_OnPageChanged _OnPageChanged = null, delegate_Initialized _OnInitialized = null) {
        OnPageChanged = _OnPageChanged;
        OnInitialized = _OnInitialized;
        InitScrollRect();
        isInitialized = true;
        if (OnInitialized != null) {
            OnInitialized();
        }
    }

    void InitScrollRect() {
        if (scrollRect != null) {
            return;
        }
        scrollRect = GetComponent<ScrollRect>();
        srContent = scrollRect.content;
        scrollRect.horizontal = true;
        scrollRect.vertical = false;
        srContent.anchorMin = new Vector2(0, 0);
        srContent.anchorMax = new Vector2(0, 1);
        srContent.pivot = new Vector2(0, 0.5f);
        TempItem.gameObject.SetActive(false);
        pageWidth = TempItem.sizeDelta.x;
    }

    ///刷新，回到第一页
    public void Refresh(int _itemCount) {
        InitScrollRect();
        itemCount = _itemCount;
        int _instantiateCount = itemCount - items.Length;
        if (_instantiateCount > 0) {
            PageViewItemBase[] newItems = new PageViewItemBase[itemCount];
            for (int i = 0; i < items.Length; i++) {
                newItems[i] = items[i];
            }
            for (int i = items.Length; i < itemCount; i++) {
                RectTransform rt = Instantiate<RectTransform>(TempItem);
                rt.SetParent(srContent, false);
                rt.anchoredPosition = new Vector2(i * pageWidth, 0);
                newItems[i] = rt.GetComponent<PageViewItemBase>();
                newItems[i].RTTransform = rt;
                newItems[i].RealIndex = i;
                newItems[i].Initialize();
            }
            items = newItems;
        }
        for (int i = 0; i < items.Length; i++) {
            items[i].gameObject.SetActive(i < itemCount);
        }
        srContent.sizeDelta = new Vector2(pageWidth * itemCount, srContent.sizeDelta.y);
        currPage = -1;
        PageTo(0);
    }

    ///翻到第idx页
    public void PageTo(int idx) {
        if (idx >= 0 && idx < itemCount) {
            srContent.anchoredPosition = new Vector2(-idx * pageWidth, srContent.anchoredPosition.y);
        }
    }

    /// <summary>
    /// The nearest page to the content position counts as shown; a change is reported once.
    /// </summary>
    void Update() {
        if (!isInitialized || itemCount <= 0 || pageWidth <= 0) {
            return;
        }
        int page = Mathf.FloorToInt(-srContent.anchoredPosition.x / pageWidth + 0.5f);
        if (page < 0) {
            page = 0;
        } else if (page >= itemCount) {
            page = itemCount - 1;
        }
        if (page != currPage) {
            currPage = page;
            if (OnPageChanged != null) {
                OnPageChanged(page);
            }
        }
    }
}
