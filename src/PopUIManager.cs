/*
 * Opens pop-up panels by name through one scene-wide instance, caching each panel after first use.
 * Panels already under Layer are cached and force-closed at Start; others are loaded from the web
 * resource bundle by a coroutine, parented to Layer, cached under the requested name and opened.
 * The static PopUI stores the open parameters in a shared field that the panel reads when it
 * actually opens. The second class shows one message item in a randomly picked layout slot and, on
 * close, asks the message queue for the next one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utility;
using UnityEngine.UI;
using UnityEngine.Events;
//大厅弹窗管理
public class PopUIManager : MonoBehaviour
{
    public Transform Layer;

    public static PopUIManager Self = null;

    /// <summary>
    /// Shared by every open: a panel still loading reads whatever the most recent PopUI call
    /// stored, not the call that started its load.
    /// </summary>
    static object[] openParams = null;

    private Dictionary<string, PopUIBase> dicCacheUIs = new Dictionary<string, PopUIBase>();
    private HashSet<string> loadingUIs = new HashSet<string>();

    private void Start()
    {
        Self = this;

        if (Layer == null)
        {
            Layer = transform;
        }

        preLoadUIs();
    }

    //将Layer下的UI预加载到缓存
    private void preLoadUIs()
    {
        PopUIBase[] preloadedUIs = Layer.GetComponentsInChildren<PopUIBase>(true);
        for (int i = 0; i < preloadedUIs.Length; i++)
        {
            // Keyed by GameObject name; Add throws if two preloaded panels share a name.
            dicCacheUIs.Add(preloadedUIs[i].name, preloadedUIs[i]);
            preloadedUIs[i].ForceClose();
        }
    }

    private void openUI(string _name)
    {
        PopUIBase ui;
        //从缓存中取，直接打开
        if (dicCacheUIs.TryGetValue(_name, out ui))
        {
            RealOpenUI(ui);
        }
        else
        { //从包中读取
            // Repeat requests during a load are dropped, so a panel is not instantiated twice; the
            // load finishes with the latest parameters.
            if (loadingUIs.Contains(_name))
            {
                return;
            }
            loadingUIs.Add(_name);
            StartCoroutine(LoadUI(_name));
        }
    }


    //是否已经打开
    private bool IsOpened(PopUIBase ui)
    {
        return ui.gameObject.activeSelf;
    }

    private void RealOpenUI(PopUIBase ui, bool isdelayopen = false)
    {
        ui.Open(openParams, isdelayopen);
    }


    IEnumerator LoadUI(string _name)
    {
        LoadingPanel.Show(this.gameObject.name, true);
        // Yields a frame so the loading panel can draw before the resource load.
        yield return null;
        GameObject prefab = WebResources.Load<GameObject>("PopUIs/" + _name + ".prefab");
        if (prefab != null)
        {
            GameObject ins = GameObject.Instantiate(prefab);
            yield return null;

            PopUIBase ui = ins.GetComponent<PopUIBase>();
            if (ui)
            {
                ui.transform.SetParent(Layer, false);
                dicCacheUIs.Add(_name, ui);
                RealOpenUI(ui,true);
            }
        }
        else
        {
            // Nothing is cached on failure, so the next PopUI with this name tries the load again.
            Debug.Log("读取UI模块失败：" + _name);
        }
        LoadingPanel.Show(this.gameObject.name, false);
        loadingUIs.Remove(_name);
    }

    public static void PopUI(string _name, params object[] _openParams)
    {
        if (Self != null)
        {
            openParams = _openParams;
            Self.openUI(_name);
        }
    }
}

[System.Serializable]
public class PopMsgUIData
{
    public GameObject pnl;
    public Text title;
    public GameObject linkObj;
    public ScrollViewText scrollText;
}
public class PopUIMessageList : PopUIBase
{
    static PopMessageListMsg.DataItem mDataItem = null;

    public PopMsgUIData[] uiPositions;
    protected override void _Start_()
    {
        
    }

    protected override void _Update_()
    {

    }

    protected override void _Open_()
    {
        if(mDataItem!=null)
        {
            // Integer Random.Range excludes its upper bound, so pos is a valid index into
            // uiPositions.
            int pos = Random.Range(0, uiPositions.Length);
            for (int i = 0; i < uiPositions.Length; i++)
            {
                PopMsgUIData data = uiPositions[i];
                if (i == pos)
                {
                    data.pnl.SetActive(true);
                    data.scrollText.SetText(mDataItem.summary);
                    data.title.text = mDataItem.title;
                    data.linkObj.SetActive(!string.IsNullOrEmpty(mDataItem.link));
                }
                else
                {
                    data.pnl.SetActive(false);
                }
            }
            
        }
    }

    public void OnLink()
    {
        if (mDataItem != null && !string.IsNullOrEmpty(mDataItem.link) && mDataItem.link.Contains("http"))
        {
            GUFunc.OpenWebView(mDataItem.link, "蛋计划");
        }
    }

    protected override void InvokeClose()
    {
        base.InvokeClose();
        // Clears the busy flag, then asks the message queue for its next item.
        PopEffectMessageMgr.IsPoping = false;
        PopEffectMessageMgr.PopNext();
    }

    public static void PopUI(PopMessageListMsg.DataItem _popdata)
    {
        if (_popdata != null)
        {
            mDataItem = _popdata;
            // A null argument leaves openParams null; _Open_ reads the static mDataItem instead.
            PopUIManager.PopUI("PopUIMessageList", null);
        }
    }

    public void Close()
    {
        base._Close_();
    }
}
