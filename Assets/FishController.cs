/*
 * Drives a swimming enemy's AI on top of MonsterBase. A coroutine started in Start polls every 0.1
 * seconds and chooses between cruising and pursuit, while LateUpdate steers toward the player or
 * checks attacks each frame. Trigger callbacks keep the in-water and in-attack-range flags
 * current. Attack and hit coroutines follow animation progress, then hand back to pursuit or walk
 * by AI type. The AudioSource is enabled only while pursuing and is saved and restored around
 * forbidden-action periods.
 */
using UnityEngine;
using System.Collections;

public class FishController : MonsterBase
{
	/// <summary>
	/// E_PURSUIT returns to pursuit after attacks and hits; E_ATTACK_ONCE cruises away once it has
	/// pursued; E_PASSIVE is skipped by the pursuit check and gets no knockback.
	/// </summary>
	public enum eFishType
	{
		E_ATTACK_ONCE = 0x0,
		E_PURSUIT,
		E_PASSIVE,
	}

	/// <summary>
	/// Set when pursuit starts; nothing in this class clears it, so an attack-once fish stays in
	/// the cruising branch afterwards.
	/// </summary>
	bool						m_bJudgedPursuit = false;
	float						m_fRandomSpace;
	private eFishType			m_eFishType;
	private Transform			m_transIdle;
	private bool m_bInWater = false;
	private bool 				m_bAudioStateBk;
	private bool 				m_bDiedAudio = false;

	public override void Create(Vector3 v3Pos, Vector2 v2Direction)
	{
		if (m_trans == null)
			m_trans = this.transform;
		m_transIdle = m_trans.GetChild(0);
		m_trans.localPosition = v3Pos;
		// Only a positive x direction changes facing: the x scale is negated to mirror the model
		// and the direction becomes right.
		if (v2Direction.x>0)
		{
			m_eDirection = GlobalDefine.eDirection.E_DIRE_R;
			m_trans.localScale = new Vector3 (-m_trans.localScale.x,m_trans.localScale.y,m_trans.localScale.z);
		}
		SetState (RoleBase.eRoleState.E_WALK);
	}

	void OnDestroy(){
		removeListener ();
	}

	public void SetAIType(eFishType eType)
	{
		m_eFishType = eType;
	}
	// play attack animation
	private IEnumerator playAttack()
	{
		m_anim.Play("Attack",0,0.0f);
		// Update(0) advances the animator by zero time, so the state info read next reflects the
		// Attack state just started and not the previous one.
		m_anim.Update(0);
		AnimatorStateInfo state= m_anim.GetCurrentAnimatorStateInfo(0);
		while (state.normalizedTime <0.5f) {
			yield return 0;
			state= m_anim.GetCurrentAnimatorStateInfo(0);
		}
		// Damage lands at the halfway point only if the player body is still in the trigger;
		// setting m_fTimeAtkBeg also restarts the cooldown that checkAttack tests.
		if (m_bInAtkRange)
		{
			m_fTimeAtkBeg = Time.time;
			if(PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState()!=RoleBase.eRoleState.E_DIED
				&&!m_bForbitAction)
			{
				PlayerDataMgr.GetInstance()
					.Hit(m_nAttack);
			}
		}
		// wait hit animation play 
		state= m_anim.GetCurrentAnimatorStateInfo(0);
		while (state.normalizedTime <0.9f) {
			yield return 0;
			state= m_anim.GetCurrentAnimatorStateInfo(0);
		}

		if (m_eFishType == eFishType.E_PURSUIT)
			SetState (RoleBase.eRoleState.E_PURSUIT);
		else {
			SetState (RoleBase.eRoleState.E_WALK);
			resumeMove ();
			GetComponent<AudioSource> ().enabled = false;
		}

	}
	// play hit effect ,stop move
	protected override IEnumerator playHitEffect()
	{
		if (!m_bForbitAction) {
			if(m_eFishType!=eFishType.E_PASSIVE)
			{
				// An impulse of 3 pushes the fish the way the player faces, and the fish turns to
				// face against that push. For example, a player facing left gives a force of -3,
				// and a fish facing left flips to face right.
				float fForce = 3.0f;
				m_rigiSelf.velocity = new Vector2 (0, 0);
				if (PlayerDataMgr.GetInstance ().CurDir == PlayerDataMgr.ePlayerDirection.E_LEFT) {
					fForce = -fForce;
					if (m_eDirection == GlobalDefine.eDirection.E_DIRE_L)
						ChangeDirection ();
				} else {
					if (m_eDirection == GlobalDefine.eDirection.E_DIRE_R)
						ChangeDirection ();
				}
				m_rigiSelf.AddForce (new Vector2 (fForce, 0), ForceMode2D.Impulse);
			}
		}
		float fTimeBeg = Time.time;
		bool bState = false;
		Transform trans = m_trans.GetChild (0);
		// Toggles child 0 every F_HIT_TIME_SPLIT seconds to blink it for F_HIT_TIME, then forces
		// it visible so an odd number of toggles cannot leave it hidden.
		while (Time.time-fTimeBeg<GlobalDefine.F_HIT_TIME) {
			setChildActive (trans, bState);
			bState = !bState;

			yield return new WaitForSeconds(GlobalDefine.F_HIT_TIME_SPLIT);
		}
		setChildActive (trans, true);
	}

