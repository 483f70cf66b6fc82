/*
 * Drives a boss enemy in a 2D platform level. A polling coroutine switches it between walking and
 * pursuing the player, based on the alert box and the horizontal move range. Update applies
 * gravity, runs pursuit and turns the boss around at the range edges. Pursuit picks one of four
 * actions: a jump to another platform, a skill leap, a melee attack, or running toward the player;
 * each attack or jump is a coroutine timed by the animator's normalized time. Every state change
 * goes through SetState, which ignores all calls after death. The death routine slows time, waits
 * for the Died clip to finish, freezes time and raises the static events.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using selneRo.Script.Battle.Prop;
using galvaTra.Audio;
using System.Globalization;

public class BossLeopard : MonsterBase
{

	/// <summary>
	/// Cap passed to the monster generator while the player is engaged; it is reset whenever the
	/// player leaves the range.
	/// </summary>
	public int m_nExistMonsterNum = 3;
	public float m_fDiedBgVolume = 0.2f;
	/// <summary>
	/// Minimum seconds between skill leaps, measured by checkTriggerSkill from m_fTimeCollide.
	/// </summary>
	private const float m_fTriggerSkillSpaceTime = 10.0f;

	public delegate void NotifyBossDiedHandler(int monsterId);

	/// <summary>
	/// Static, so subscribers hear every boss instance. OnNotifyBossDiedStart fires when the death
	/// routine begins, and OnNotifyBossDied fires after the Died clip ends with time frozen.
	/// </summary>
	public static event NotifyBossDiedHandler OnNotifyBossDied;
	public static event NotifyBossDiedHandler OnNotifyBossDiedStart;

	/// <summary>
	/// World x bounds with x as left and y as right; replaced by m_v2TriggerMoveRange on first
	/// engagement, while the original is kept in m_v2MoveRangeBK.
	/// </summary>
	public Vector2 m_v2MoveRange;
	private Vector2 m_v2MoveRangeBK;
	public Vector2 m_v2TriggerMoveRange;
	private float m_fMoveSpeedSkill;

	/// <summary>
	/// Seventy percent of the starting hp, using integer division: an hp of 25 gives 175 / 10 = 17.
	/// </summary>
	private int m_nRangedAttackHp;

	private MonsterAttackCheck m_pAttackCom;
	private GameObject m_gameObjAttackEffect;
	private GameObject m_gameObjSkillEffect;

	/// <summary>
	/// Set when the first melee attack starts; the skill leap cannot trigger before it.
	/// </summary>
	private bool m_bFirstAttack = false;

	/// <summary>
	/// Time of the last skill trigger; 0 means the skill timer has not started.
	/// </summary>
	private float m_fTimeCollide = 0.0f;
	/// <summary>
	/// True from the skill leap's take-off to the end of the Skill clip; while true, player contact
	/// deals damage.
	/// </summary>
	private bool m_bSkillIng = false;
	/// <summary>
	/// Once set, the player only needs to be inside the move range to stay engaged; the alert box
	/// no longer matters.
	/// </summary>
	private bool m_bFirstTrigger = false;

	/// <summary>
	/// First child, holding the animator and body renderers; the sign of its local z scale is the
	/// facing, with positive meaning toward +x.
	/// </summary>
	private Transform m_transIdle;

	/// <summary>
	/// Restored by CheckRoleState when the boss falls below the configured minimum height.
	/// </summary>
	private Vector3 m_v3PosDefault;

	void Start() {

		m_trans = transform;
		m_transIdle = m_trans.GetChild(0);
		Init();
		initData();

		m_v2MoveRangeBK = m_v2MoveRange;
		m_v3PosDefault = m_trans.localPosition;
		m_nMonsterId = 14;

		m_fMoveSpeedSkill = m_fSpeedXPursuit * 2.0f;

		m_nRangedAttackHp = m_nHp * 7 / 10;

		m_fGravityValue = 60.0f;

		// Starts the loop that gates on the loading panel and then polls engagement every 0.1 s.
		StartCoroutine(UpdatePerSecond(0.1f));
	}

	/// <summary>
	/// Caches the animator and the hitbox, disables the hitbox, and hides its parent until an
	/// attack uses it. Children named E_Attack and E_Skill must exist under this transform. The
	/// listeners added here are removed in OnDestroy.
	/// </summary>
	public void initData() {
		if(m_trans == null) m_trans = transform;

		m_anim = m_trans.GetChild(0).GetComponent<Animator>();
		SetState(eRoleState.E_NORMAL);

		m_pAttackCom = GetComponentInChildren<MonsterAttackCheck>();
		m_pAttackCom.m_bEnable = false;
		m_pAttackCom.m_nAttack = m_nAttack;
		m_pAttackCom.transform.parent.gameObject.SetActive(false);

		m_gameObjAttackEffect = m_trans.Find("E_Attack").gameObject;
		m_gameObjSkillEffect = m_trans.Find("E_Skill").gameObject;

		addListener ();
	}

	void OnDestroy() {
		removeListener ();
	}

	/// <summary>
	/// Waits one frame so the Attack state started by executePursuit is current. The hitbox is live
	/// from 48% to 59% of the clip, and the effect shows, rotated to the facing, until 90%. If the
	/// state isn't Attack, it goes straight back to pursuit.
	/// </summary>
	IEnumerator playAttack() {

		AudioController.GetInstance().PlayEffectSpace(15, m_trans.position);

		yield return null;

		m_bFirstAttack = true;

		AnimatorStateInfo stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);

		if(stateInfo.IsName("Attack")) {
			if(m_transIdle.localScale.z > 0) m_gameObjAttackEffect.transform.localEulerAngles = new Vector3(0, 90f, 0);
			else m_gameObjAttackEffect.transform.localEulerAngles = new Vector3(0, -90f, 0);

			do {
				stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
				yield return null;
			} while(stateInfo.normalizedTime < 0.48f);
			m_pAttackCom.m_bEnable = true;
			m_gameObjAttackEffect.SetActive(true);
			
			do {
				stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
				yield return null;
			} while(stateInfo.normalizedTime < 0.59f);
			m_pAttackCom.m_bEnable = false;
			
			do {
				stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
				yield return null;
			} while(stateInfo.normalizedTime < 0.9f);
			
			m_gameObjAttackEffect.SetActive(false);
		}

		SetState(eRoleState.E_PURSUIT);
	}

	// 设置身体各个部分的颜色
	void setchildColor(Color color) {
		// Only direct children of m_transIdle are tinted; reading Renderer.material gives each
		// renderer its own material instance.
		for(int i = 0; i < m_transIdle.childCount; ++i) {
			Renderer r = m_transIdle.GetChild(i).GetComponent<Renderer>();
			if(r != null) {
				Material material = r.material;
				if(material != null) {
					material.SetColor("_TintColor", color);
				}
			}
		}
	}


	/// <summary>
	/// Overridden with an empty routine; the flashing is done by playHit.
	/// </summary>
	protected override IEnumerator playHitEffect() {
		yield return null;
	}

	/// <summary>
	/// Alternates a red tint and the neutral tint every F_HIT_TIME_SPLIT seconds for F_HIT_TIME
	/// seconds, then always ends on neutral.
	/// </summary>
	IEnumerator playHit() {
		float fTime = Time.time;
		Color colorO = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		Color colorN = new Color(0.5f, 0f, 0f, 0.5f);
		bool bN = true;
		while(Time.time - fTime < GlobalDefine.F_HIT_TIME) {
			if(bN) setchildColor(colorN); else setchildColor(colorO);
			bN = !bN;
			yield return new WaitForSeconds(GlobalDefine.F_HIT_TIME_SPLIT);
		}
		setchildColor(colorO);
	}

	private void setAnimSpeed(float fValue) {
		m_anim.speed = fValue;
	}

	//	更新状态
	public override void SetState(eRoleState value) {
		// Death is final: no later call can change the state.
		if(m_eRoleState == eRoleState.E_DIED) return;

		if(m_eRoleState != value) {
			// Leaving pursuit restores normal animator speed.
			if(m_eRoleState == eRoleState.E_PURSUIT) {
				setAnimSpeed(1.0f);
			}
			m_eRoleState = value;
			if(m_anim) m_anim.SetInteger("state", (int)value);
			switch(value) {
				// Only death has side effects here; other states just set the animator's integer
				// parameter.
				case eRoleState.E_DIED:
				m_anim.Play("Died", 0, 0);

				m_gameObjAttackEffect.SetActive(false);
				m_gameObjSkillEffect.SetActive(false);

				// Stops the attack, skill, jump and polling coroutines alike; only the death
				// routine is restarted below.
				StopAllCoroutines();
				setchildColor(new Color(0.5f, 0.5f, 0.5f, 0.5f));
				m_rigiSelf.velocity = new Vector2(0, 0);

				PropGenMgr.GetInstance().KillMonsterDropProp(m_trans, m_nMonsterId);

				setAnimSpeed(1f);

				StartCoroutine("playAnimationDied");
				break;
			}
		}
	}

	/// <summary>
	/// Locks player input and damage, then runs at 0.1 time scale for one real second.
	/// Time.deltaTime is scaled, so the ramp back to 1 starts slowly: at 60 fps the first step adds
	/// about 0.9 × 0.00167 ≈ 0.0015. Later passes of the outer loop skip both waits, and it ends
	/// only when Died has finished.
	/// </summary>
	IEnumerator playAnimationDied() {

		if(OnNotifyBossDiedStart != null) OnNotifyBossDiedStart(m_nMonsterId);

		AudioController.GetInstance().FadeOutBgMusic(m_fDiedBgVolume);
		AudioController.GetInstance().PlayEffectSpace(16, m_trans.position);

		yield return null;

		PlayerDataMgr.GetInstance().ForbitOperate = true;
		PlayerDataMgr.GetInstance().Immortal = true;

		Time.timeScale = 0.1f;
		// Real time is used because scaled time is slowed.
		float fTime = Time.realtimeSinceStartup;

		AnimatorStateInfo stateInfo;
		do {
			stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
			yield return null;

			while(Time.realtimeSinceStartup - fTime < 1.0f) {
				yield return null;
			}

			while(Time.timeScale < 1.0f) {
				Time.timeScale += 0.9f * Time.deltaTime;
				yield return null;
			}
			Time.timeScale = 1.0f;
		} while(stateInfo.normalizedTime < 1.0f || !stateInfo.IsName("Died"));

		Time.timeScale = 0.0f;

		if(OnNotifyBossDied != null) OnNotifyBossDied(m_nMonsterId);
		MonsterGenMgr.GetInstance().ResetMaxExistMonsterNum();
	}

	/// <summary>
	/// Both bounds are exclusive.
	/// </summary>
	private bool IsInRange(float fX) {
		if(fX > m_v2MoveRange.x && fX < m_v2MoveRange.y) return true;
		return false;
	}

	/// <summary>
	/// True when the boss lies within m_fAlertRange of the player horizontally and within one box
	/// height vertically.
	/// </summary>
	private bool isInAlertRange(Vector2 v2Pos) {
		if(m_trans.position.x < v2Pos.x + m_fAlertRange && m_trans.position.x > v2Pos.x - m_fAlertRange &&
		   m_trans.position.y < v2Pos.y + m_boxSelf.size.y && m_trans.position.y > v2Pos.y - m_boxSelf.size.y) return true;
		return false;
	}

	/// <summary>
	/// Until the loading panel's skip is clicked, it calls playForbitAction every 2 s; it then
	/// resumes and polls every fSec seconds.
	/// </summary>
	IEnumerator UpdatePerSecond(float fSec) {
		while(!PanelLoading.GetInstance().m_bIsClickSkip) {
			yield return new WaitForSeconds(2.0f);
			playForbitAction();
		}
		resumeAction ();

		while(true) {

			if(!m_bForbitAction) {
				if(m_eRoleState == eRoleState.E_NORMAL || m_eRoleState == eRoleState.E_WALK || m_eRoleState == eRoleState.E_PURSUIT) {

					float xPlayerPos = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
					float yPlayerPos = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;
					
					// The player must always be inside the move range; the alert box matters only
					// before the first trigger.
					if((isInAlertRange(PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position) || m_bFirstTrigger) && IsInRange(xPlayerPos)) {

						SetState(eRoleState.E_PURSUIT);
						MonsterGenMgr.GetInstance().SetMaxExistMonsterNum(m_nExistMonsterNum);

						if(!m_bFirstTrigger) {
							m_bFirstTrigger = true;
							AudioController.GetInstance().PlayBattleBgMusic();
							if(PanelHp.GetInstance() != null) PanelHp.GetInstance().ShowPanel(this);
							m_v2MoveRange = m_v2TriggerMoveRange;
						}

						// Half the scaled box width. With width 2 and scale 1 this is 1, so a
						// player 1.5 units to the right while the boss moves left causes a turn.
						float fXChange = m_boxSelf.size.x * m_trans.localScale.x / 2.0f;

						if((m_trans.position.x + fXChange < xPlayerPos && m_rigiSelf.velocity.x < 0 ||
						    m_trans.position.x - fXChange > xPlayerPos && m_rigiSelf.velocity.x > 0)) {
							ChangeDirection();
						}
					}
					else {
						// Runs on every poll while the player is out of reach, resetting the
						// generator cap each time.
						SetState(eRoleState.E_WALK);
						resumeMove();
						MonsterGenMgr.GetInstance().ResetMaxExistMonsterNum();
					}
				}
			}

			yield return new WaitForSeconds(fSec);
		}
	}

	/// <summary>
	/// Turns only on the ground, reversing the x velocity and flipping the facing scale together so
	/// they stay in sync.
	/// </summary>
	protected override void ChangeDirection() {
		if(m_ePosState == RoleColliderController.ePosState.E_ON_THE_GROUND) {
			float vx = -m_rigiSelf.velocity.x;
			m_rigiSelf.velocity = new Vector2(vx, m_rigiSelf.velocity.y);
			m_transIdle.localScale = new Vector3(m_transIdle.localScale.x, m_transIdle.localScale.y, -m_transIdle.localScale.z);
		}
	}

	/// <summary>
	/// Keeps the current velocity while Attack, Skill or Attack2 is still playing; once the clip
	/// passes its end, the walking speed is set along the facing.
	/// </summary>
	protected override void resumeMove() {
		if(m_eRoleState != eRoleState.E_DIED) {

			AnimatorStateInfo stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
			if(!stateInfo.IsName("Attack") && !stateInfo.IsName("Skill") && !stateInfo.IsName("Attack2") || stateInfo.normalizedTime > 1.0f) {
				
				if(m_transIdle.localScale.z < 0)
					m_rigiSelf.velocity = new Vector2(-m_v2Speed.x, 0);
				else m_rigiSelf.velocity = new Vector2(m_v2Speed.x, 0);
			}
		}
	}

	/// <summary>
	/// The first call after the first attack only stamps the time and returns false. After that it
	/// returns true once 10 s have passed and the player either stands on the boss's latest ground
	/// or is within 2/3 of a box height vertically; the stamp resets on true.
	/// </summary>
	private bool checkTriggerSkill() {
		if(!m_bFirstAttack) return false;
		float fCurTime = Time.time;
		if(m_fTimeCollide == 0) m_fTimeCollide = fCurTime;
		else if(fCurTime - m_fTimeCollide > m_fTriggerSkillSpaceTime) {
	
			GameObject gameObj = PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetTerrStand();

			if(gameObj != null) {
					
				if(m_listLastColliderGround.Count > 0 && m_listLastColliderGround[m_listLastColliderGround.Count - 1].gameObject == gameObj ||
				   Mathf.Abs(m_trans.position.y - PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y) <= m_boxSelf.size.y * 2 / 3) {
					m_fTimeCollide = fCurTime;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// True when the player stands on terrain other than the boss's latest ground and is more than
	/// 2/3 of a box height away vertically; false if the boss has no ground record.
	/// </summary>
	private bool checkTriggerJump() {

		GameObject gameObj = PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetTerrStand();
		
		if(gameObj != null) {
			
			if(m_listLastColliderGround.Count > 0 && m_listLastColliderGround[m_listLastColliderGround.Count - 1].gameObject != gameObj &&
			   Mathf.Abs(m_trans.position.y - PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y) > m_boxSelf.size.y * 2 / 3) {
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Every wait also ends early if the animator leaves Skill. Clearing the ground list marks the
	/// boss airborne, so landing is detected by OnTriggerEnter2D.
	/// </summary>
	IEnumerator playSkill() {
		if(m_eRoleState != eRoleState.E_DIED) {
			SetState(eRoleState.E_ATTACK);
			m_anim.Play("Skill", 0, 0);//与attack冲突了，防止出错
			// Forces the Play to apply now, so the first state query already reports Skill;
			// otherwise the wait loop would see the old state.
			m_anim.Update(0);
			m_rigiSelf.velocity = new Vector2(0, m_rigiSelf.velocity.y);
			
			AudioController.GetInstance().PlayEffectSpace(14, m_trans.position);

			AnimatorStateInfo stateInfo;
			do {
				stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
				yield return null;
			} while(stateInfo.normalizedTime < 0.29f && stateInfo.IsName("Skill"));

			m_bSkillIng = true;
			Vector3 v3Player = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position;
			float fx = v3Player.x - m_trans.position.x;//施放技能时要记录玩家的位置，否则神经虎的位置速度会对判断产生影响
			// Upward speed is the box height plus 0.2 s of gravity; with gravity 60 that is the
			// height + 12.
			float fy = m_boxSelf.size.y + m_fGravityValue * 0.2f;
			m_rigiSelf.velocity = new Vector2(fx, fy);
			m_ePosState = RoleColliderController.ePosState.E_NORMAL;
			m_listLastColliderGround.Clear();

			do {
				stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
				yield return null;
			} while(stateInfo.normalizedTime < 0.61f && stateInfo.IsName("Skill"));
			m_rigiSelf.velocity = new Vector2(m_rigiSelf.velocity.x, 0);
			if(m_transIdle.localScale.z > 0) m_gameObjAttackEffect.transform.localEulerAngles = new Vector3(0, 90f, 0);
			else m_gameObjAttackEffect.transform.localEulerAngles = new Vector3(0, -90f, 0);
			m_gameObjAttackEffect.SetActive(true);
			
			do {
				stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
				yield return null;
			} while(stateInfo.normalizedTime < 1.0f && stateInfo.IsName("Skill"));

			m_bSkillIng = false;
			m_gameObjAttackEffect.SetActive(false);

			if(m_eRoleState != eRoleState.E_DIED) SetState(eRoleState.E_PURSUIT);
		}
	}

	/// <summary>
	/// Leaps toward the player's platform. If the target is higher, Jump_E plays after Jump_S.
	/// </summary>
	IEnumerator playJump() {
		if(m_eRoleState != eRoleState.E_DIED) {
			SetState(eRoleState.E_ATTACK);
			m_anim.Play("Jump_S", 0, 0);
			m_anim.Update(0);
			m_rigiSelf.velocity = new Vector2(0, m_rigiSelf.velocity.y);

			GameObject gameObjPlayer = PlayerDataMgr.GetInstance().m_ObjPlayer;
			float fYSpeed = 0f;

			if(gameObjPlayer != null) {
				//根据玩家的位置判断速度
				float fXSpeed = gameObjPlayer.transform.position.x - m_trans.position.x;
				fYSpeed = gameObjPlayer.transform.position.y - m_trans.position.y;

				// Pulls the horizontal speed 0.5 towards zero, and no further, so the leopard lands
				// just short of the player. Jumping upward adds the box height plus about 0.517 s
				// of gravity minus 1.5 to climb onto the higher platform.
				fXSpeed = fXSpeed > 0 ? Mathf.Max(fXSpeed - 0.5f, 0) : Mathf.Min(fXSpeed + 0.5f, 0);
				fYSpeed = fYSpeed > 0 ? fYSpeed + m_boxSelf.size.y + m_fGravityValue * 0.517f - 1.5f : fYSpeed;
				m_rigiSelf.velocity = new Vector2(fXSpeed, fYSpeed);
				m_ePosState = RoleColliderController.ePosState.E_NORMAL;
				m_listLastColliderGround.Clear();
			}

			AnimatorStateInfo stateInfo;
			do {
				stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
				yield return null;
			} while(stateInfo.normalizedTime < 1.0f && stateInfo.IsName("Jump_S"));
			// Motion stops when the take-off clip ends, whether or not the boss has landed.
			m_rigiSelf.velocity = new Vector2(0, 0);

			if(fYSpeed > 0) {
				m_anim.Play("Jump_E", 0, 0);
				m_anim.Update(0);

				do {
					stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
					yield return null;
				} while(stateInfo.normalizedTime < 1.0f && stateInfo.IsName("Jump_E"));
			}

			if(m_eRoleState != eRoleState.E_DIED) SetState(eRoleState.E_PURSUIT);
		}
	}

	/// <summary>
	/// Faces the player first, then tries a jump, then a skill; either one starts a coroutine and
	/// returns. If neither fires, it attacks when the player is within fXChange on both axes, and
	/// otherwise keeps running.
	/// </summary>
	private void executePursuit() {
		if(m_eRoleState == eRoleState.E_DIED) return;

		float xPlayerPos = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
		float yPlayerPos = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;
		
		// With box width 1 and scale 1 this is 1 × 1 × 2 − 1 = 1. The same value bounds both x and
		// y in the attack test.
		float fXChange = m_boxSelf.size.x * m_trans.localScale.x * 2 - 1;
		AnimatorStateInfo stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
		// No new decision is made while Attack or Skill is still playing.
		if(!stateInfo.IsName("Attack") && !stateInfo.IsName("Skill") || stateInfo.normalizedTime > 1.0f) {

			if(m_transIdle.localScale.z > 0 && m_trans.position.x > xPlayerPos ||
			   m_transIdle.localScale.z < 0 && m_trans.position.x < xPlayerPos) {//方向不对
				ChangeDirection();
			}
			
			//--避免使用技能滚石的方范围过大，使用技能前先进行位置判定，在使用连续跳跃进行挪动
			if(checkTriggerJump()) {
				StartCoroutine("playJump");
				return;
			}
			else	if(checkTriggerSkill()) {
				StartCoroutine("playSkill");
				return;
			}

			if(m_trans.position.x + fXChange > xPlayerPos && m_trans.position.x - fXChange < xPlayerPos &&
			   m_trans.position.y + fXChange > yPlayerPos && m_trans.position.y - fXChange < yPlayerPos) {
				
				m_rigiSelf.velocity = new Vector2(0, m_rigiSelf.velocity.y);//攻击时计算方向，再攻击，防止方向变化
				
				SetState(eRoleState.E_ATTACK);

						m_anim.Play("Attack", 0, 0);
						m_anim.Update(0);
						m_pAttackCom.m_bEnable = false;
						// Stopping first keeps a single playAttack running.
						StopCoroutine("playAttack");
						StartCoroutine("playAttack");
						setAnimSpeed(1.0f);
				
			}
			else {
				if(stateInfo.IsName("Run")) {//防止某些特殊情况下速度一直为0，角色一直站着没动
					if(m_transIdle.localScale.z < 0 && m_rigiSelf.velocity.x != -m_fSpeedXPursuit) m_rigiSelf.velocity = new Vector2(-m_fSpeedXPursuit, 0);
					else if(m_transIdle.localScale.z > 0 && m_rigiSelf.velocity.x != m_fSpeedXPursuit) m_rigiSelf.velocity = new Vector2(m_fSpeedXPursuit, 0);
				}
			}
		}
	}

	/// <summary>
	/// Outside pursuit, a boss below the configured minimum height is moved back to its starting
	/// local position.
	/// </summary>
	private void CheckRoleState() {
		switch(m_eRoleState) {
		case eRoleState.E_PURSUIT:
			executePursuit();
			break;
		default:
			// The config value is parsed on every call, with the invariant culture so the decimal
			// point is read the same in any locale.
			if(m_trans.position.y < float.Parse(ConfigDataMgr.GetInstance().GetConfigData(ConfigDataMgr.eConfigType.E_F_MIN_DIED_POSY), CultureInfo.InvariantCulture)) m_trans.localPosition = m_v3PosDefault;
			break;
		}
	}

	// Update is called once per frame
	void Update() {

		// Gravity keeps applying during death, before the early return.
		simulateGravity();

		if(m_eRoleState == eRoleState.E_DIED) return;

		if(!m_bForbitAction || m_eRoleState == eRoleState.E_DIED) {
			CheckRoleState();
		}

		// Leaving the move range in the direction of travel cancels any skill or attack, falls
		// back to walking and turns around. The animator is forced to Run only if the state was
		// attack.
		if(m_rigiSelf.velocity.x > 0 && m_trans.position.x > m_v2MoveRange.y ||
		   m_rigiSelf.velocity.x < 0 && m_trans.position.x < m_v2MoveRange.x) {

			// Read before SetState overwrites the state.
			bool bAttack = m_eRoleState == eRoleState.E_ATTACK;
			SetState(eRoleState.E_WALK);
			m_bSkillIng = false;
			resumeMove();
			m_fTimeAtkBeg = 0;
			
				ChangeDirection();

			if(bAttack) {
				m_anim.Play("Run", 0, 0);
			}
			
		}
		
	}

	/// <summary>
	/// Deals damage only during the leap, only to the player's body collider, and only while
	/// actions aren't forbidden. Called from OnTriggerStay2D too, so it can hit on each physics
	/// step the overlap lasts.
	/// </summary>
	private void checkSkillCollider(Collider2D other) {
		if(m_bSkillIng) {
			if(other.name != GlobalDefine.PLAYER_BODY) return;
			RoleBase roleBase = other.GetComponentInParent<RoleBase>();
			if(roleBase && roleBase.RoleType == RoleBase.eRoleType.E_PLYAER && !m_bForbitAction) {
				PlayerDataMgr.GetInstance().Hit(3);
			}
		}
	}



	void OnTriggerEnter2D(Collider2D other) {

		// Only trigger colliders are handled.
		if(!other.isTrigger) return;

		checkSkillCollider(other);

		base.OnTriggerEnter2D(other);
		
		// Touching the latest recorded ground, checked after the base handler, stops all motion.
		// If Jump_S is still playing, the state becomes normal until the polling loop restores
		// pursuit.
		if(m_listLastColliderGround.Count > 0 && m_listLastColliderGround[m_listLastColliderGround.Count - 1] == other) {

			m_rigiSelf.velocity = new Vector2(0, 0);

			if(m_anim.GetCurrentAnimatorStateInfo(0).IsName("Jump_S")) SetState(eRoleState.E_NORMAL);
		}

		checkSkillTriggerEnter(other);
	}
	void OnTriggerStay2D(Collider2D other) {
		// Stay and exit handling stop after death.
		if(!other.isTrigger || m_eRoleState == eRoleState.E_DIED) return;
		checkSkillCollider(other);
		base.OnTriggerStay2D(other);
	}
	void OnTriggerExit2D(Collider2D other) {
		if(!other.isTrigger || m_eRoleState == eRoleState.E_DIED) return;
		base.OnTriggerExit2D(other);
	}

}
