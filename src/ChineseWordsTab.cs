/*
 * Loads a word table once into one list per word type and serves those lists by type, loading
 * lazily on the first lookup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChineseWordItem
{
    public int id;
    public string name;
    public ChineseWordType type = ChineseWordType.Max;
}

public class ChineseWordsTab
{
    private static bool tabInited = false;

    /// <summary>
    /// Indexed by the enum's integer value; Max is only the count, so valid slots run from 0 to
    /// Max-1.
    /// </summary>
    public static List<ChineseWordItem>[] listWords = new List<ChineseWordItem>[(int)ChineseWordType.Max];

    public static void Load()
    {
        tabInited = true;

        for (int i = 0; i < listWords.Length; i++)
        {
            listWords[i] = new List<ChineseWordItem>();
        }

        TabReader reader = new TabReader(string.Empty);
        for (int i = 0; i < reader.recordCount; i++)
        {
            ChineseWordItem item = new ChineseWordItem();

            item.type = (ChineseWordType)reader.GetItemUInt32(i, "type");
            item.name = reader.GetString(i, "name");

            // Rows typed Max or above are dropped; id is the row's position in its type's list, so
            // a type's third row gets id 2.
            if (item.type<ChineseWordType.Max)
            {
                item.id = listWords[(int)item.type].Count;

                listWords[(int)item.type].Add(item);
            }
        }
    }

    public static List<ChineseWordItem> GetCfg(ChineseWordType tp)
    {
        if (!tabInited) Load();
        if(tp<ChineseWordType.Max)
        {
            return listWords[(int)tp];
        }
        return null;
    }
}
