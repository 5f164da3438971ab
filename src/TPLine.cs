/*
 * Widens the gaps between characters of a UI Text by shifting vertices in its mesh. TPLine records
 * the range of six-vertex character quads each text line occupies in the triangle stream;
 * TextSpacing moves each quad right by its index in the line times the spacing and writes the
 * shifted corners back to the quad-based vertex helper.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TPLine
{
    private int _startVertexIndex;
    private int _endVertexIndex;
    private int _vertexCount;

    public TPLine(int startVertexIndex, int length)
    {
        _startVertexIndex = startVertexIndex;
        // Six stream vertices per character, two triangles; length 3 from index 12 gives 12 to 29.
        _endVertexIndex = length * 6 - 1 + startVertexIndex;
        _vertexCount = length * 6;
    }
    public int StartVertexIndex
    {
        get
        {
            return _startVertexIndex;
        }
    }

    public int EndVertexIndex
    {
        get
        {
            return _endVertexIndex;
        }
    }
    public int VertexCount
    {
        get
        {
            return _vertexCount;
        }
    }
}

[AddComponentMenu("UI/Effects/TextSpacing")]
public class TextSpacing : BaseMeshEffect
{
    public float _textSpacing = 1;

    public override void ModifyMesh(VertexHelper vh)
    {
        //如果首次没有被激活就返回
        if (!IsActive() || vh.currentVertCount == 0)
            return;
        Text _text = base.GetComponent<Text>();
        if (_text == null)
        {
            Debug.LogError("Missing Text component");
            return;
        }
        List<UIVertex> vertexList = new List<UIVertex>();
        vh.GetUIVertexStream(vertexList);

        string[] lines = _text.text.Split('\n');


        TPLine[] lineRanges = new TPLine[lines.Length];

        for (int line = 0; line < lineRanges.Length; line++)
        {
            if (line == 0)
            {
                // Every line but the last counts one extra character for the newline that ends it.
                lineRanges[line] = new TPLine(0, lines[line].Length + 1);
            }
            else if (line > 0 && line < lineRanges.Length - 1)
            {
                lineRanges[line] = new TPLine(lineRanges[line - 1].EndVertexIndex + 1, lines[line].Length + 1);
            }
            else
            {
                lineRanges[line] = new TPLine(lineRanges[line - 1].EndVertexIndex + 1, lines[line].Length);
            }
        }

        for (int line = 0; line < lineRanges.Length; line++)
        {
            // Starts one quad in, so the first character of each line stays put.
            for (int index = lineRanges[line].StartVertexIndex + 6; index <= lineRanges[line].EndVertexIndex; index++)
            {
                if (index < 0 || index >= vertexList.Count) { continue; }
                UIVertex uiVertex = vertexList[index];
                // Character k of a line moves k × spacing; with spacing 2 the third character (k
                // 2) moves 4 units.
                uiVertex.position += new Vector3(_textSpacing * ((index - lineRanges[line].StartVertexIndex) / 6), 0f, 0f);
                vertexList[index] = uiVertex;

                //设置0，1，2
                if (index % 6 <= 2)
                {
                    vh.SetUIVertex(uiVertex, index / 6 * 4 + index % 6);
                }

                // Stream vertices 3 and 5 repeat quad corners 2 and 0, so only stream vertex 4
                // maps to corner 3; each quad has four vertices in the helper.
                if (index % 6 == 4)
                {
                    vh.SetUIVertex(uiVertex, index / 6 * 4 + index % 6 - 1);
                }
            }
        }
    }
}