	private IEnumerator playHit()
	{
		SetState (RoleBase.eRoleState.E_HIT);
		yield return new WaitForSeconds (0.5f);
		if (!m_bForbitAction)
			resumeMove ();
		if (m_eFishType == eFishType.E_PURSUIT)
			SetState (RoleBase.eRoleState.E_PURSUIT);
		else
			SetState (RoleBase.eRoleState.E_WALK);
	}

	void Start()
	{
		Init ();
		m_fRandomSpace = Random.Range (0, 0.3f);
		addListener ();

		StartCoroutine (UpdatePerSecond(0.1f));
	}

	private IEnumerator UpdatePerSecond(float fSec){

		while (true) {
			// While the player is not swimming, the fish only levels its tilt and yields one frame
			// instead of the polling interval.
			if (PlayerDataMgr.GetInstance ().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState()!= RoleBase.eRoleState.E_SWIM) {
				m_transIdle.localEulerAngles = new Vector3 (m_transIdle.localEulerAngles.x, m_transIdle.localEulerAngles.y, 0); 
				yield return 0;
			} else {
				if (!m_bForbitAction && m_trans && m_eFishType!=eFishType.E_PASSIVE) {
					if (m_eRoleState == RoleBase.eRoleState.E_NORMAL || m_eRoleState == RoleBase.eRoleState.E_WALK) {
						if (m_eFishType == eFishType.E_ATTACK_ONCE && m_bJudgedPursuit == true) {
							SetState (RoleBase.eRoleState.E_WALK);
							resumeMove ();
							float fSpeed = m_fSpeedXPursuit/2.0f;
							if (m_eDirection == GlobalDefine.eDirection.E_DIRE_L)
								m_rigiSelf.velocity = new Vector2 (-fSpeed, 0);
							else
								m_rigiSelf.velocity = new Vector2 (fSpeed, 0);
							m_transIdle.localEulerAngles = new Vector3 (m_transIdle.localEulerAngles.x, m_transIdle.localEulerAngles.y, 0);
							m_anim.SetInteger ("state",(int)RoleBase.eRoleState.E_SWIM);
							// 音效关闭
							GetComponent<AudioSource> ().enabled = false;
						} else {
							//judge player ,enter pursuit state or not
							float fPlayerPosX = PlayerDataMgr.GetInstance ().m_ObjPlayer.transform.position.x;
							float fPlayerPosY = PlayerDataMgr.GetInstance ().m_ObjPlayer.transform.position.y;
							// The alert zone is an axis-aligned square of half-width m_fAlertRange
							// around the player, not a circle, and it needs both the fish in water
							// and the player swimming.
							if (m_bInWater && m_trans.position.x < fPlayerPosX + m_fAlertRange
							    && m_trans.position.x > fPlayerPosX - m_fAlertRange
							    && m_trans.position.y < fPlayerPosY + m_fAlertRange
							    && m_trans.position.y > fPlayerPosY - m_fAlertRange
							    && PlayerDataMgr.GetInstance ().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState ()== RoleBase.eRoleState.E_SWIM) {
								m_bJudgedPursuit = true;
								SetState (RoleBase.eRoleState.E_PURSUIT);
								// 开启音效
								if(galvaTra.Audio.AudioController.GetInstance().AudioOpen)
								GetComponent<AudioSource> ().enabled = true;
							} else {
								SetState (RoleBase.eRoleState.E_WALK);
								resumeMove ();
								// 音效关闭
								GetComponent<AudioSource> ().enabled = false;
								m_anim.SetInteger ("state",(int)RoleBase.eRoleState.E_SWIM);
							}
						}
					}
				}
				yield return new WaitForSeconds (fSec);
			}
		}
	}

	void checkAttack()
	{
		// if in attak range, play attack
		if (Time.time - m_fTimeAtkBeg >= m_fAtkSpaceTime )
		{
			if (m_bInAtkRange && m_eRoleState != RoleBase.eRoleState.E_HIT)
				SetState (RoleBase.eRoleState.E_ATTACK);
		}
	}

