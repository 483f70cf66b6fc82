/*
 * Pause menu: ShowPanel freezes time, blocks input, disables the joystick and pauses monsters,
 * saving the old time scale, and HidePanel restores them. Start finds the buttons by path and
 * hooks their clicks and the stage-selection event, which OnDestroy unhooks. Back closes the
 * lazily created show panel if it is open and otherwise resumes; Home loads the main scene; the
 * other buttons open SDK leaderboards or achievements and report the click.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using galvaTra.Audio;

/// <summary>
/// 暂停菜单类
/// </summary>
public class PanelPause : MonoBehaviour 
{
	private GameObject m_BtnBack;
	private GameObject m_BtnHome;
	private GameObject m_BtnShow;
	private GameObject m_BtnLeaderboards;
	private GameObject m_BtnAchievements;

	private Transform m_trans;

	/// <summary>
	/// Time scale saved by ShowPanel and written back by HidePanel and OnClickHome.
	/// </summary>
	private float m_fTimeScaleBK;
	private SetImageStageLan m_comTitle;

	/// <summary>
	/// Set through SetRender; ShowPanel and HidePanel toggle it, so it must be assigned before
	/// either of them runs.
	/// </summary>
	private GameObject m_objRender;

	private GameObject m_objPanelPos;
	private RectTransform m_transPanelShow;	// 第一次进入显示

	void Start () 
	{
		m_trans = transform;
		m_BtnBack = m_trans.Find( "Btn/Btn_Back" ).gameObject;
		m_BtnHome = m_trans.Find( "Btn/Btn_Home" ).gameObject;
		m_BtnShow = m_trans.Find( "Btn/Btn_Show" ).gameObject;
		m_BtnLeaderboards = m_trans.Find( "Btn/Btn_Leaderboards" ).gameObject;
		m_BtnAchievements = m_trans.Find( "Btn/Btn_Achievements" ).gameObject;
		m_BtnLeaderboards.SetActive( true );
		m_BtnAchievements.SetActive( true );


		m_objPanelPos = m_trans.Find( "PanelPos" ).gameObject;
		m_comTitle = m_trans.Find( "Stage_Title" ).GetComponent<SetImageStageLan>();
		EventTriggerListener.Get( m_BtnBack ).onClick += OnClickBack;
		EventTriggerListener.Get( m_BtnHome ).onClick += OnClickHome;
		EventTriggerListener.Get( m_BtnShow ).onClick += OnClickShow;
		EventTriggerListener.Get( m_BtnLeaderboards ).onClick += OnClickLeaderboards;
		EventTriggerListener.Get( m_BtnAchievements ).onClick += OnClickAchievements;
        // SliderControl's event is static, so this subscription outlives the panel unless
        // OnDestroy removes it.
        SliderControl.OnNotifySelectStage += OnNotifySelectStage;
		// Shows the current stage's title at once instead of waiting for the next selection.
		OnNotifySelectStage( PlayerDataMgr.GetInstance().CurStageId );
	}


	void OnDestroy () {
		EventTriggerListener.Get( m_BtnBack ).onClick -= OnClickBack;
		EventTriggerListener.Get( m_BtnHome ).onClick -= OnClickHome;
		EventTriggerListener.Get( m_BtnShow ).onClick -= OnClickShow;
		EventTriggerListener.Get( m_BtnLeaderboards ).onClick -= OnClickLeaderboards;
		EventTriggerListener.Get( m_BtnAchievements ).onClick -= OnClickAchievements;
        SliderControl.OnNotifySelectStage -= OnNotifySelectStage;
	}

	public void ShowPanel()
	{
		// The active check keeps a second call from saving 0 over the real time scale.
		if( gameObject.activeSelf == false ) {
			PlayerDataMgr.GetInstance().ForbitOperate = true;
			m_fTimeScaleBK = Time.timeScale;
			Time.timeScale = 0.0f;
			gameObject.SetActive( true );
			m_objRender.SetActive( true );
			PlayerDataMgr.GetInstance().m_mainJoystick.enable = false;
			PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().PauseMonster();
		}
	}

	public void SetRender( GameObject objRender )
	{
		m_objRender = objRender;
	}

	public void HidePanel()
	{
		// If the panel was opened while time was already 0, operations stay forbidden after
		// hiding.
		if( m_fTimeScaleBK != 0.0f )
			PlayerDataMgr.GetInstance().ForbitOperate = false;
		Time.timeScale = m_fTimeScaleBK;
		gameObject.SetActive( false );
		m_objRender.SetActive( false );
		PlayerDataMgr.GetInstance().m_mainJoystick.enable = true;
		PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().ResumeMonster();
	}

	// 返回游戏
	void OnClickBack( Object obj )
	{
		// Back first closes the show panel and brings the four buttons back; only when that panel
		// is closed or was never made does it resume the game.
		if( m_transPanelShow != null && m_transPanelShow.gameObject.activeSelf == true ) {
			m_transPanelShow.gameObject.SetActive( false );
			m_BtnHome.SetActive( true );
			m_BtnShow.SetActive( true );
			m_BtnLeaderboards.SetActive( true );
			m_BtnAchievements.SetActive( true );	
		}
		else {
			AudioController.GetInstance().PlayEffect( (int)eAudioEffectDefine.UI_CHANGE_PANEL );
			HidePanel();
		}
	}

	// 排名
	void OnClickLeaderboards( Object obj )
	{
		if( ThirdPtfMgr.Instance != null )
			ThirdPtfMgr.Instance.ShowLeaderboards();
		AchievementDataMgr.GetInstance().CheckClickState( AchievementDataMgr.eClickType.E_CLICK_LEADERBORADS );
	}

	// 成就
	void OnClickAchievements( Object obj )
	{
		if( ThirdPtfMgr.Instance != null )
			ThirdPtfMgr.Instance.ShowAchievements();
		AchievementDataMgr.GetInstance().CheckClickState( AchievementDataMgr.eClickType.E_CLICK_ACHIEVEMENTS );
	}

	// 主场景
	void OnClickHome( Object obj )
	{
		AudioController.GetInstance().StopAll();
		AudioController.GetInstance().PlayEffect( (int)eAudioEffectDefine.UI_CHANGE_PANEL );
		Time.timeScale = m_fTimeScaleBK;
		SceneManager.LoadScene( GlobalDefine.LEVEL_MAIN );
	}

	// 显示, 同首页展示
	void OnClickShow( Object obj )
	{
		// The show panel is made once from the Resources prefab, parented under PanelPos with zero
		// offset, zero size delta and unit scale, and reused after that; the ZZR click is reported
		// only on this first creation.
		if( m_transPanelShow == null ) {
			Object prb = Resources.Load("prefab/ui/PanelShow");
			GameObject obj1 = Instantiate(prb) as GameObject;
			m_transPanelShow = obj1.GetComponent<RectTransform>();
			m_transPanelShow.SetParent( m_objPanelPos.transform );
			m_transPanelShow.localPosition = new Vector3( 0f, 0f, 0f );
			m_transPanelShow.sizeDelta = new Vector2(0f, 0f);
			m_transPanelShow.localScale = new Vector3( 1f, 1f, 1f );
            if ( LocalMgr.GetInstance().IsChinese == false ) {
			    m_transPanelShow.Find( "Tex" ).gameObject.SetActive( false );
			    m_transPanelShow.Find( "Tex_En" ).gameObject.SetActive( true );
            }
			AchievementDataMgr.GetInstance().CheckClickState( AchievementDataMgr.eClickType.E_CLICK_ZZR );
		}

		// While it is shown the other buttons are hidden, and OnClickBack is what reverses this.
		m_transPanelShow.gameObject.SetActive( true );
		m_BtnHome.SetActive( false );
		m_BtnShow.SetActive( false );
		m_BtnLeaderboards.SetActive( false );
		m_BtnAchievements.SetActive( false );
	}

    void OnNotifySelectStage( int nStageId )
    {
        m_comTitle.SetStage( nStageId );
    }

}
