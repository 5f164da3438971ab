/*
 * Base for popup panels. On Start it finds the [MainPanel] child with its [Close] button and
 * Animator, then drives open and close through the Animator's "Opened" flag, deactivating the
 * object a quarter second after a close. Subclasses hook in through the virtual _Start_, _Update_,
 * _OnEnable_, _Open_ and _Close_ methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUIBase : MonoBehaviour
{
    protected object[] openParams;
    protected Animator _animator;
    protected Button btnClose;

    /// <summary>
    /// True for half a second after each open, via setoOpenStateFalse invoked from DelayOpen.
    /// </summary>
    protected bool isOpening = true;

    void Start()
    {
        Init();
        _Start_();
    }

    void Update()
    {
        _Update_();
    }

    void OnEnable()
    {
        _OnEnable_();
    }

    void Init()
    {
        //MainPanel 每个界面继承自 PopUIBase的必要UI结构
        Transform panelTransform = transform.FindChild("[MainPanel]");
        btnClose = panelTransform.FindChild("[Close]").GetComponent<Button>();
        if (btnClose)
        {
            btnClose.onClick.AddListener(() =>
            {
                LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Back);

                _Close_();
            });
        }
        _animator = panelTransform.GetComponent<Animator>();
    }

    protected virtual void _Start_() { }

    protected virtual void _Update_() { }

    protected virtual void _OnEnable_() { }

    protected virtual void _Close_()
    {
        if (_animator)
        {
            _animator.SetBool("Opened", false);
        }
        // Overrides that replace this without calling base lose the deferred deactivation.
        Invoke("InvokeClose", 0.25f);
    }

    public void ForceClose()
    {
        gameObject.SetActive(false);
    }

    protected virtual void _Open_() { }

    public void Open(object[] args = null, bool isdelayopen = false)
    {
        if (args != null)
        {
            // A null args keeps the parameters from the previous Open.
            openParams = args;
        }

        if (isdelayopen)
        {
            // Hidden first, so the delayed DelayOpen reactivates it one short Invoke later.
            gameObject.SetActive(false);
            Invoke("DelayOpen", 0.01f);
        }
        else
        {
            DelayOpen();
        }
    }

    void DelayOpen()
    {
        isOpening = true;

        gameObject.SetActive(true);
        if (_animator)
        {
            //播放打开动画
            _animator.SetBool("Opened", true);
        }
        Invoke("setoOpenStateFalse", 0.5f);

        _Open_();
    }

    private void setoOpenStateFalse()
    {
        isOpening = false;
    }


    protected virtual void InvokeClose()
    {
        gameObject.SetActive(false);
    }
}
