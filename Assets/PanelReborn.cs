/*
 * Revive panel showing the player's gold as a three-digit sprite counter or a max sign. On stage 1
 * it shows a free badge instead and never updates the counter. The count is refreshed on enable,
 * at Start, one frame after an SDK purchase finishes, and before ShowRebornAnim plays the cost
 * animation and then calls its callback.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// 复活显示菜单
/// </summary>
public class PanelReborn : MonoBehaviour 
{
	private Transform m_trans;
	private GameObject m_objNum;
	private GameObject m_objMax;
	private GameObject m_objFree;
	private Animator m_animCost;

	void Start () 
	{
		m_trans = transform;
		m_objNum = m_trans.Find( "Btn_Ads/Button/num" ).gameObject;
		m_objMax = m_trans.Find( "Btn_Ads/Button/max" ).gameObject;
		m_animCost = m_trans.Find( "Btn_Ads" ).GetComponent<Animator>();
		if( PlayerDataMgr.GetInstance().CurStageId == 1 ) {
			if( LocalMgr.GetInstance().IsChinese )
				m_objFree = m_trans.Find( "Btn_Ads/Button/Img_Free" ).gameObject;
			else
				m_objFree = m_trans.Find( "Btn_Ads/Button/Img_Free_En" ).gameObject;
			m_objFree.SetActive( true );
		}

		// 因为是运行时加载的图片，所以不会产生引用
		Sprite sp = null;
		// 这个是单一的描述外框
		Transform transTitleRoot = m_trans.Find( "Title/Text/Img" );
		// The title sprite is chosen by language; the English one also gets a wider size.
		if( LocalMgr.GetInstance().IsChinese == true ) {
			sp = Resources.Load("sprite/ui/word", typeof(Sprite)) as Sprite;
		}
		else {
			sp = Resources.Load("sprite/ui/word_en", typeof(Sprite)) as Sprite;
			transTitleRoot.GetComponent<RectTransform>().sizeDelta = new Vector2( 623, 93 );
		}
		transTitleRoot.GetComponent<Image>().sprite = sp;
		m_trans.Find( "Btn_Ads2" ).gameObject.SetActive( true );
		setOwnerNum();

		if( ThirdPtfMgr.Instance != null )
			ThirdPtfMgr.Instance.OnSDKPurchaseFinished += OnSDKPurchaseFinished;
	}

	void OnDestroy()
	{
		if( ThirdPtfMgr.Instance != null )
			ThirdPtfMgr.Instance.OnSDKPurchaseFinished -= OnSDKPurchaseFinished;
	}

	IEnumerator delaySetNum()
	{
		yield return null;
		setOwnerNum();
	}

	void OnSDKPurchaseFinished( bool bSuc )
	{
		// StartCoroutine fails on an inactive object, so a purchase made while hidden is left to
		// OnEnable.
		if( gameObject.activeSelf == true )
			StartCoroutine( "delaySetNum" );
	}

	/// <summary>
	/// OnEnable can run before Start, which is why setOwnerNum finds its own references when they
	/// are null.
	/// </summary>
	void OnEnable()
	{
		setOwnerNum();
	}

	/// <summary>
	/// 设置组的数字
	/// </summary>
	void setGroupNum( int nValue, GameObject objGroup )
	{
		// Splits 0 to 999 into digits: 57 gives 0, 5, 7, so slot 3 is hidden, 2 shows 5 and 1
		// shows 7; 305 shows 3, 0, 5 because a zero tens digit is hidden only when hundreds is
		// also 0; 7 shows only slot 1.
		int nHundreds = nValue / 100;
		int nTen = nValue % 100 / 10;
		int nUnits = nValue % 10;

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
		// Each digit loads its own SZ_ sprite from Resources.
		trans.GetComponent<Image>().sprite = (Sprite)Resources.Load( "sprite/gold_num/SZ_" + nValue, typeof( Sprite ) );
	}

	void setOwnerNum()
	{
		if( PlayerDataMgr.GetInstance().CurStageId == 1 )
			return;

		// 因为这里是延时调用，该函数运行时不知道窗口是否已经脱离有效
		if( m_trans == null )
			m_trans = transform;
		if( m_objNum == null )
			m_objNum = m_trans.Find( "Btn_Ads/Button/num" ).gameObject;
		if( m_objMax == null )
			m_objMax = m_trans.Find( "Btn_Ads/Button/max" ).gameObject;

		int nNum = PlayerDataMgr.GetInstance().GoldNum;
		
		// 999个限制
		if( nNum > 999 || PlayerDataMgr.GetInstance().CurStageId == 1 ) {
			m_objNum.SetActive( false );
			m_objMax.SetActive( true );
		}
		else {
			m_objNum.SetActive( true );
			m_objMax.SetActive( false );
			setGroupNum( nNum, m_objNum );
		}
	}

	/// <summary>
	/// 播放扣除金币的动画, 并检查动画是否结束
	/// </summary>
    IEnumerator checkAnimEnd( System.Action action )
	{
		setOwnerNum();
		m_animCost.enabled = true;
		m_animCost.Play( "CostGold", 0, 0 );
		m_animCost.Update( 0.0f );
		AnimatorStateInfo stateInfo;
		// The state is read before each yield, so the loop ends on the frame after the sampled
		// clip reaches 1.
		do {
			stateInfo = m_animCost.GetCurrentAnimatorStateInfo( 0 );
			yield return null;
		} while( stateInfo.normalizedTime < 1.0f );

		// The callback runs before the revive button is clickable again and before the Animator is
		// turned off.
		action();

		// 恢复点击事件
		m_trans.Find( "Btn_Ads/Button" ).GetComponent<Button>().enabled = true;
		m_animCost.enabled = false;
	}


	/// <summary>
	/// 播放复活，需要金币减少的动画效果
	/// </summary>
	public void ShowRebornAnim( System.Action action )
	{
        StartCoroutine( "checkAnimEnd", action );
	}
}
