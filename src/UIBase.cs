/*
 * Base class for the screens. Unity's Start, Update and OnEnable are routed to protected virtual
 * hooks that subclasses override. Open and Close show or hide the object and call _Open_ and
 * _Close_. Start runs Init to wire an optional header bar, then _Start_, then sets IsStarted. Both
 * the header's Back button and the Escape key end in _OnBack_, which asks UIManager to pop this
 * screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIBase:MonoBehaviour
{
    public bool IsShow_HeadPart_ = true;

    public Transform specifyParent;
    public bool Layer1_1920_1080 = false;
    public bool Is_OnBack_ = true;
    public bool Is_OnHelp_ = true;
    protected RectTransform _HeadPart_;
    protected Button _Back_;
    protected Text _Title_;
    protected Button _Help_;
    protected RectTransform _BodyPart_;
    protected bool IsStarted = false;
    /// <summary>
    /// Makes ShowIsGettingFristMsgEx show the loading panel at most once per instance.
    /// </summary>
    private bool isGettingFristMsg = true;
    protected object[] openParams = null;
    [NonSerialized]
    public int OpenedCount = 0;
    public bool isDestroyWhenClose = false;
    public bool IsModule
    {
        get
        {
            return name.Contains("Module");
        }
    }

    private void Start()
    {
        Init();

        _Start_();

        IsStarted = true;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && Is_OnBack_)
        {
            _OnBack_();
        }

        _Update_();
    }

    private void OnEnable()
    {
       _OnEnable_();       
    }

    private void Init()
    {
        Transform trans = transform;
        if (specifyParent != null)
        {
            trans = specifyParent;
        }
        // The header is looked up under specifyParent when it is set, otherwise under this object.
        // When present, it must contain [Back], [Title] and [Help] children.
        Transform HeadPart = trans.FindChild("[HeadPart]");
        if (HeadPart)
        {
            _HeadPart_ = HeadPart.GetComponent<RectTransform>();
            _Back_ = HeadPart.FindChild("[Back]").GetComponent<Button>();
            _Title_ = HeadPart.FindChild("[Title]").GetComponent<Text>();
            _Help_ = HeadPart.FindChild("[Help]").GetComponent<Button>();

            if (_Back_)
            {
                _Back_.onClick.AddListener(delegate
                    {
                        if (Is_OnBack_)
                        {
                            _OnBack_();
                        }
                    });
            }
            if (_Help_)
            {
                _Help_.onClick.AddListener(delegate
                    {
                        if (Is_OnHelp_)
                        {
                            _OnHelp_();
                        }
                    });
            }

            // The header stays in the hierarchy but is hidden when IsShow_HeadPart_ is false.
            HeadPart.gameObject.SetActive(IsShow_HeadPart_);
        }

        Transform BodyPart = trans.FindChild("[BodyPart]");
        if (BodyPart)
        {
            _BodyPart_ = BodyPart.GetComponent<RectTransform>();
        }      
    }
    protected virtual void _Start_()
    {
        
    }
    protected virtual void _Update_()
    {
        
    }

    protected virtual void _OnEnable_()
    {

    }
    protected virtual void _OnBack_()
    {
		// Back is ignored while the loading panel is showing. The "(Clone)" suffix Unity adds to
		// instantiated objects is stripped so the name matches the one UIManager uses.
		if(LoadingPanel.IsShow())
			return;
		
		string StrUIName = gameObject.name.Replace("(Clone)", string.Empty);
        UIManager.PopCloseUI(StrUIName,isDestroyWhenClose);
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Back);
    }
    protected virtual void _OnHelp_()
    {
        
    }

    //刷新的时候从args里面获取参数
    public void Open(System.Object[] args = null)
    {
        // Passing null keeps the previous openParams, so reopening without arguments reuses the
        // last ones.
        if(args!=null)
        {
            openParams = args;
        }
        gameObject.SetActive(true);
        _Open_();
    }
    public void Close()
    {
		// Hides this screen's LoadingPanelEx entry first, so a request still in flight does not
		// leave the panel showing after the screen is gone.
		LoadingPanelEx.Show(gameObject.name,false);
        gameObject.SetActive(false);
        _Close_();
    }

    protected virtual void _Open_()
    {

    }
    protected virtual void _Close_()
    {
        
    }

    public void OnBack()
    {
        _OnBack_();
    }

    /// <summary>
    /// Returns true when a task for url is already in HttpMgr. Otherwise it shows the loading
    /// panel, only on the first such call, and returns false.
    /// </summary>
    protected bool ShowIsGettingFristMsgEx(string url)
    {
        if (HttpMgr.IsInTask(url))
            return true;
        else
        {
            ShowIsGettingFristMsgEx();
            return false;
        }
    }

    protected void ShowIsGettingFristMsgEx()
    {
        if (isGettingFristMsg)
        {
            isGettingFristMsg = false;
            LoadingPanelEx.Show(gameObject.name,true);
        }
    }
}
