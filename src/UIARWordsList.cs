/*
 * Shows a paged grid of AR word entries, three per row, under two toggle tabs that each use their
 * own list endpoint. Opening clears both tab caches and selects a tab, which leads to a first-page
 * request. The scroll view's two HTTP callbacks reload page 1 or fetch the next page. Each
 * successful response is appended to that tab's cache before the grid is redrawn. Tapping a cell
 * either plays the entry at once or, for an unplayed priced entry, first confirms the coin cost;
 * it then requests the entry and opens the AR module.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIARWordsList : UIBase
{
	/// <summary>
	/// Cells per grid row. OnItemClicked, RealPlay and scrollViewRefresh use a literal 3 for the
	/// same width, so all of them must change together.
	/// </summary>
	private const int lineCount = 3;
	private const float X1 = 0f;
	private const float X2 = 127f;
	public Toggle[] toggles;
	private string cid;
	public ScrollViewLoopUse scrollView;
	private VideoPlayRequestMsg videoPlayRequestMsg;
	private ARWordsListMsg currData = new ARWordsListMsg();
	/// <summary>
	/// One cache per tab, indexed by getCurrToggle(). currData points at whichever cache
	/// scrollViewRefresh last selected.
	/// </summary>
	private ARWordsListMsg[] listDatas = new ARWordsListMsg[2];
	/// <summary>
	/// Endpoint per tab index. getCurrUrl falls back to index 0 when no toggle is on.
	/// </summary>
	private static string[] URLS = new string[]{"/api/0/arw/app/reclist", "/api/0/arw/app/list"};
	private static MessageBox.delegate_OnConfirmCancel dw;
	
	/// <summary>
	/// Next page number to request for each tab. It starts at 2 because GetHttpMsgs and the reload
	/// callback always ask for page 1. It advances only after a non-empty page arrives.
	/// </summary>
	private int[] PNs = new int[]{2, 2};
	private bool isFirstSelect = true;
	
	private string GetCurrPN()
	{
		int tab = getCurrToggle();
		return PNs[tab].ToString();
	}
	private void AddCurrPN(int tab)
	{
		PNs[tab]++;
	}
	/// <summary>
	/// Returns 1 when both toggles are on, otherwise the index of the first toggle that is on, or
	/// -1 when none is. Example: toggles[0] off and toggles[1] on gives 1.
	/// </summary>
	private int getCurrToggle()
	{
		if(toggles[0].isOn && toggles[1].isOn)
		{
			return 1;
		}
		
		for(int i = 0; i < toggles.Length; i ++)
		{
			if(toggles[i].isOn)
				return i;
		}
		return -1;
	}
	private string getCurrUrl()
	{
		int tab = getCurrToggle();
		if(tab < 0)
		{
			tab = 0;
		}
		return URLS[tab];
	}
	/// <summary>
	/// Acts only when toggle 0 turns on. It redraws from the cached list first, then requests page
	/// 1, which is appended when it arrives.
	/// </summary>
	public void OnChangeValue0()
	{
		if(toggles[0].isOn)
		{
			// isFirstSelect skips the click sound for the first selection, which comes from _Open_
			// setting isOn rather than from a tap.
			if(!isFirstSelect)
			{
				LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
			}
			isFirstSelect = false;
			scrollViewRefresh();
			GetHttpMsgs();
		} 
		
	}
	public void OnChangeValue1()
	{
		if(toggles[1].isOn)
		{
			if(!isFirstSelect)
			{
				LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
			}
			isFirstSelect = false;
			scrollViewRefresh();
			GetHttpMsgs();
		} 
	}
	
	protected override void _Start_()
	{
		if(scrollView)
		{
			// OnInitialized hooks each pooled item's click to OnItemClicked. OnUpdateItem fills a
			// row's cells from currData.
			scrollView.Initialize(OnUpdateItem,OnInitialized);
			// The first callback reloads page 1 and appends it; the second fetches the next page
			// with the stored page number. Both show the loading panel only when logged in.
			scrollView.SetHttpCallback(()=>
			                           {
				if(!UserInfo.IsLogin)
					return;
				LoadingPanelEx.Show(gameObject.name,true);
				int tab = getCurrToggle();
				
				HttpTask H = new HttpTask(getCurrUrl(), delegate(string text, bool succ) {
					if(succ)
					{
						ARWordsListMsg msg = JsonUtility.FromJson<ARWordsListMsg>(text);
						if(msg.status == 0)
						{
							// The page goes to the tab that asked, even if the user switched tabs
							// while the request was in flight.
							listDatas[tab].Add(msg);
							UpdateGold(msg.data.pay_balance);
							scrollViewRefresh();
						}
					}
					LoadingPanelEx.Show(gameObject.name,false);
				});
				
				H.AddValue("cat_id", cid);
				H.AddValue("q", string.Empty);
				H.AddValue("pn", "1");
				
				HttpMgr.AddTask(H);
			},
				()=>
			                           {
				if(!UserInfo.IsLogin)
					return;
				LoadingPanelEx.Show(gameObject.name,true);
				int tab = getCurrToggle();
				
				HttpTask H = new HttpTask(getCurrUrl(), delegate(string text, bool succ) {
					
					if(succ)
					{
						ARWordsListMsg msg = JsonUtility.FromJson<ARWordsListMsg>(text);
						// An empty page leaves the page counter unchanged, so pulling again at the
						// end asks for the same page number rather than skipping ahead.
						if(msg.status == 0 && msg.data.list.Count!=0)
						{
							AddCurrPN(tab);
							listDatas[tab].Add(msg);
							UpdateGold(msg.data.pay_balance);
							scrollViewRefresh();
						}
					}
					LoadingPanelEx.Show(gameObject.name,false);
				});
				
				H.AddValue("cat_id", cid);
				H.AddValue("q", string.Empty);
				H.AddValue("pn", GetCurrPN());
				
				HttpMgr.AddTask(H);
			});
		}
	}
	protected override void _Update_()
	{
		
	}
	
	/// <summary>
	/// The first open parameter is the category id sent as cat_id. For school accounts, a second
	/// parameter opens on tab 0; every other case opens on tab 1.
	/// </summary>
	protected override void _Open_()
	{
		Clear();
		cid = openParams[0].ToString();
		bool iscommon = openParams.Length == 2;
		toggles[0].gameObject.SetActive(UserInfo.IsSchoolAccount);
		toggles[1].gameObject.SetActive(UserInfo.IsSchoolAccount);
		if(UserInfo.IsSchoolAccount && iscommon)
		{
			toggles[1].isOn = false;
			// A Toggle raises its change event only when its value actually changes. So when the
			// target tab is already on, the first page is requested directly instead.
			if(toggles[0].isOn)
			{
				GetHttpMsgs();
			}
			else
			{
				toggles[0].isOn = true;
			}
		}
		else
		{
			toggles[0].isOn = false;
			if(toggles[1].isOn)
			{
				GetHttpMsgs();
			}
			else
			{
				toggles[1].isOn = true;
			}
		}
	}
	
	/// <summary>
	/// Resets both page counters to 2 and empties both caches, creating them on first use. It then
	/// redraws so rows from the previous category disappear.
	/// </summary>
	private void Clear()
	{
		PNs = new int[]{2, 2};
		if(listDatas[0] == null) { listDatas[0] = new ARWordsListMsg();}
		if(listDatas[1] == null) { listDatas[1] = new ARWordsListMsg();}
		listDatas[0].Clear();
		listDatas[1].Clear();
		scrollViewRefresh();
		
	}
	
	protected override void _Close_()
	{
		
	}
	
	public static int testCount = 0;
	
	private void ReceiveMessage(string str)
	{
		if(videoPlayRequestMsg.data.questions != null && videoPlayRequestMsg.data.questions.Count > 0)
		{
			UIManager.OpenUI("UIVideoTest", new System.Object[]{ videoPlayRequestMsg });
		}
	}
	
	/// <summary>
	/// itemIndex is the column within a row and realIndex is the row, so the list index is
	/// itemIndex + realIndex * 3. For example, column 1 of row 2 is entry 7.
	/// </summary>
	private void OnItemClicked(int itemIndex, int realIndex)
	{
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
		
		int currIndex = itemIndex + realIndex * 3;
		ARWordsListMsg.DataItem _dateitem = currData.data.list[currIndex];
		// Only entries that are not yet played and have a positive coin price need payment;
		// everything else plays at once. With too few coins, the dialog offers to open the charge
		// screen instead.
		if(_dateitem.is_play != "1" && _dateitem.psy_coin > 0)
		{
			if(UserInfo.Balance < _dateitem.psy_coin)
			{
				//龙币不足
				MessageBox.ShowConfirmCancelEx("您没有足够的龙币",string.Empty,null,
				                               (System.Object[] ps)=>{
					UIManager.OpenUI("UICharge",null);
				},
				                               null,
				                               "充值",
				                               "取消");
			}
			else
			{
				MessageBox.ShowConfirmCancel(string.Format("{0}龙币，确认购买？",_dateitem.psy_coin),string.Empty, null,
				                             (System.Object[] ps)=>{
					RealPlay(itemIndex,realIndex);
				},null);
			}
		}
		else
		{
			RealPlay(itemIndex,realIndex);
		}
	}
	
	/// <summary>
	/// Requests the entry by id. On success it records a check for that id under UIARWordList and
	/// deducts the price from the local balance only on the first play. It then redraws and opens
	/// ARWordModule with the returned model and image URLs.
	/// </summary>
	private void RealPlay(int itemIndex, int realIndex)
	{
		int currIndex = itemIndex + realIndex * 3;
		ARWordsListMsg.DataItem _dateitem = currData.data.list[currIndex];
		videoPlayRequestMsg.status = 1;
		LoadingPanel.Show(gameObject.name,true);
		
		HttpTask H = new HttpTask("/api/0/arw/app/get", delegate(string text, bool succ) {
			LoadingPanel.Show(gameObject.name,false);
			if(succ)
			{
				ARWordsPlayRequestMsg msg = JsonUtility.FromJson<ARWordsPlayRequestMsg>(text);
				if(msg.status == 0 )
				{
					UIDataMgr.SetCheck(_dateitem.id,"UIARWordList",1);
					//角标处理
					if(_dateitem.is_play != "1")
					{
						_dateitem.is_play = "1";
						UserInfo.Balance -= _dateitem.psy_coin;
						UpdateGold(UserInfo.Gold+ "");
					}
					scrollViewRefresh();
					UIManager.OpenUI("ARWordModule", new string[]{  msg.data.arword_url,msg.data.image_url  });
				}	
			}
			else
			{
				MessageBox.ShowOnlyText( text);
			}
		});
		H.AddValue("ar_id", currData.data.list[currIndex].id);
		HttpMgr.AddTask(H);
	}
	
	
	/// <summary>
	/// Runs once the scroll view has created its pooled items. The redraw here covers data that
	/// arrived earlier, because scrollViewRefresh skips Refresh until IsInitialized is true.
	/// </summary>
	private void OnInitialized()
	{
		for(int i = 0; i < scrollView.Items.Length; i++)
		{
			UIARWordsListItem item = (UIARWordsListItem)scrollView.Items[i];
			item.onItemClicked = OnItemClicked;
		}
		
		scrollViewRefresh();
	}
	
	//每次滑动修改每一项的值
	public void OnUpdateItem(ScrollViewLoopUseItemBase _item)
	{
		UIARWordsListItem item = (UIARWordsListItem)_item;
		if( item !=null)
		{
			// Row RealIndex covers entries from RealIndex*3 through up to three more, clamped to
			// the list length. Example: with 7 entries, row 2 gets only entry 6, so all five
			// arrays have length 1 and the item hides its other cells.
			int iMinNum = _item.RealIndex * lineCount;
			int iMaxNum = iMinNum + lineCount;
			iMaxNum = iMaxNum >currData.data.list.Count ? currData.data.list.Count : iMaxNum;
			
			string[] imgs	= new string[iMaxNum - iMinNum];
			string[] names	= new string[iMaxNum - iMinNum];
			bool[] isnews	= new bool[iMaxNum - iMinNum];
			bool[] isplays	= new bool[iMaxNum - iMinNum];
			int[] psy_coins = new int[iMaxNum - iMinNum];
			
			for(int i = iMinNum; i < iMaxNum; i++)
			{
				imgs[i - iMinNum]		= currData.data.list[i].image_url;
				names[i - iMinNum]		= currData.data.list[i].arword_name;
				isnews[i - iMinNum]		= UIDataMgr.IsCheck(currData.data.list[i].id,"UIARWordList");
				isplays[i - iMinNum]	= currData.data.list[i].is_play == "1";
				psy_coins[i - iMinNum]	= currData.data.list[i].psy_coin;
			}
			item.UpdateItem(imgs,names,isnews,isplays,psy_coins);
		}
	}
	
	
	/// <summary>
	/// idx 0 opens the search screen and idx 1 the recommendation screen, both for the current
	/// category. Other values only play the sound.
	/// </summary>
	public void OnClickBTN(int idx)
	{
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
		if(idx == 0)
		{
			//搜索
			UIManager.OpenUI("UICommonSearchList", new System.Object[]{ CommonSearchType.ARWord,"/api/0/arw/list",cid });
		}
		else if(idx == 1)
		{
			//推荐
			UIManager.OpenUI("UIRecommendList", new System.Object[]{ CommonSearchType.ARWord,"/api/0/arw/bp/rec_select",cid });
		}
	}
	
	
	/// <summary>
	/// Fetches page 1 of the current tab. While the user is not logged in, it reschedules itself by
	/// name one second later instead of sending. The tab is read when the request is built, so the
	/// response is filed under that tab.
	/// </summary>
	private void GetHttpMsgs()
	{
		string WordsListUrl = getCurrUrl();
		int tab = getCurrToggle();
		
		if(!UserInfo.IsLogin)
		{
			Invoke("GetHttpMsgs",1.0f);
			return;
		}
		LoadingPanel.Show(gameObject.name,true);
		
		HttpTask H = new HttpTask(WordsListUrl, delegate(string text, bool succ) {
			LoadingPanel.Show(gameObject.name,false);
			if(succ)
			{
				ARWordsListMsg msg = JsonUtility.FromJson<ARWordsListMsg>(text);
				if(msg.status == 0)
				{
					listDatas[tab].Add(msg);
					UpdateGold(msg.data.pay_balance);
					scrollViewRefresh();
				}
			}
			else
			{
				MessageBox.ShowOnlyText( text);
			}
		});
		
		H.AddValue("cat_id", cid);
		H.AddValue("pn", "1");
		
		HttpMgr.AddTask(H);
	}
	
	/// <summary>
	/// Points currData at the selected tab's cache and sizes the scroll view in rows; with no tab
	/// on, nothing changes. Example: 7 entries give CeilToInt(7/3.0) = 3 rows.
	/// </summary>
	private void scrollViewRefresh()
	{
		int tab = getCurrToggle();
		if(tab <0 || tab >= 2)
			return;
		currData = listDatas[tab];
		
		if(scrollView!=null && scrollView.IsInitialized)
		{
			scrollView.Refresh((Mathf.CeilToInt(currData.data.list.Count/3.0f)));
		}
	}
	
	/// <summary>
	/// Stores the server-reported balance string in UserInfo.Gold.
	/// </summary>
	private void UpdateGold(string _gold)
	{
		UserInfo.Gold = _gold;
	}
	
	
	public void OnCharge()
	{
		UIManager.OpenUI("UICharge", null);
	}
}