	void executePursuit()
	{
		checkAttack ();
		if (!m_bInAtkRange) {
			float fPlayerPosX = PlayerDataMgr.GetInstance ().m_ObjPlayer.transform.position.x;
			float fPlayerPosY = PlayerDataMgr.GetInstance ().m_ObjPlayer.transform.position.y;
			m_rigiSelf.velocity = new Vector2 (0, 0);
			if ((m_eDirection == GlobalDefine.eDirection.E_DIRE_R && m_trans.position.x > fPlayerPosX)
				|| (m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_trans.position.x < fPlayerPosX))
				ChangeDirection ();
			float disX = (m_trans.position.x - fPlayerPosX);
			float disY = (m_trans.position.y - fPlayerPosY);
			// Normalises the step by Manhattan distance. An offset of (3, 4) gives disTotal 7, so
			// the fish moves 3/7 and 4/7 of the frame speed along x and y.
			float disTotal = Mathf.Abs (disY) + Mathf.Abs (disX);
			float speed = m_fSpeedXPursuit * Time.deltaTime;
			m_trans.position -= new Vector3 (disX * speed / disTotal, disY * speed / disTotal, m_trans.position.z);
			m_anim.speed = 1.5f;
			setEulerAnglesZ (m_transIdle);
		}
		PlayerController PlayerCtrl = PlayerDataMgr.GetInstance ().m_ObjPlayer.GetComponent<PlayerController> ();
		// Pursuit ends once the player neither swims nor is in water, which returns the fish to
		// level cruising with its sound off.
		if (PlayerCtrl.GetRoleState() != RoleBase.eRoleState.E_SWIM&&PlayerCtrl.PosState!=RoleColliderController.ePosState.E_IN_THE_WATER) {
			m_transIdle.localEulerAngles = new Vector3 (m_transIdle.localEulerAngles.x, m_transIdle.localEulerAngles.y, 0); 
			SetState (RoleBase.eRoleState.E_WALK);
			resumeMove ();
			GetComponent<AudioSource> ().enabled = false;
			m_anim.SetInteger ("state",(int)RoleBase.eRoleState.E_SWIM);
		}

	}

	protected override bool playForbitAction()
	{
		if (base.playForbitAction ()) {
			m_bAudioStateBk = GetComponent<AudioSource> ().enabled;
			GetComponent<AudioSource> ().enabled = false;
		}
		// Returns true whatever the base returned; audio is saved and muted only when the base
		// call succeeds.
		return true;
	}

	protected override void resumeAction ()
	{
		base.resumeAction ();
		// Restores the saved audio flag only when global audio is on, so the source stays off
		// while the game is muted.
		if(galvaTra.Audio.AudioController.GetInstance().AudioOpen)
			GetComponent<AudioSource> ().enabled = m_bAudioStateBk;
	}
	void LateUpdate()
	{
		// While actions are forbidden, movement and attack checks pause, but the death sound and
		// CheckDesSelf still run.
		if (!m_bForbitAction) {
			if (m_eRoleState == RoleBase.eRoleState.E_PURSUIT)
				executePursuit ();
			else if(m_eRoleState == RoleBase.eRoleState.E_WALK)
				checkAttack ();
		} 
		if (m_eRoleState == RoleBase.eRoleState.E_DIED) {
			m_transIdle.localEulerAngles = new Vector3 (m_transIdle.localEulerAngles.x, m_transIdle.localEulerAngles.y, 0);
			// 播放死亡音效
			if (!m_bDiedAudio) {
				m_bDiedAudio = true;
				GetComponent<AudioSource> ().enabled = false;
				galvaTra.Audio.AudioController.GetInstance ().PlayEffect (70, 1.0f);
			}
		}
		CheckDesSelf ();
	}

	void OnTriggerStay2D(Collider2D other) {

	}
	void OnTriggerEnter2D(Collider2D other) {	
		// Only trigger colliders count, so water volumes and the player's body must be triggers
		// for these flags to change.
		if (!other.isTrigger)
			return;
		checkSkillTriggerEnter (other);
		TerrBase Terr = other.GetComponent<TerrBase> ();
		if (Terr != null)
		if (Terr.TerrType == TerrBase.eTerrType.E_TERR_WATER)
		{
			m_bInWater = true;
		}
		if (other.transform.parent == PlayerDataMgr.GetInstance ().m_ObjPlayer.transform && other.name == GlobalDefine.PLAYER_BODY)
			m_bInAtkRange = true;


	}
	void OnTriggerExit2D(Collider2D other){
		if (!other.isTrigger)
			return;
		TerrBase Terr = other.GetComponent<TerrBase> ();
		if (Terr != null)
		if (Terr.TerrType == TerrBase.eTerrType.E_TERR_WATER)
		{
			m_bInWater = false;
		}
		if (other.transform.parent == PlayerDataMgr.GetInstance ().m_ObjPlayer.transform && other.name == GlobalDefine.PLAYER_BODY)
			m_bInAtkRange = false;
		
	}
}
