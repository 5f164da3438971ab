/*
 * Reads the whole table once in the constructor. It keeps a map from header name to column index
 * and one string array per non-empty line. GetString then looks up a cell by row and column name,
 * and GetItemUInt32 parses that cell. Either returns empty or 0 when the column is unknown, the
 * row is too short, or the text is not a number.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tab-separated table loaded through WebResources (Resources/tabs/): the first line names the
/// columns, every further line is one record. A missing table has no records.
/// </summary>
public class TabReader
{
    private Dictionary<string, int> columns = new Dictionary<string, int>();
    private List<string[]> records = new List<string[]>();

    public int recordCount { get { return records.Count; } }

    public TabReader(string name)
    {
        TextAsset asset = WebResources.Load<TextAsset>(name + ".txt");
        if (asset == null)
        {
            return;
        }
        // Removing '\r' lets files with Windows line endings split the same way. A trailing
        // newline leaves an empty last line, which the loop below skips.
        string[] lines = asset.text.Replace("\r", string.Empty).Split('\n');
        string[] head = lines[0].Split('\t');
        for (int i = 0; i < head.Length; i++)
        {
            // Names are trimmed. If two headers share a name, the later column wins.
            columns[head[i].Trim()] = i;
        }
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i].Length > 0)
            {
                records.Add(lines[i].Split('\t'));
            }
        }
    }

    public string GetString(int row, string column)
    {
        int idx;
        if (columns.TryGetValue(column, out idx) && idx < records[row].Length)
        {
            return records[row][idx];
        }
        return string.Empty;
    }

    public uint GetItemUInt32(int row, string column)
    {
        uint value;
        // TryParse leaves 0 on empty, negative or non-numeric text, so such cells read as 0.
        uint.TryParse(GetString(row, column), out value);
        return value;
    }
}
