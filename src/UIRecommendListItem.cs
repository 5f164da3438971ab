/*
 * A recycled list row showing a name, a date and a tick box. A toggle change is passed with the
 * row's RealIndex to onChangeValue, if the owning list set one.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRecommendListItem : ScrollViewLoopUseItemBase
{
    public Toggle toggleBox;
    public Text txtName;
    public Text txtDate;

    public delegate void delegate_OnChangeValue(int realIndex, bool ison);
    public delegate_OnChangeValue onChangeValue;

    public override void Initialize()
    {

    }

    public void UpdateItem(string _name, string _date, bool ischeck)
    {
        txtName.text = _name;
        txtDate.text = _date;
        toggleBox.isOn = ischeck;
    }

    public void OnChangeValue()
    {
        if(onChangeValue != null)
        {
            onChangeValue(RealIndex, toggleBox.isOn);
        }
    }
}
