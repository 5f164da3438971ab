/*
 * Queues pop messages in arrival order and feeds them one at a time to FrameAniPlayer.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopEffectMessageMgr {
    private const int MaxPopAniCount = 2;
    public static bool IsPoping = false;
    public static List<PopMessageListMsg.DataItem> popDataItems = new List<PopMessageListMsg.DataItem>();
    
    public static void AddPopUI(PopMessageListMsg.DataItem _dataItem)
    {
        popDataItems.Add(_dataItem);
        PopNext();
    }

    public static void AddPopUI(PopMessageListMsg _dataMsg)
    {
        popDataItems.AddRange(_dataMsg.data);
        PopNext();
    }

    private static PopMessageListMsg.DataItem PopDataItem()
    {
        //从popDataItems头部弹出一个数据
        PopMessageListMsg.DataItem dataItem = null;

        if(popDataItems.Count>0)
        {
            dataItem = popDataItems[0];
            popDataItems.RemoveAt(0);
        }

        return dataItem;
    }

    public static void PopNext()
    {
        // Nothing is dequeued while an animation is playing or outside the main UI. FrameAniPlayer
        // sets IsPoping when it starts, so further items wait in popDataItems until PopNext is
        // called again after the flag is cleared.
        if (!IsPoping && UIManager.IsInMainUI)
        {
            PopMessageListMsg.DataItem dataItem = PopDataItem();
            if (dataItem != null)
            {
                FrameAniPlayer.AddPlay(dataItem);
            }
        }
    }
}
