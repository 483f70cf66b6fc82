/*
 * Bridges the game to a platform SDK through ThirdPtf. It forwards init, login, purchase,
 * leaderboard and achievement requests, and receives results through public string-taking
 * callbacks that set its flags and raise its delegates. Game events subscribed in Start are turned
 * into achievement commits. Purchases become gold, a capped running total saved in PlayerPrefs, a
 * rich leaderboard score and an HTTP post of the gold count. Leaderboard and achievement calls
 * need SDKInitFinished and then SDKLoginIn to have run first; otherwise they open the login view,
 * which itself only logs while init has not finished.
 */
using selneRo.Script.Battle;
using selneRo.Script.Battle.Guide;
using UnityEngine;
using UnityEngine.UI;

//各平台对接
public class ThirdPtfMgr : MonoBehaviour {
	public delegate void NotifyHandler(string text);
	public delegate void NotifyPayHandler(bool bSuc);

	public NotifyHandler OnSDKInitFinished;		//回调初始化完毕
	public NotifyHandler OnSDKLoginIn;			//回调登录完成
	public NotifyHandler OnSDKLoginOut;			//会调注销成功
	public NotifyPayHandler OnSDKPurchaseFinished;		//回调支付完毕
	public NotifyHandler OnWxSDKShareFinished;			//微信分享完成

	//成就
	public enum eAchievementsType{
		eAchievementsType_1 = 0,
		eAchievementsType_2,
		eAchievementsType_3,
		eAchievementsType_4,
		eAchievementsType_5,
		eAchievementsType_6,
		eAchievementsType_7,
		eAchievementsType_8,
		eAchievementsType_9,
		eAchievementsType_10,
		eAchievementsType_11,
	}

	//排行榜 
	public enum eLeaderboardsType{
		eLeaderboardsType_RICH = 0,
		eLeaderboardsType_MONSTER_KILL,
		eLeaderboardsType_PROGRESSION,
		eLeaderboardsType_FINALEVEL_CLEAR,
	}

	private const string m_strDataDiedKey = "player_died_num";

	private bool _isInit = false;			//是否初始化完成
	private bool _isSDKLoginIn = false;		//是否登录成功

	//IOS 专用
	private enum eToolBarPlace {
		eToolBarAtTopLeft   = 1,
		eToolBarAtTopRight  = 2,
		eToolBarAtMiddleLeft  = 3,
		eToolBarAtMiddleRight  = 4,
		eToolBarAtBottomLeft  = 5,
		eToolBarAtBottomRight  = 6,
	}

	public static ThirdPtfMgr Instance;
	public string m_strUid = "111";
	public string m_strChannelId = "100";
	private const string strKeyRich = "Data_Key_Rich";

	private int m_nCurSelBuyIdx = -1;
	private int m_nDiedNum = 0;

