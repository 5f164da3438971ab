/*
 * Lists videos or AR words from a server endpoint in a recycling scroll view, lets the user tick
 * entries and submits the ticked ids as recommendations. SendRecommendMsg loads page 1 and
 * replaces recommendListMsg, while the scroll view's HTTP callback appends later pages starting at
 * page 2. dicBackPNs holds the next page per search type and category. _Open_ sets the type, list
 * URL and category, then Clear resets the data and reloads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Utility;

public class UIRecommendList : UIBase
{
    public InputField inputField;
    public ScrollViewLoopUse scrollView;

    /// <summary>
    /// Set while a submit request is in flight, so a second tap only shows a prompt.
    /// </summary>
    bool IsSubmitting;

    RecommendListMsg recommendListMsg = new RecommendListMsg();
    string url;
    string cid;
    CommonSearchType currSearchType;

    /// <summary>
    /// The key is the search type name plus cid, e.g. "ARWord1", and the value is the next page to
    /// request.
    /// </summary>
    Dictionary<string, int> dicBackPNs = new Dictionary<string, int>();
    /// <summary>
    /// The first request for a key starts paging at 2, since page 1 comes from SendRecommendMsg.
    /// </summary>
    string GetCurrPN()
    {
        string key = currSearchType.ToString() + cid;
        if (dicBackPNs.ContainsKey(key))
        {
            return dicBackPNs[key].ToString();
        }
        else
        {
            dicBackPNs.Add(key, 2);
            return "2";
        }
    }

    /// <summary>
    /// Called only after a non-empty page arrives, turning 2 into 3. An empty or failed page leaves
    /// the number as is, so the next scroll asks for that page again.
    /// </summary>
    void AddCurrPN()
    {
        string key = currSearchType.ToString() + cid;
        if (dicBackPNs.ContainsKey(key))
        {
            dicBackPNs[key] = dicBackPNs[key] + 1;
        }
        else
        {
            dicBackPNs.Add(key, 2);
        }
    }

    protected override void _Start_()
    {
        if (scrollView)
        {
            scrollView.Initialize(
                (_item) => {
                    UIRecommendListItem item = (UIRecommendListItem)_item;
                    if (item)
                    {
                        // RealIndex is the data index behind a recycled item, and the search type
                        // picks which name field is shown.
                        RecommendListMsg.DataItem dataItem = recommendListMsg.data.data_list[_item.RealIndex];
                        if (currSearchType == CommonSearchType.Video)
                        {
                            item.UpdateItem(dataItem.video_name, dataItem.create_date, dataItem.isChecked);
                        }
                        else if (currSearchType == CommonSearchType.ARWord)
                        {
                            item.UpdateItem(dataItem.arword_name, dataItem.create_date, dataItem.isChecked);
                        }
                    }
                },
                () => {
                    for (int i = 0; i < scrollView.Items.Length; i++)
                    {
                        UIRecommendListItem item = (UIRecommendListItem)scrollView.Items[i];
                        // The handler reads item.RealIndex when the toggle changes, not when it is
                        // wired, so it follows whichever row the item shows at that moment.
                        item.onChangeValue = (realIndex, ison) =>
                        {
                            RecommendListMsg.DataItem dataItem = recommendListMsg.data.data_list[item.RealIndex];
                            dataItem.isChecked = ison;
                        };
                    }
                    // A reply that came before the pool was built is shown now.
                    scrollView.Refresh(recommendListMsg.data.data_list.Count);
                }
            );
            scrollView.SetHttpCallback(null, () =>
            {
                // When the user is not logged in, paging stops without a prompt. The query is the
                // field's current text.
                if (!UserInfo.IsLogin) return;
                    string q = inputField.text;
                LoadingPanelEx.Show(gameObject.name);
                HttpTask task = new HttpTask(url, (text, succ) => {
                    if (succ)
                    {
                        RecommendListMsg msg = JsonUtility.FromJson<RecommendListMsg>(text);
                        // Only a status-0 page with entries is appended and advances the page
                        // number. The loading panel is hidden whatever the reply.
                        if (msg.status == 0 && msg.data.data_list.Count != 0)
                        {
                            AddCurrPN();
                            recommendListMsg.Add(msg);
                            scrollView.Refresh(recommendListMsg.data.data_list.Count);
                        }
                    }
                    LoadingPanelEx.Show(gameObject.name, false);
                });
                task.AddValue("cat_id", cid);
                task.AddValue("q", q);
                task.AddValue("pn", GetCurrPN());
                HttpMgr.AddTask(task);
            });
        }
    }

    protected override void _Update_()
    {

    }

    protected override void _Open_()
    {
        // With no parameters the list defaults to AR words in category 1. Otherwise openParams
        // holds the search type, list URL and category.
        if (openParams == null)
        {
            cid = "1";
            url = "/api/0/arw/bp/rec_select";
            currSearchType = CommonSearchType.ARWord;
        }
        else
        {
            currSearchType = (CommonSearchType)openParams[0];
            url =  openParams[1].ToString();
            cid = openParams[2].ToString();
        }

        Clear();
    }

    protected override void _Close_()
    {
    }

    public void Clear()
    {
        recommendListMsg.Clear();
        dicBackPNs.Clear();
        if (scrollView.Items != null && scrollView.Items.Length > 0)
        {
            scrollView.Refresh(0);
        }
        // Setting the text from code fires no end-edit, so the reload is asked here in either case.
        if (!string.IsNullOrEmpty(inputField.text))
        {
            inputField.text = string.Empty;
        }
        GetHttpMsgs();
    }

    /// <summary>
    /// Joins the ids of ticked entries with commas, e.g. "4,9". Nothing ticked gives an empty
    /// string.
    /// </summary>
    string getSelectedIds()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < recommendListMsg.data.data_list.Count; ++i)
        {
            if (recommendListMsg.data.data_list[i].isChecked)
            {
                sb.Append(recommendListMsg.data.data_list[i].id + ",");
            }
        }
        string ids = sb.ToString();
        if (ids.Length > 0)
        {//去掉最后一个逗号
            ids = ids.Remove(ids.Length - 1);
        }
        return ids;
    }

    void clearSelectedIds()
    {
        // Ids are collected first, then one matching entry is removed per id, so removals never
        // shift the indexes of a scan in progress.
        List<string> selectedIds = new List<string>();
        for (int i = 0; i < recommendListMsg.data.data_list.Count; ++i)
        {
            if (recommendListMsg.data.data_list[i].isChecked)
            {
                selectedIds.Add(recommendListMsg.data.data_list[i].id);
            }
        }
        foreach (var id in selectedIds)
        {
            for (int j = 0; j < recommendListMsg.data.data_list.Count; ++j)
            {
                if (recommendListMsg.data.data_list[j].id == id)
                {
                    recommendListMsg.data.data_list.RemoveAt(j);
                    break;
                }
            }
        }
        scrollView.Refresh(recommendListMsg.data.data_list.Count);
    }

    /// <summary>
    /// Search types other than Video and ARWord get an empty URL.
    /// </summary>
    string GetSubmitURL()
    {
        string submitUrl = string.Empty;
        if (currSearchType == CommonSearchType.Video)
        {
            submitUrl = "/api/0/video/bp/rec_submit";
        }
        else if (currSearchType == CommonSearchType.ARWord)
        {
            submitUrl = "/api/0/arw/bp/rec_submit";
        }
        return submitUrl;
    }

    /// <summary>
    /// Selection is checked before the busy flag, and both prompts leave IsSubmitting untouched.
    /// Only a status-0 reply drops the submitted entries from the list.
    /// </summary>
    public void OnClickSubmitBTN()
    {
        LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
        var ids = getSelectedIds();
        if (string.IsNullOrEmpty(ids))
        {
            MessageBox.ShowConfirm("未选择推荐", string.Empty, null, null, "确定");
            return;
        }
        if (IsSubmitting)
        {
            MessageBox.ShowConfirm("正在推荐中", string.Empty, null, null, "确定");
            return;
        }
        IsSubmitting = true;

        var submitUrl = GetSubmitURL();
        LoadingPanelEx.Show(gameObject.name);
        HttpTask httpSubmit = new HttpTask(submitUrl, (text, succ) =>
        {
            if (succ)
            {
                HttpMsgNormal msg = JsonUtility.FromJson<HttpMsgNormal>(text);
                if (msg.status == 0)
                {
                    clearSelectedIds();
                    MessageBox.ShowConfirm("提交成功", string.Empty, null, null, "确定");
                }
                else
                {
                    MessageBox.ShowConfirm(msg.msg, string.Empty, null, null, "确定");
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
            IsSubmitting = false;
            LoadingPanelEx.Show(gameObject.name, false);
        });
        httpSubmit.AddValue("ids", getSelectedIds());

        HttpMgr.AddTask(httpSubmit);
    }

    /// <summary>
    /// Retries once a second through Invoke until the user is logged in, then loads page 1 with an
    /// empty query.
    /// </summary>
    void GetHttpMsgs()
    {
        if (!UserInfo.IsLogin)
        {
            Invoke("GetHttpMsgs", 1f);
            return;
        }
        SendRecommendMsg(string.Empty, "1");
    }

    public void OnEditChangeValue()
    {

    }

    /// <summary>
    /// Same reset as Clear, but keeps the typed text and loads page 1 for it.
    /// </summary>
    public void OnEditEnd()
    {
        recommendListMsg.Clear();
        dicBackPNs.Clear();
        if (scrollView.Items != null && scrollView.Items.Length > 0)
        {
            scrollView.Refresh(0);
        }
        SendRecommendMsg(inputField.text, "1");
    }

    /// <summary>
    /// Shows a prompt instead of loading when the user is not logged in. Both reload paths call it
    /// with pn "1".
    /// </summary>
    void SendRecommendMsg(string q = "", string pn = "1")
    {
        if (!UserInfo.IsLogin)
        {
            MessageBox.ShowConfirm("您尚未登录", string.Empty, null, null, "确定");
            return;
        }
        LoadingPanelEx.Show(gameObject.name);
        HttpTask task = new HttpTask(url, (text, succ) => {
            if (succ)
            {
                // The reply replaces the whole list, even when its status is non-zero.
                recommendListMsg = JsonUtility.FromJson<RecommendListMsg>(text);
                if (recommendListMsg.status == 0)
                {
                    if (scrollView.IsInitialized) scrollView.Refresh(recommendListMsg.data.data_list.Count);
                }
            }
            else
            {
                MessageBox.ShowOnlyText(text);
            }
            LoadingPanelEx.Show(gameObject.name, false);
        });
        task.AddValue("cat_id", cid);
        task.AddValue("q", q);
        task.AddValue("pn", pn);

        HttpMgr.AddTask(task);
    }
}
