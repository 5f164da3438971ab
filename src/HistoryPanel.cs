/*
 * Keeps a most-recent-first list of short strings for each source type and shows them on the child
 * ButtonAspectFitText buttons. The list is stored through the inherited GetString and SetString,
 * under keys made of the type name plus a slot index. _Start_ must run before LoadSelf or AddText,
 * because it collects the buttons and wires their clicks to OnClick. LoadSelf reloads a type's
 * saved strings, and AddText pushes a new one to the front and saves. Both end with Refresh.
 * _Update_ wraps the active buttons into left-to-right rows.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class HistoryPanel : InfoSaveBase {

    const int MaxContentLength = 10;
    const int MaxhistoryTextCount = 10;

    ButtonAspectFitText[] Items;
    List<string> historyText = new List<string>();
    string fromType = "Video";
    public delegate void delegate_OnClick(string strQ);
    public delegate_OnClick OnClick;

    string ItemFromType {
        get {
            return fromType;
        }
    }

    public override void _Start_() {
        Items = transform.GetComponentsInChildren<ButtonAspectFitText>();
        for (int i = 0; i < Items.Length; i++) {
            // A fresh copy is made on each pass so that each lambda captures its own index, not
            // the shared loop counter.
            int selfIdx = i;
            Items[selfIdx].ItemIdx = i;
            Items[selfIdx].GetComponent<Button>().onClick.AddListener(
                () => {
                    if (OnClick != null)
                        OnClick(Items[selfIdx].GetText());
                }
                );
        }
    }

    public override void _Update_() {
        RectTransform _rt = GetComponent<RectTransform>();

        float _parentWidth = _rt.rect.size.x;
        float _parentHeight = _rt.rect.size.y;

        // Layout is skipped while the panel has zero width.
        if (_parentWidth > 0) {
            float _currX = 0f; float _currY = 0f;
            foreach (ButtonAspectFitText item in Items) {
                if (item.gameObject.activeSelf) {
                    // Wraps to a new row when the next button would pass the right edge. For
                    // example, with a width of 300 and buttons 120, 120 and 100 wide, the buttons
                    // sit at x 0 and 125. The third needs 250 + 100 = 350 > 300, so it moves down
                    // by its height + 5 and starts again at x 0.
                    if (item.Width + _currX > _parentWidth) {
                        _currY -= item.Height + 5f;
                        _currX = 0;
                    }
                    item.SetXY(_currX, _currY);
                    _currX = _currX + item.Width + 5f;
                }
            }
        }
    }

    public void LoadSelf(string _from) {
        fromType = _from;
        historyText.Clear();
        for (int i = 0; i < Items.Length; i++) {
            // For slot 0 of type "Video" the key is "Video0". Only as many slots as there are
            // buttons are read.
            string _key = ItemFromType + i.ToString();
            string _text = GetString(_key);
            // Empty slots are skipped, so the loaded entries pack toward the front.
            if (!string.IsNullOrEmpty(_text)) {
                historyText.Add(_text);
            }
        }
        Refresh();
    }

    void Refresh() {
        for (int i = 0; i < Items.Length; i++) {
            ButtonAspectFitText item = Items[i];
            if (i < historyText.Count) {
                item.SetText(historyText[i]);
            } else {
                item.SetText(string.Empty);
            }
        }
    }

    public void AddText(string str) {
        if (!string.IsNullOrEmpty(str)) {
            // Truncation happens before the duplicate check. A 15-character string therefore
            // matches an entry that holds its first 10 characters.
            if (str.Length > MaxContentLength) {
                str = str.Substring(0, MaxContentLength);
            }

            // Removing an existing copy and then inserting at 0 moves a repeated string to the
            // front. Only the first match is removed.
            for (int i = 0; i < historyText.Count; i++) {
                if (str == historyText[i]) {
                    historyText.RemoveAt(i);
                    break;
                }
            }


            historyText.Insert(0, str);
            // Insert adds one entry, so dropping the one at index MaxhistoryTextCount trims the
            // oldest once the list goes past ten.
            if (historyText.Count > MaxhistoryTextCount) {
                historyText.RemoveAt(MaxhistoryTextCount);
            }
            Save();
        }
        // Refresh runs even when the input was empty.
        Refresh();
    }

    void Save() {
        // Slots beyond the list are written empty, so that entries from an earlier, longer list
        // are not reloaded.
        for (int i = 0; i < Items.Length; i++) {
            string _key = ItemFromType + i.ToString();
            if (i < historyText.Count) {
                SetString(_key, historyText[i]);
            } else {
                SetString(_key, string.Empty);
            }
        }
    }
}