	/// <summary>
	/// Keeps a single instance across scenes: a later copy destroys its own GameObject before it
	/// can replace Instance.
	/// </summary>
	private void Awake (){
		if (Instance != null) {
			DestroyImmediate (this.gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad (this.gameObject);
	}

	private void Start (){
		// The channel id sent by httpSaveGoldNum is set here, overriding the field's initial
		// value.
		m_strChannelId = "200";
		GuideMgr.OnNotifyGuideEnd += OnNotifyGuideEnd;
		AchievementDataMgr.OnNotifyClickEnd += OnNotifyClickEnd;
		AchievementDataMgr.OnNotifyUseSkillEnd += OnNotifyUseSKillEnd;
		BossSnake.OnNotifyBossDiedStart 	+= OnNotifyBossDiedStart;
		BossLeopard.OnNotifyBossDiedStart 	+= OnNotifyBossDiedStart;
		BossRhino.OnNotifyBossDiedStart 	+= OnNotifyBossDiedStart;
		BossHunshi.OnNotifyBossDiedStart 	+= OnNotifyBossDiedStart;
		PlayerDataMgr.OnNotifyMaxBody 	+= OnNotifyMaxBody;
		PlayerController.OnNotifyDiedStart	+= OnNotifyDiedStart;
	
		// Restores the death count so progress toward the 99-death achievement carries over
		// between sessions.
		m_nDiedNum = PlayerPrefs.GetInt (m_strDataDiedKey, 0);
	}

	#region sdk api
	//初始化渠道sdk
	public void SDKInit(){
		ThirdPtf.SDKInit ();
	}
	//显示登录界面
	public void ShowLoginView(){
		if (_isInit) {
			ThirdPtf.ShowLoginView ();
		} else {
			Debug.Log("ShowLoginView error not init");
		}
	}

	public bool IsInit{
		get{ return _isInit; }
	}

	public bool IsSDKLoginIn{
		get{ return _isSDKLoginIn;}
		set{ _isSDKLoginIn = value;}
	}
	//购买
	public void Purchase(int nIdx){
		// Only one purchase can be pending. The index stays set until purchaseFinished resets it
		// to -1, and further calls are ignored until then.
		if (m_nCurSelBuyIdx != -1) {
			return;
		}
		m_nCurSelBuyIdx = nIdx;
		ThirdPtf.Purchase (""+GlobalDefine.ARR_IOS_PRODUCT_ID[nIdx]);
	}
	//显示排行榜
	public void ShowLeaderboards(){
		// Without a login the request is not queued: the login view is shown and the call is
		// dropped, as in the commit methods below.
		if (!_isSDKLoginIn) {
			ShowLoginView ();
			return;
		}
		ThirdPtf.ShowLeaderboards ();
	}
	//提交成绩
	public void CommitLeaderboards(eLeaderboardsType eType ,long score){
		Debug.Log ("CommitLeaderboards:" + eType + "," + score);
		if (!_isSDKLoginIn) {
			ShowLoginView ();
			return;
		}
		ThirdPtf.CommitLeaderboards ((int)eType, score);
	}
	//显示成就
	public void ShowAchievements(){
		if (!_isSDKLoginIn) {
			ShowLoginView ();
			return;
		}
		ThirdPtf.ShowAchievements ();
	}

	//提交成就
	public void CommitAchievements(eAchievementsType eType){

		Debug.Log ("CommitAchievements:" + eType);
		if (!_isSDKLoginIn) {
			ShowLoginView ();
			return;
		}
		ThirdPtf.CommitAchievements ((int)eType );
	}
	#endregion

	//sdk初始化完毕
	public void SDKInitFinished(string param){
		// Must have run before ShowLoginView does anything; subscribers receive null rather than
		// param.
		_isInit = true;
		if (OnSDKInitFinished != null) {
			OnSDKInitFinished (null);
		}
	}
	//sdk登录成功
	public void SDKLoginIn(string param){
		if (param != null) {
			_isSDKLoginIn = true;
			int nIdx = param.IndexOf ( ',' );
			// The uid is the text before the first comma, e.g. "abc,xyz" gives "abc".
			m_strUid = param.Substring (0, nIdx);
			if (OnSDKLoginIn != null) {
				OnSDKLoginIn (null);
			}
		}
	}
	//sdk支付完成
	public void SDKPurchaseFinished(string param){
		if (OnSDKPurchaseFinished != null) {
			bool bSuc = false;
			//成功
			if(param.Equals("0")){
				bSuc = true;
			}

			purchaseFinished(bSuc);

			OnSDKPurchaseFinished(bSuc);
		}
	}

	//支付完成
	private void purchaseFinished(bool bSuc){
		int nRich = PlayerPrefs.GetInt (strKeyRich, 0);
		//支付成功
		if (bSuc) {
			// Indexes 0 to 3 add 2, 15, 40 or 100 gold to both the player and the stored total.
			// Any other index adds nothing but still saves and submits the total.
			switch (m_nCurSelBuyIdx) {
			case 0:
				PlayerDataMgr.GetInstance ().GoldNum += 2;
				nRich += 2;
				break;
			case 1:
				PlayerDataMgr.GetInstance ().GoldNum += 15;
				nRich += 15;
				break;
			case 2:
				PlayerDataMgr.GetInstance ().GoldNum += 40;
				nRich += 40;
				break;
			case 3:
				PlayerDataMgr.GetInstance ().GoldNum += 100;
				nRich += 100;
				break;
			default:
				break;
			}
			// Caps the running total, e.g. a stored 99990 plus 15 gives 100005, which is saved as
			// 99999.
			if (nRich > 99999) {
				nRich = 99999;
			}
			PlayerPrefs.SetInt (strKeyRich, nRich);
			Instance.CommitLeaderboards (eLeaderboardsType.eLeaderboardsType_RICH, nRich);
		}
		// Runs whether or not the purchase succeeded, so Purchase is reopened and the current gold
		// is posted either way.
		m_nCurSelBuyIdx = -1;
		httpSaveGoldNum (PlayerDataMgr.GetInstance ().GoldNum);
	}

	//保存金币
	private void httpSaveGoldNum(int nValue){
		if (Instance == null) {
			return;
		}
		//数据服务器
		string strURL = GlobalDefine.DATA_URL + "item_count/";
		// Pipe-joined fields: uid, channel id, 1, the gold value and 0.
		string param = Instance.m_strUid+"|"+Instance.m_strChannelId+"|"+1+"|"+nValue+"|"+0;
		HttpMgr.HttpPost (strURL, param);
	}
	//新手指导结束
	private void OnNotifyGuideEnd (){
		CommitAchievements (eAchievementsType.eAchievementsType_1);
	}
	//达成成就
	private void OnNotifyClickEnd (){
		CommitAchievements (eAchievementsType.eAchievementsType_2);
	}
	//达成成就
	private void OnNotifyUseSKillEnd (){
		CommitAchievements (eAchievementsType.eAchievementsType_4);
	}
	//boss死亡
	private void OnNotifyBossDiedStart (int nValue){
		// Boss kills after a rebirth earn no achievement; the boss values 15, 14, 7 and 41 map to
		// achievements 5 to 8.
		if (PlayerDataMgr.GetInstance().m_bHasReborn) {
			return;
		}
		switch (nValue) {
		case 15:
			CommitAchievements (eAchievementsType.eAchievementsType_5);
			break;
		case 14:
			CommitAchievements (eAchievementsType.eAchievementsType_6);
			break;
		case 7:
			CommitAchievements (eAchievementsType.eAchievementsType_7);
			break;
		case 41:
			CommitAchievements (eAchievementsType.eAchievementsType_8);
			break;
		}
	}
	//一阶段满体型
	private void OnNotifyMaxBody (){
		CommitAchievements (eAchievementsType.eAchievementsType_10);
	}

	private void OnNotifyDiedStart (){
		// Counting stops at 99, so the achievement below is committed only on the death that
		// reaches exactly 99.
		if (m_nDiedNum < 99) {
			m_nDiedNum++;
			PlayerPrefs.SetInt (m_strDataDiedKey, m_nDiedNum);
			if (m_nDiedNum == 99) {
				CommitAchievements (eAchievementsType.eAchievementsType_11);
			}
		}
	}
}
