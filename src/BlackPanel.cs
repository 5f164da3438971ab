/*
 * Black overlay with static access: Start registers the instance and hides it, and Show toggles
 * it, doing nothing until Start has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlackPanel : MonoBehaviour
{
    public static BlackPanel Self;

    private void Start()
    {
        Self = this;
        this.gameObject.SetActive(false);
    }

    void _Show(bool show=true)
    {
        gameObject.SetActive(show);
    }

    public static void Show(bool show=true)
    {
        if (Self)
        {
            Self._Show(show);
        }
    }
}
