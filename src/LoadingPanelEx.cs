using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Overlay shown only while its owning screen is current; each owner name is held in a set until
/// that owner hides it.
/// </summary>
public class LoadingPanelEx : MonoBehaviour
{
    public static LoadingPanelEx Self;

    public Transform loadImg;
    public bool IsRotate;
    float speed = -350.0f;

    HashSet<string> hasSet = new HashSet<string>();

    // Start is called before the first frame update
    void Start()
    {
        Self = this;
        loadImg.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (IsRotate)
        {
            loadImg.Rotate(Vector3.forward, Time.deltaTime * speed);
        }

        if (hasSet.Count == 0)
        {
            loadImg.gameObject.SetActive(false);
        }
        else
        {
            string ui_name = UIManager.GetCurrShowUIName();
            if (string.IsNullOrEmpty(ui_name) == false)
            {
                // With several owners, it shows if any of them is the current screen.
                foreach(string _showname in hasSet)
                {
                    loadImg.gameObject.SetActive(_showname == ui_name);
                    if (_showname == ui_name)
                    {
                        break;
                    }
                }
            }
        }
    }

    void _Show(string _name, bool v = true)
    {
        if (v)
        {
            // Showing twice under one name needs only one hide to remove it.
            if (hasSet.Contains(_name) == false)
            {
                hasSet.Add(_name);
            }
        }
        else
        {
            hasSet.Remove(_name);
        }
    }

    public static void Show(string _name, bool v = true)
    {
        if (Self)
        {
            Self._Show(_name, v);
        }
    }
}
