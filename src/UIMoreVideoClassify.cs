/*
 * Sub-menu for video types "3" and "2": on open, each badge shows whether UIMain finds that type
 * unseen. A click on item Idx marks cat_type[Idx] as seen, then opens the list with Idx as its
 * parameter.
 */
using UnityEngine;
using Utility;

public class UIMoreVideoClassify : UIBase 
{
    /// <summary>
    /// Index 0 is type "3" and index 1 is type "2".
    /// </summary>
    static string[] cat_type = new string[] { "3", "2" };

    public GameObject newImg1 = null;
    public GameObject newImg2 = null;
    
    protected override void _Start_()
    {

    }
    protected override void _Update_()
    {

    }
    protected override void _Open_()
    {
        newImg1.SetActive(UIMain.GetMainVideoClassifyNewByType("3"));
        newImg2.SetActive(UIMain.GetMainVideoClassifyNewByType("2"));
    }
    protected override void _Close_()
    {

    }

    public void OnItemClicked(int Idx)
    {
        LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);

        UIMain.SetMainVideoClassifyNewByType(cat_type[Idx]);
        UIManager.OpenUI("UIMoreVideoList", new string[] { Idx.ToString() });
    }

    public void OnSearch() {
        UIManager.OpenUI("UIMoreVideoSearchList");
    }
   
}
