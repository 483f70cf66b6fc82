/*
 * Shop panel: Start fills in the four items' prices and language-specific name sprites and listens
 * for SDK purchase results. ShowPanel pauses time and input and shows the player's gold as a digit
 * counter or max sign; HidePanel restores both. OnClickGoods turns the clicked item into a
 * zero-based product index and walks the SDK through init, login and purchase.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PanelShop : MonoBehaviour
{
	private Transform m_trans;
	private float m_fTimeScaleBK;
    private GameObject m_objNum;
    private GameObject m_objMax;

	// Use this for initialization
	void Start () {
		m_trans = transform;
        m_objNum = m_trans.Find( "Owner/num" ).gameObject;
        m_objMax = m_trans.Find( "Owner/max" ).gameObject;
		if( ThirdPtfMgr.Instance != null )
			ThirdPtfMgr.Instance.OnSDKPurchaseFinished += OnSDKPurchaseFinished;
		setItemPrice();
		setItemTitle();
	}

	void setItemTitle()
	{
		Sprite sp = null;
		string szRoot = "sprite/ui/WZ_";
		// Items item1 to item4 use WZ_0 plus the number in Chinese and WZ_1 plus the number
		// otherwise, with a resized rect for the latter.
		for( int i = 0; i < 4; i++ ) {
			GameObject objImg = m_trans.Find( "goods/item" + (i + 1) + "/name" ).gameObject;
			if( LocalMgr.GetInstance().IsChinese )
				sp = Resources.Load( szRoot + "0" + (i + 1), typeof(Sprite) ) as Sprite;
			else {
				sp = Resources.Load( szRoot + "1" + (i + 1), typeof(Sprite) ) as Sprite;
				// 要修改下大小
				objImg.GetComponent<RectTransform>().sizeDelta = new Vector2( 154, 23 );
			}
			objImg.GetComponent<Image>().sprite = sp;
		}
	}

	void OnDestroy()
	{
		if( ThirdPtfMgr.Instance != null )
			ThirdPtfMgr.Instance.OnSDKPurchaseFinished -= OnSDKPurchaseFinished;
	}

	void OnSDKPurchaseFinished( bool bSuc )
	{
		if( bSuc == true )
			setOwnerNum();
	}

	void setItemPrice()
	{
		string szUnit = LocalMgr.GetInstance().IsRmb ? "¥" : "$";
		// Price index i matches item i+1, the same zero-based index OnClickGoods passes to
		// Purchase.
		for( int i = 0; i < 4; i++ )
			m_trans.Find( "goods/item" + (i + 1) + "/price" ).GetComponent<Text>().text = szUnit + GlobalDefine.F_ARR_GOODS_PRICE_IOS[i];
	}

	void setGroupNum( int nValue, GameObject objGroup )
	{
		int nHundreds = nValue / 100;
		int nTen = nValue % 100 / 10;
		int nUnits = nValue % 10;

		// Slots 4 and 5 are hidden when present, leaving at most three digits; the rest follows
		// the same rule as the revive panel, e.g. 40 shows 4 and 0 in slots 2 and 1.
		Transform trans = objGroup.transform.Find( "4" );
        if ( trans != null )
    		trans.gameObject.SetActive( false );
		trans = objGroup.transform.Find( "5" );
        if ( trans != null )
    		trans.gameObject.SetActive( false );

		if( nHundreds == 0 )
			objGroup.transform.Find( "3" ).gameObject.SetActive( false );
		else
			setNum( objGroup.transform.Find( "3" ), nHundreds );

		if( nTen == 0 && nHundreds == 0 )
			objGroup.transform.Find( "2" ).gameObject.SetActive( false );
		else
			setNum( objGroup.transform.Find( "2" ), nTen );
		
		setNum( objGroup.transform.Find( "1" ), nUnits );
	}

	void setNum( Transform trans, int nValue )
	{
		trans.gameObject.SetActive( true );
		trans.GetComponent<Image>().sprite = (Sprite)Resources.Load( "sprite/gold_num/SZ_" + nValue, typeof( Sprite ) );
	}
	
	void setOwnerNum()
	{
        if( m_trans == null )
            m_trans = transform;
        if( m_objNum == null )
            m_objNum = m_trans.Find( "Owner/num" ).gameObject;
        if( m_objMax == null )
            m_objMax = m_trans.Find( "Owner/max" ).gameObject;

        int nNum = PlayerDataMgr.GetInstance().GoldNum;
		if( nNum > 999 ) {
            // 超过999个显示MAX
            m_objMax.SetActive( true );
            m_objNum.SetActive( false );
        }
		else {
            m_objMax.SetActive( false );
            m_objNum.SetActive( true );
			setGroupNum( nNum, m_objNum );
        }
    }

	public void ShowPanel()
	{
		// The active check stops a repeat call from saving 0 as the time scale to restore.
		if( gameObject.activeSelf == false ) {
			galvaTra.Audio.AudioController.GetInstance().StopMoveSound();
			PlayerDataMgr.GetInstance().ForbitOperate = true;
			m_fTimeScaleBK = Time.timeScale;
			Time.timeScale = 0.0f;
			gameObject.SetActive( true );
			setOwnerNum();
		}
	}

	public void HidePanel( GameObject obj )
	{
		if( gameObject.activeSelf == true ) {
			// If the shop was opened while time was already 0, operations stay forbidden.
			if( m_fTimeScaleBK != 0.0f )
				PlayerDataMgr.GetInstance().ForbitOperate = false;
			gameObject.SetActive( false );
			Time.timeScale = m_fTimeScaleBK;
		}
	}

	public void OnClickReturn()
	{
		HidePanel( null );
	}

	public void OnClickGoods( GameObject obj )
	{
		// With no network a notice is shown, if the tips panel exists, and nothing else happens.
		if( Application.internetReachability == NetworkReachability.NotReachable ) {
			if( PanelWarnTips.GetInstance() != null )
				PanelWarnTips.GetInstance().ShowNotice( PanelWarnTips.eTipsType.E_NET_ERROR );
			return;
		}

		// Drops the first four characters of the parent's name, so item3 gives 3 and buys product
		// 2; a name whose remainder isn't a number makes int.Parse throw.
		string szCurGoods = obj.transform.parent.name.Substring(4);
		int nItemid = int.Parse( szCurGoods );
		// A click that triggers init or login buys nothing; the player must click again once that
		// has finished.
		if( ThirdPtfMgr.Instance.IsInit == false )
			ThirdPtfMgr.Instance.SDKInit();
		else if( ThirdPtfMgr.Instance.IsSDKLoginIn == false )
			ThirdPtfMgr.Instance.ShowLoginView();
		else
			ThirdPtfMgr.Instance.Purchase( nItemid - 1 );
    }
}
