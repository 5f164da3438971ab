/*
 * Keeps a stack of screens, each cached by name once loaded; only the top one is open, and the
 * screen below it is closed but kept in the stack. OpenUI stores its parameters in a static field
 * and either opens a cached screen or starts a coroutine that loads its prefab, parents it to a
 * layer, caches it and opens it. Popping closes the top and reopens the one under it with null
 * parameters. The static entry points do nothing until Start has set Self.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Utility;

using System;
using System.Security.Cryptography;
using UnityEngine.UI;
using System.Linq;

public class UIManager : MonoBehaviour
{

    //单例
    public static UIManager Self = null;
    /// <summary>
    /// Shared by every open call; set just before openUI and read by it. A screen still loading
    /// keeps its own and sets them back before it opens.
    /// </summary>
    private static object[] openParams = null;

    //所有的UI父结点都放在这里
    public string defaultOpenedUI = null;
    public Transform Layer1;
    public Transform Layer2;
    public Transform LayerModuleObjs = null;
    public Transform Layer1_1920_1080 = null;


    Dictionary<string, UIBase> dicCacheUIs = new Dictionary<string, UIBase>();         //UI缓存，以字符串为键,已经打开的UI
    List<UIBase> lsOpenedUIs = new List<UIBase>();      //已打开的UI队列
    HashSet<string> loadingUIs = new HashSet<string>();       //加载中的UI列表

    //在游戏刚进入时加载所有的UI
    public List<UIBase> lsPreloadedUIs = new List<UIBase>();


    void Start()
    {
        // Set in Start rather than Awake, so OpenUI calls made before this runs are dropped.
        Self = this;

        // Missing layers fall back in a chain: Layer2 and Layer1_1920_1080 fall back to Layer1,
        // and Layer1 and LayerModuleObjs fall back to this transform.
        if (null == Layer1)
            Layer1 = transform;
        if (null == Layer2)
            Layer2 = Layer1;
        if (null == LayerModuleObjs)
        {
            LayerModuleObjs = transform;
        }
        if (null == Layer1_1920_1080)
        {
            Layer1_1920_1080 = Layer1;
        }

        //预加载所有的UI比较少
        foreach (var ui in lsPreloadedUIs)
        {
            // Keyed by the object's name, so preloaded screens need distinct names; a duplicate
            // makes Add throw.
            dicCacheUIs.Add(ui.name, ui);
        }

        if (!string.IsNullOrEmpty(defaultOpenedUI))
        {
            openUI(defaultOpenedUI);
        }
    }
    private void LoadOtherUIs()
    {
        string[] sUINames = new string[] { "AppQuitPanel", "MessageBox", "FastChargePnl" };
        for (int i = 0; i < sUINames.Length; ++i)
        {
            var prefab = WebResources.Load<GameObject>("OtherUIs/" + sUINames[i] + ".prefab");
            if (null != prefab)
            {
                var ins = Instantiate(prefab);
                ins.transform.SetParent(Layer2, false);
                ins.SetActive(true);
            }
            else
            {
                Debug.Log("读取UI模块失败：" + sUINames[i]);
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
    }

    bool IsOpened(UIBase ui)
    {
        if (lsOpenedUIs.Count <= 0) return false;
        // Only the top of the stack counts as opened; a screen lower down does not.
        return ui == lsOpenedUIs[lsOpenedUIs.Count - 1];    //如果是最上层打开的UI，则看作打开
    }


    private void openUI(string _name)
    {
        //判断是否需要打开的UI已经缓存，如果还需要考虑加载中UI标志
        UIBase ui;
        if (dicCacheUIs.TryGetValue(_name, out ui))
        {
            RealOpenUI(ui);
        }
        else
        {
            // A second request for a screen that is still loading is ignored; the first load keeps
            // its own parameters.
            if (loadingUIs.Contains(_name))
            {
                return;
            }
            loadingUIs.Add(_name);
            StartCoroutine(LoadUI(_name));
        }
    }
    
    void RealOpenUI(UIBase ui)
    {
        // Reopening the top screen does nothing, so new openParams are ignored here; RepeatOpenUI
        // handles that case.
        if(IsOpened(ui)){
            return;
        } 
        if (lsOpenedUIs.Count > 0)
        {
            // The previous top is closed but stays in the stack for popCloseUI to reopen.
            lsOpenedUIs[lsOpenedUIs.Count - 1].Close();
        }

        lsOpenedUIs.Add(ui);
        ui.Open(openParams);
    }
    IEnumerator LoadUI(string _name)
    {
        // This open's own params: another open call during the load replaces the shared ones.
        object[] _openParams = openParams;
        LoadingPanel.Show(this.gameObject.name, true);
        yield return null;

        // Any name containing "Module" loads from Modules/ and goes under LayerModuleObjs; other
        // names load from UIs/ and use the layer chosen by the screen's Layer1_1920_1080 flag.
        bool isModule = _name.Contains("Module");

        {
            GameObject prefab = null;
            if (isModule)
            {
                prefab = WebResources.Load<GameObject>("Modules/" + _name + ".prefab");
            }
            else
            {
                prefab = WebResources.Load<GameObject>("UIs/" + _name + ".prefab");
            }

            if (null != prefab)
            {
                var ins = Instantiate(prefab);
                yield return null;    //防止数据加载得太快

                UIBase ui = ins.GetComponent<UIBase>();
                if (ui)
                {
                    // Cache keys and IsOpened(string) rely on the name without the clone suffix.
                    ui.name = ui.name.Replace("(Clone)", string.Empty);     //去掉后缀"(Clone)"
                    if (isModule)
                    {
                        ui.transform.SetParent(LayerModuleObjs, false);
                    }
                    else
                    {
                        if (ui.Layer1_1920_1080)
                        {
                            ui.transform.SetParent(Layer1_1920_1080, false);
                        }
                        else
                        {
                            ui.transform.SetParent(Layer1, false);
                        }
                    }
                    dicCacheUIs.Add(_name, ui);
                    // Restores this load's parameters just before opening.
                    openParams = _openParams;
                    RealOpenUI(ui);
                }
            }
            else
            {
                Debug.Log("读取UI模块失败：" + _name);
            }
        }
        // If the prefab is missing or lacks a UIBase, nothing is cached, and clearing the loading
        // mark lets a later OpenUI try again.
        LoadingPanel.Show(this.gameObject.name, false);

        loadingUIs.Remove(_name);
    }


    private void AddComponent(string _name, GameObject obj)
    {
        UIBase ui = null;

        switch (_name)
        {
            case "NewInformation":
                ui = obj.AddComponent<UIBase>();
                break;
            default:
                break;
        }
    }
    private void pop2MainUI()
    {
        //弹出所有打开的UI,直到UIHome这一层
        int n = lsOpenedUIs.Count;
        // Closes every screen, drops all but the bottom one from the stack, then reopens it (as
        // popCloseUI does, so its _Open_ sees itself alone: IsInMainUI).
        for (int i = 0; i < n; ++i)
        {
            lsOpenedUIs[i].Close();
        }
        // With 3 screens, all three close, entries 1 and 2 are removed, and entry 0 reopens.
        if (n > 1)
            lsOpenedUIs.RemoveRange(1, n - 1);
        if(n > 0)
            lsOpenedUIs[0].Open(null);
    }
    private void popCloseUI(string _name, bool isDestroy)	//弹出一层打开的UI
    {
        int n = lsOpenedUIs.Count;
        // The bottom screen is never popped, so with one entry nothing happens. With 3 entries,
        // entry 2 closes, is optionally destroyed and uncached under _name, and is removed; then
        // entry 1 reopens with null parameters.
        if (n-- > 1)
        {
            lsOpenedUIs[n].Close();
            if(isDestroy)
            {
                Destroy(lsOpenedUIs[n].gameObject);
                dicCacheUIs.Remove(_name);
            }
            lsOpenedUIs.RemoveAt(n);
            //先确保移除了之后再打开
            if (n-- > 0)
                lsOpenedUIs[n].Open(null);
        }      
    }

    //隐藏最上层的UI
    public void showPopUI(bool vis)
    {
        int n = lsOpenedUIs.Count - 1;
        // Shows or hides the top screen without changing the stack.
        if (n >= 0)
        {
            if (vis)
                lsOpenedUIs[n].Open(null);
            else
                lsOpenedUIs[n].Close();
        }
    }

    public static void OpenUI(string _name, params object[] _openParams)
    {
        if (null != Self)
        {
            openParams = _openParams;
            Self.openUI(_name);
        }
    }
    

    private void repeatOpenUI(string _name)
    {
        UIBase ui;
        if (dicCacheUIs.TryGetValue(_name, out ui) && lsOpenedUIs.Count > 0)
        {
            // Reopens with new parameters only when the named screen is the top one; otherwise
            // nothing happens.
            if (ui == lsOpenedUIs[lsOpenedUIs.Count - 1])
            {
                ui.Open(openParams);
            }
        }
    }

    public static void RepeatOpenUI(string _name, object[] _openParams = null)
    {
        if (null != Self)
        {
            openParams = _openParams;
            Self.repeatOpenUI(_name);
        }
    }

    public static void PopCloseUI(string _name, bool isDestroy = false)
    {
        if (null != Self)
        {
            Self.popCloseUI(_name, isDestroy);
        }
    }

    public static void Pop2MainUI()
    {
        if (null != Self)
        {
            Self.pop2MainUI();
        }
    }

    public static bool IsInMainUI
    {
        get {
            if (Self)
            {
                // True with exactly one screen in the stack.
                return 1 == Self.lsOpenedUIs.Count;
            }
            return false;
        }
    }

    public static bool IsOpened(string _name)
    {
        if (Self && Self.lsOpenedUIs.Count > 0)
        {
            // Substring match on the top screen's name, so "UIMoreVideo" gives true while
            // UIMoreVideoClassify is on top.
            return Self.lsOpenedUIs[Self.lsOpenedUIs.Count - 1].name.Contains(_name);
        }
        return false;
    }

    string _GetCurrShowUIName()
    {
        if (lsOpenedUIs.Count > 0)
        {
            return lsOpenedUIs[lsOpenedUIs.Count - 1].gameObject.name;
        }
        else
        {
            return null;
        }
    }

    public static string GetCurrShowUIName()
    {
        return (Self ? Self._GetCurrShowUIName() : null);
    }

    public static bool HaveUIMain()
    {
        return Self ? Self.dicCacheUIs.ContainsKey("UIMain") : false;
    }

    void _SendUIMsg(string uiname, string methodName, object value)
    {
        UIBase ui = null;
        if (dicCacheUIs.TryGetValue(uiname, out ui))
        {
            // Only a cached screen whose object is active receives it; SendMessage calls the named
            // method on its components.
            if (ui.gameObject.activeSelf)
                ui.SendMessage(methodName, value);
        }
    }

    public static void SendUIMsg(string uiname, string methodName, object value)
    {
        if (Self)
        {
            Self._SendUIMsg(uiname, methodName, value);
        }
    }
}
