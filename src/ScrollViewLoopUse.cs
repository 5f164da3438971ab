/*
 * Recycles a small pool of cloned item views inside a ScrollRect, so a long list is shown with
 * only enough objects to cover the viewport plus one. Initialize waits until the viewport has a
 * size, clones the template into the pool and then fires the initialized callback. Refresh must
 * come after that: it sets the data count, the content size and the scroll limits. Each scroll
 * event then goes through OnValueChanged, which checks the edge-pull HTTP callbacks and
 * repositions pool items, calling the update delegate for each item whose data index changed.
 * Update separately animates the horizontal page turns started by rightPage and leftPge.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

//可重复使用滑动组件
public class ScrollViewLoopUse : MonoBehaviour {
    public enum ArrangeType {
        Horizontal,
        Vertical
    }
    //委托函数
    public delegate void delegate_GetHttpCB();
    //更新每个节点的委托
    public delegate void delegate_UpdateItem(ScrollViewLoopUseItemBase item);
    public delegate void delegate_Initialized();

    delegate_UpdateItem OnUpdateItem;
    delegate_Initialized OnInitialized;
    delegate_GetHttpCB OnForwardHttp;
    delegate_GetHttpCB OnBackHttp;


    /// <summary>
    /// Template for the pool. It is hidden in Start and destroyed after cloning, so its size must
    /// be final before initialization, because item width and height are read from it.
    /// </summary>
    [SerializeField] public RectTransform TempItem;                 //ScrollRect显示Item的模板
    bool isInitialized = false;
    public bool IsInitialized {
        get { return isInitialized; }
        set { isInitialized = value; }
    }

    public ScrollViewLoopUseItemBase[] Items {
        get { return ConstraintItems; }
    }

    public ArrangeType arrangeType = ArrangeType.Horizontal;   //滑动方向

    int MaxItemListCount = 0;                       //最大列表个数
    /// <summary>
    /// Pool size, fixed at initialization. ConstraintCount is how many of those slots are in use
    /// after the latest Refresh.
    /// </summary>
    int OldConstraintCount = 0;
    int ConstraintCount = 0;                        //可循环使用的Item的个数
    float ConstraintLength = 0;                     //ScrollRect显示区域中，横放或竖放的Item个数 * Item高度或宽度（先获取，以免每次重新计算）
    /// <summary>
    /// False when the whole list fits in the pool, which switches layout to the one-entry-per-slot
    /// path.
    /// </summary>
    bool IsNeedLoopUse = true;                      //数据单数整数值小于可循环的视口个数——固定逻辑

    float viewportWidth = 0;                        //滑动区域宽度
    float viewportHeight = 0;                       //滑动区域高度
    float itemWidth = 0;                            //每个Item的宽度
    float itemHeight = 0;                           //每个Item的高度
    /// <summary>
    /// Largest scroll offset used for layout. minMoveDist stays 0, so offsets below zero clamp to
    /// the start.
    /// </summary>
    float maxMoveDist = 0;                          //滑动最大距离
    float minMoveDist = 0;                          //滑动最小距离

    ScrollRect scrollRect;                          //滑动组件
    RectTransform srContent;                        //ScrollRect的Content
    ScrollViewLoopUseItemBase[] ConstraintItems;    //可循环使用的Item列表

    const float spaceOnHttpTime = 1.5f;             //触发Http请求的时间间隔，单位：秒
    float nextOnForwardHttpTime;                    //最近OnForwardHttp的执行时间
    float nextOnBackHttpTime;                       //最近OnBackHttp的执行时间

    /// <summary>
    /// Caches the ScrollRect on this object. Initialize keeps polling while scrollRect is null, so
    /// calling it before Start still works.
    /// </summary>
    void Start() {
        TempItem.gameObject.SetActive(false);
        scrollRect = GetComponent<ScrollRect>();
    }

    ///刷新
    public void Refresh(int _maxItemListCount) {
        // Expects Initialize to have completed, as it uses the pool and content set there.
        // Example: a pool of 5 with 3 entries hides slots 3 and 4 and turns looping off, while a
        // pool of 5 with 20 entries keeps all 5 slots looping.
        MaxItemListCount = _maxItemListCount;
        IsNeedLoopUse = true;
        if (arrangeType == ArrangeType.Horizontal) {
            if (OldConstraintCount >= MaxItemListCount) {
                for (int i = 0; i < OldConstraintCount; ++i) {
                    ConstraintItems[i].gameObject.SetActive(i < MaxItemListCount);
                }
                ConstraintCount = MaxItemListCount;
                IsNeedLoopUse = false;
            } else {
                for (int i = 0; i < OldConstraintCount; ++i) {
                    ConstraintItems[i].gameObject.SetActive(true);
                }
                ConstraintCount = OldConstraintCount;
            }
            ConstraintLength = ConstraintCount * itemWidth;
            // Subtracting one extra item width keeps the last cycle inside the data. With item
            // width 100, viewport 350, pool 5 and 20 entries, the limit is 2000 - 350 - 100 =
            // 1550, which lays out indices 15 to 19.
            maxMoveDist = itemWidth * MaxItemListCount - viewportWidth - itemWidth;
            // Content width covers every entry. Height 0 leaves the vertical extent to the
            // stretched anchors set in Initialize.
            srContent.sizeDelta = new Vector2(itemWidth * MaxItemListCount, 0);
        } else {
            if (OldConstraintCount >= MaxItemListCount) {
                for (int i = 0; i < OldConstraintCount; ++i) {
                    ConstraintItems[i].gameObject.SetActive(i < MaxItemListCount);
                }
                ConstraintCount = MaxItemListCount;
                IsNeedLoopUse = false;
            } else {
                for (int i = 0; i < OldConstraintCount; ++i) {
                    ConstraintItems[i].gameObject.SetActive(true);
                }
                ConstraintCount = OldConstraintCount;
            }
            ConstraintLength = ConstraintCount * itemHeight;
            maxMoveDist = itemHeight * MaxItemListCount - viewportHeight - itemHeight;
            // Width 0 lets the top anchors stretch the content across the viewport.
            srContent.sizeDelta = new Vector2(0, itemHeight * MaxItemListCount);
        }
        // Forced, so every visible slot reloads its data even when its index did not change.
        OnValueChanged(true);
    }

    ///初始化函数
    public void Initialize(delegate_UpdateItem _OnUpdateItem = null, delegate_Initialized _OnInitialized = null) {
        // Stores the callbacks before building, because the private overload may finish later
        // through polling.
        OnUpdateItem = _OnUpdateItem;
        OnInitialized = _OnInitialized;
        Initialize();
    }
    void Initialize() {
        // Polls every 0.1 s until Start has cached the ScrollRect and the viewport has a positive
        // size, since the pool size is derived from the viewport size.
        if (scrollRect == null || scrollRect.viewport == null || scrollRect.viewport.rect.size.x <= 0 || scrollRect.viewport.rect.size.y <= 0) {
            Invoke("Initialize", 0.1f);
            return;
        }

        if (scrollRect && TempItem) {
            scrollRect.gameObject.SetActive(true);
            // Every scroll movement triggers layout. The position argument is ignored because
            // layout reads the content's anchored position directly.
            scrollRect.onValueChanged.AddListener(pos => OnValueChanged());

            srContent = scrollRect.content;
            scrollRect.horizontal = arrangeType == ArrangeType.Horizontal;
            scrollRect.vertical = arrangeType == ArrangeType.Vertical;

            viewportWidth = scrollRect.viewport.rect.width;
            viewportHeight = scrollRect.viewport.rect.height;
            itemWidth = TempItem.sizeDelta.x;
            itemHeight = TempItem.sizeDelta.y;
            if (arrangeType == ArrangeType.Horizontal) {
                // One more slot than the items that fit: viewport 350 and item width 100 give
                // ceil(3.5) + 1 = 5 slots, so a partly shown item can sit at each edge.
                OldConstraintCount = Mathf.CeilToInt(viewportWidth / itemWidth) + 1;
                // Anchors the content to the left edge, stretched vertically, so
                // -anchoredPosition.x is the scroll offset.
                srContent.anchorMin = new Vector2(0, 0);
                srContent.anchorMax = new Vector2(0, 1);
                srContent.pivot = new Vector2(0, 0.5f);
            } else {
                OldConstraintCount = Mathf.CeilToInt(viewportHeight / itemHeight) + 1;
                // Anchors the content to the top, stretched horizontally, so anchoredPosition.y
                // grows as the list scrolls down.
                srContent.anchorMin = new Vector2(0, 1);
                srContent.anchorMax = new Vector2(1, 1);
                srContent.pivot = new Vector2(0.5f, 1);
            }

            ConstraintItems = new ScrollViewLoopUseItemBase[OldConstraintCount];
            for (int i = 0; i < OldConstraintCount; ++i) {
                var clone = Instantiate(TempItem);
                // Clones start hidden; Refresh turns on the slots in use.
                clone.gameObject.SetActive(false);
                clone.SetParent(srContent, false);
                // The template must carry a ScrollViewLoopUseItemBase component, otherwise this
                // slot is null.
                ConstraintItems[i] = clone.GetComponent<ScrollViewLoopUseItemBase>();
                ConstraintItems[i].RTTransform = clone;
                ConstraintItems[i].WrapIndex = i;
                // -1 matches no data index, so the first layout reports each slot to the update
                // delegate.
                ConstraintItems[i].RealIndex = -1;
                ConstraintItems[i].Initialize();
            }

            Destroy(TempItem.gameObject);
            IsInitialized = true;
            // Fires only after the pool exists, so the callback can read Items.
            if (OnInitialized!=null) {
                OnInitialized();
            }
        }
    }

    /// <summary>
    /// Either callback may be null. CheckOnHttp still applies its throttle and simply calls
    /// nothing.
    /// </summary>
    public void SetHttpCallback(delegate_GetHttpCB _forward=null,delegate_GetHttpCB _back=null) {
        OnForwardHttp = _forward;
        OnBackHttp = _back;
    }

    //滑动中
    void OnValueChanged(bool forceUpdateItem = false) {
        // With no data nothing is laid out; Refresh has already hidden every slot in that case.
        if (MaxItemListCount <= 0) {
            return;
        }
        // Scroll events that arrive before the pool is built are ignored.
        if (!IsInitialized) {
            return;
        }
        //检测是否需要触发Http请求
        CheckOnHttp();

        //计算可显示Item的序号
        if (IsNeedLoopUse) {
            onValueChangedLoopUse(forceUpdateItem);
        } else {
            onValueChangedOneUse(forceUpdateItem);
        }
    }

    /// <summary>
    /// Places each slot by cycle, and slots before the first visible slot move one cycle ahead.
    /// Example: item width 100, pool 5 and offset 730 give item 7, cycle 1 and slot 2. Slots 0 and
    /// 1 then take indices 10 and 11 at x 1000 and 1100, and slots 2 to 4 take 7 to 9 at 700 to
    /// 900.
    /// </summary>
    void onValueChangedLoopUse(bool forceUpdateItem) {
        if (ConstraintCount <= 0) {
            return;
        }
        if (arrangeType == ArrangeType.Horizontal) {
            //滑动位置
            float moveDist = -srContent.anchoredPosition.x;
            //检测滑动位置
            if (moveDist <= minMoveDist) {
                // Overscroll past the start is laid out as offset 0, so the cycle never goes
                // negative.
                moveDist = 0f;
            } else if (moveDist >= maxMoveDist) {
                // Past the end, the layout stays at the arrangement computed for maxMoveDist.
                moveDist = maxMoveDist;
            }
            //计算 - 第几个Item
            int itemIndex = Mathf.FloorToInt(moveDist / itemWidth);
            //计算 - 在哪一个Cycle中
            int currCycle = Mathf.FloorToInt(moveDist / ConstraintLength);
            //Item在viewport中的新序号
            int newViewIndex = itemIndex % ConstraintCount;
            //循环使用Item列表重新布局
            for (int i = 0; i < ConstraintCount; ++i) {
                int newRealIndex = -1;
                if (i < newViewIndex) {
                    ConstraintItems[i].RTTransform.anchoredPosition = new Vector2(itemWidth * ConstraintCount * (currCycle + 1) + i * itemWidth, 0);
                    newRealIndex = ConstraintCount * (currCycle + 1) + i;
                } else {
                    ConstraintItems[i].RTTransform.anchoredPosition = new Vector2(itemWidth * ConstraintCount * currCycle + i * itemWidth, 0);
                    newRealIndex = ConstraintCount * currCycle + i;
                }
                // Only slots whose data index changed, or a forced refresh, reach the update
                // delegate, so scrolling within one item causes no data updates.
                if (ConstraintItems[i].RealIndex != newRealIndex || forceUpdateItem) {
                    ConstraintItems[i].RealIndex = newRealIndex;
                    if (OnUpdateItem != null) {
                        OnUpdateItem(ConstraintItems[i]);
                    }
                }
            }
        } else {
            // 滑动位置
            float moveDist = srContent.anchoredPosition.y;
            // 检测滑动位置
            if (moveDist <= minMoveDist) {
                moveDist = 0f;
            } else if (moveDist >= maxMoveDist) {
                moveDist = maxMoveDist;
            }
            //  计算 - 第几个Item
            int itemIndex = Mathf.FloorToInt(moveDist / itemHeight);

            //  计算 - 在哪一个 Cycle 中
            int currCycle = Mathf.FloorToInt(moveDist / ConstraintLength);
            //  Item在viewport中的新序号
            int newViewIndex = itemIndex % ConstraintCount;

            //  uiItems列表的第 i 个Item
            for (int i = 0; i < ConstraintCount; ++i) {
                //  要显示的Item，对应在列表中的序号
                int newRealIndex = -1;
                if (i < newViewIndex) {
                    // Slots sit at negative y because the content's pivot and anchors are at its
                    // top edge.
                    ConstraintItems[i].RTTransform.anchoredPosition = new Vector2(0, -(itemHeight * ConstraintCount * (currCycle + 1) + i * itemHeight));
                    newRealIndex = ConstraintCount * (currCycle + 1) + i;
                } else {
                    ConstraintItems[i].RTTransform.anchoredPosition = new Vector2(0, -(itemHeight * ConstraintCount * currCycle + i * itemHeight));
                    newRealIndex = ConstraintCount * currCycle + i;
                }
                if (ConstraintItems[i].RealIndex != newRealIndex || forceUpdateItem) {
                    ConstraintItems[i].RealIndex = newRealIndex;
                    if (OnUpdateItem != null) {
                        OnUpdateItem(ConstraintItems[i]);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Used when the list fits in the pool: slot i shows entry i at a fixed position, with no
    /// cycling.
    /// </summary>
    void onValueChangedOneUse(bool forceUpdateItem) {
        //循环使用Item列表重新布局
        for (int i = 0; i < ConstraintCount; ++i) {
            if (arrangeType == ArrangeType.Horizontal) {
                ConstraintItems[i].RTTransform.anchoredPosition = new Vector2(i * itemWidth, 0);
            } else {
                ConstraintItems[i].RTTransform.anchoredPosition = new Vector2(0, -i * itemHeight);
            }
            if (ConstraintItems[i].RealIndex != i || forceUpdateItem) {
                ConstraintItems[i].RealIndex = i;
                if (OnUpdateItem != null) {
                    OnUpdateItem(ConstraintItems[i]);
                }
            }
        }
    }
    /// <summary>
    /// Fires the forward callback when the content is pulled past its start and the back callback
    /// when it is pulled past its end, each at most once per 1.5 s. Horizontal thresholds are a
    /// third of an item width; vertical thresholds are a quarter of an item height.
    /// </summary>
    void CheckOnHttp() {
        float checkValue;
        if (arrangeType == ArrangeType.Horizontal) {
            checkValue = itemWidth / 3;
            float currPos = this.srContent.anchoredPosition.x;
            // Positive x means the content has been dragged right of its start.
            if (currPos > 0) {
                if (currPos > checkValue && nextOnForwardHttpTime < Time.time) {
                    nextOnForwardHttpTime = Time.time + spaceOnHttpTime;
                    if (OnForwardHttp != null) {
                        OnForwardHttp();
                    }
                }
            } else if (currPos < 0) {
                // Example: item width 90, 20 entries and viewport 400 give threshold 30 and end
                // limit -(1800 - 400) - 30 = -1430. A list shorter than the viewport uses -30
                // instead.
                if (itemWidth * MaxItemListCount < viewportWidth) {
                    checkValue = -checkValue;
                } else {
                    checkValue = -(itemWidth * MaxItemListCount - viewportWidth) - checkValue;
                }
                if (currPos < checkValue && nextOnBackHttpTime < Time.time) {
                    nextOnBackHttpTime = Time.time + spaceOnHttpTime;
                    if (OnBackHttp != null) {
                        OnBackHttp();
                    }
                }
            }
        } else {
            checkValue = itemHeight / 4;
            // Negated so that pulling down past the top gives a positive value, matching the
            // horizontal case.
            float currPos = -this.srContent.anchoredPosition.y;
            if (currPos > 0) {
                if (currPos > checkValue && nextOnForwardHttpTime < Time.time) {
                    nextOnForwardHttpTime = Time.time + spaceOnHttpTime;
                    if (OnForwardHttp != null) {
                        OnForwardHttp();
                    }
                }
            } else if (currPos < 0) {
                if ((itemHeight * MaxItemListCount) < viewportHeight) {
                    checkValue = -checkValue;
                } else {
                    checkValue = -(itemHeight * MaxItemListCount - viewportHeight) - checkValue;
                }
                if (currPos < checkValue && nextOnBackHttpTime < Time.time) {
                    nextOnBackHttpTime = Time.time + spaceOnHttpTime;
                    if (OnBackHttp != null) {
                        OnBackHttp();
                    }
                }
            }
        }
    }

    float startTime;
    float targethorizontal;
    float curPage;
    bool stopMove = true;
    public float smooting = 2f;
    public float sensitivity = 1f;

    /// <summary>
    /// Eases the horizontal position toward the page target. t grows by smooting per second, so
    /// with smooting 2 the move ends after half a second. Lerping from the current value each frame
    /// gives a slowing approach.
    /// </summary>
    void Update() {

        if (!stopMove) {
            startTime += Time.deltaTime;
            float t = startTime * smooting;
            scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, targethorizontal, t);
            Debug.Log("当前位置：" + scrollRect.horizontalNormalizedPosition);
            if (t >= 1) {
                stopMove = true;
            }
        }
    }
    /// <summary>
    /// 往右翻一页
    /// </summary>
    public void rightPage() {
        // Treats the normalized position as pages across MaxItemListCount - 2 steps and targets
        // two steps further. Example: 12 entries at position 0.3 give page 3 and target 5 / 10 =
        // 0.5.
        curPage = scrollRect.horizontalNormalizedPosition * (MaxItemListCount - 2);
        if (curPage >= MaxItemListCount)
            return;
        startTime = 0;
        stopMove = false;
        targethorizontal = (curPage + 2) * (1 / (float)(MaxItemListCount - 2));
        // Clamped because the normalized position only runs from 0 to 1.
        if (targethorizontal < 0) {
            targethorizontal = 0;
        }
        if (targethorizontal > 1) {
            targethorizontal = 1;
        }
        Debug.Log("目标位置：" + targethorizontal);
    }
    /// <summary>
    /// 往左翻一页
    /// </summary> 
    public void leftPge() {
        // Mirror of rightPage, stepping two back; at position 0 nothing starts.
        curPage = scrollRect.horizontalNormalizedPosition * (MaxItemListCount - 2);
        if (curPage <= 0)
            return;
        startTime = 0;
        stopMove = false;
        targethorizontal = (curPage - 2) * (1 / (float)(MaxItemListCount - 2));
        if (targethorizontal < 0) {
            targethorizontal = 0;
        }
        if (targethorizontal > 1) {
            targethorizontal = 1;
        }
        Debug.Log("目标位置：" + targethorizontal);
    }
}
