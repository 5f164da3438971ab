/*
 * Shows the user's gold on a panel that can be re-parented under any UI and is resized every frame
 * to fit the amount. The static Bind2UI and UpdateSaleType calls go through the instance
 * registered in Start and do nothing before that.
 */
using UnityEngine;
using UnityEngine.UI;

public class FastChargePnl : MonoBehaviour {
	static FastChargePnl Self = null;
	const float MinW = 250f;
	
	public Text txtGold;
	public GameObject btnCharge;
	public GameObject saleObj;

	RectTransform rtBG;

	RectTransform RTBG{
		get{
			if( rtBG == null ){
				rtBG = this.transform.GetComponent<RectTransform>();
			}
			return rtBG;
		}
	}

	// Use this for initialization
	void Start () {
		Self = this;
		this.saleObj.SetActive( false );
	}
	
	// Update is called once per frame
	void Update () {
		this.txtGold.text = UserInfo.Gold.ToString();
		// Width is the text width plus 130, floored at MinW. For example, text 80 wide gives 250,
		// and text 200 wide gives 330.
		float w = this.txtGold.preferredWidth + 130f;
		if( w < MinW ){ w = MinW; }
		this.RTBG.sizeDelta = new Vector2( w , this.RTBG.sizeDelta.y );

	}

	public void OnCharge(){
		LocalAudioPlayer.PlayEFT((int)AudioLibary.EFT.Button);
		UIManager.OpenUI("UICharge", null);
	}


	void _Bind2UI( UIBase _ui , Vector2 pos2d ,bool showChargebtn ){
		if( _ui != null ){
			// Passing false keeps local layout values, so the next line's anchoredPosition is
			// relative to the new parent.
			this.transform.SetParent( _ui.transform , false );
			this.RTBG.anchoredPosition = pos2d;
			this.gameObject.SetActive( true );
			this.btnCharge.SetActive( showChargebtn );
		}
	}

	public static void Bind2UI( UIBase _ui , Vector2 pos2d ,bool showChargebtn = true ){
		if( Self != null ){
			Self._Bind2UI( _ui , pos2d ,showChargebtn );
		}
	}


	void _UpdateSaleType(){
		// The sale marker shows for any nonzero sale type.
		this.saleObj.SetActive ( UIMain.chargeSaleType != 0);
	}

	public static void UpdateSaleType(){
		if (Self != null) {
			Self._UpdateSaleType();
		}
	}
}
