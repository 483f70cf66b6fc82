/*
 * Runs a boss enemy's behaviour. A polling coroutine checks whether the player is inside an alert
 * box and the allowed move band, then switches between walk and pursuit. Each frame, Update runs
 * the pursuit logic, which picks a melee hit, a stomp skill, a summoning skill or a thrown
 * projectile. Each attack is a coroutine that sets the attack state, plays a clip and waits on its
 * normalized time before enabling hits or spawning effects, then returns to pursuit. SetState
 * refuses every change once the boss is dead, and on death runs a slowed-time sequence that raises
 * the static events.
 */
using UnityEngine;
using System.Collections;
using galvaTra.Audio;
using selneRo.Script.Battle.Prop;

public class BossHunshi : BossBase {
	
	/// <summary>
	/// Static events, so a subscriber hears every instance; handlers receive m_nMonsterId.
	/// </summary>
	public delegate void NotifyBossDiedHandler(int monsterId);
	/// <summary>
	/// Raised only after the death animation completes and Time.timeScale has been set to 0.
	/// </summary>
	public static event NotifyBossDiedHandler OnNotifyBossDied;
	/// <summary>
	/// Raised first thing in playAnimationDied, before the slow-motion sequence.
	/// </summary>
	public static event NotifyBossDiedHandler OnNotifyBossDiedStart;
	/// <summary>
	/// Cooldowns in seconds, each compared against a Time.time difference in its check method.
	/// </summary>
	private const float m_fTriggerSkill2SpaceTime = 6f;
	private const float m_fTriggerSkill3SpaceTime = 15f;
	private const float m_fRangedAttackSpaceTime = 6f;
	/// <summary>
	/// Reach used on both axes for the melee box and the vertical alert test. Set in Start;
	/// example: box width 1 and scale 1 give 1*1*3-1 = 2.
	/// </summary>
	private float m_fShortAttackSpace;
	/// <summary>
	/// Three times the melee reach (6 in the example above); ranged attacks need the horizontal gap
	/// below this.
	/// </summary>
	private float m_fRangedAttackSpace;
	/// <summary>
	/// x is the minimum and y the maximum world x. The player must be strictly between them to be
	/// noticed, and the boss turns back when it moves past either edge.
	/// </summary>
	public Vector2 m_v2MoveRange;
	/// <summary>
	/// Copied over m_v2MoveRange once, on the first trigger.
	/// </summary>
	public Vector2 m_v2TriggerMoveRange;
	/// <summary>
	/// Projectile velocity for a boss facing +x; the x sign is flipped when
	/// m_transIdle.localScale.z is negative.
	/// </summary>
	private Vector2 m_v2HammerSpeed = new Vector2(20f, 0f);
	public int m_nExistMonsterNum = 3;
	public int m_nSkill2Atk = 2;
	public float m_fDiedBgVolume = 0.2f;
	private float m_fTimeSkill2 = 0f;
	private float m_fTimeSkill3 = 0f;
	/// <summary>
	/// Snapshot of HP taken in Start after Init and initData. It is restored when the player
	/// escapes and is the baseline for the stomp's damage gate.
	/// </summary>
	private int m_nHpFull = 0;
	
	private MonsterAttackCheck m_pAttackCom = null;
	private GameObject m_gameObjShot = null;
	private GameObject m_gameObjAttackEffect = null;
	private GameObject m_gameObjSkillEffect = null;
	private GameObject m_gameObjSkill3Effect = null;
	private Transform m_transIdle = null;
	private bool m_bFirstTrigger = false;
	/// <summary>
	/// True only during the stomp's active window; checkSkillCollider deals damage only while it is
	/// set.
	/// </summary>
	private bool m_bSkillIng = false;
	/// <summary>
	/// Set on the first melee swing; every skill and ranged cooldown check returns false until
	/// then.
	/// </summary>
	private bool m_bFirstAttack = false;
	/// <summary>
	/// Time.time when the player was first seen out of range; 0 means the player is not currently
	/// missing.
	/// </summary>
	private float m_fMissTime = 0f;
	private float m_fTimeRangedAttack = 0f;
	private Vector3 m_v3PosDefault = new Vector3();
	
	// Use this for initialization
	void Start () {
		m_trans = transform;
		m_transIdle = m_trans.GetChild(0);
		m_nMonsterId = 41;
		Init();
		initData();
		
		// Must follow Init and initData so it holds the starting HP.
		m_nHpFull = m_nHp;
		
		m_fShortAttackSpace = m_boxSelf.size.x * m_trans.localScale.x * 3f - 1f;
		m_fRangedAttackSpace = 3f * m_fShortAttackSpace;
		
		// Argument is the poll interval used once the loading skip has been clicked.
		StartCoroutine(UpdatePerSecond(0.1f));
		m_v3PosDefault = m_trans.localPosition;
	}
	
	/// <summary>
	/// Fetches children and effects by name and registers listeners; SetState is called before
	/// m_pAttackCom is looked up.
	/// </summary>
	public void initData() {
		if (m_trans==null)	m_trans = transform;
		m_transIdle = m_trans.GetChild(0);
		SetState(eRoleState.E_NORMAL);
		m_pAttackCom = GetComponentInChildren<MonsterAttackCheck>();
		// The melee hit box starts disabled and hidden; playAttack turns m_bEnable on only during
		// its damage window.
		m_pAttackCom.m_bEnable = false;
		m_pAttackCom.m_nAttack = m_nAttack;
		m_pAttackCom.transform.parent.gameObject.SetActive(false);
		m_gameObjAttackEffect = m_trans.Find("E_monster_18_Attack").gameObject;
		m_gameObjSkillEffect = m_trans.Find("E_monster_18_Skill2").gameObject;
		m_gameObjSkill3Effect = m_trans.Find("E_monster_18_Skill3").gameObject;
		
		addListener();
	}
	
	void OnDestroy() {
		removeListener();
	}
	
	/// <summary>
	/// Facing is encoded in the sign of m_transIdle.localScale.z, so the slash effect is rotated
	/// ±90° to match.
	/// </summary>
	IEnumerator playAttack() {
		AnimatorStateInfo stateInfo = new AnimatorStateInfo();
		if (m_transIdle.localScale.z > 0f)	m_gameObjAttackEffect.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
		else	m_gameObjAttackEffect.transform.localEulerAngles = new Vector3(0f, -90f, 0f);
		m_gameObjAttackEffect.SetActive(true);
		// One frame lets the animator switch to Attack, which executePursuit requested with Play
		// just before starting this coroutine.
		yield return null;
		m_bFirstAttack = true;
		AudioController.GetInstance().PlayEffectSpace(4, m_trans.position);
		
		stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
		// If the animator is not in Attack, the timed windows are skipped and the boss goes
		// straight back to pursuit.
		if (stateInfo.IsName("Attack")) {
			do {
				stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
				yield return null;
			} while (stateInfo.normalizedTime < 0.6f);
			
			// Damage is live between 60% and 88% of the clip; the effect stays until 90%.
			m_pAttackCom.m_bEnable = true;
			do {
				stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
				yield return null;
			} while (stateInfo.normalizedTime < 0.88f);
			
			m_pAttackCom.m_bEnable = false;
			
			do {
				stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
				yield return null;
			} while (stateInfo.normalizedTime < 0.9);
			
			m_gameObjAttackEffect.SetActive(false);
		}
		
		// Hands control back to executePursuit, which picks the next action on the next frame.
		SetState(eRoleState.E_PURSUIT);
	}
	
	/// <summary>
	/// Tints each direct child renderer through _TintColor; Renderer.material returns a
	/// per-renderer material instance.
	/// </summary>
	private void setchildColor(Color color) {
		for (int i=0; i<m_transIdle.childCount; i++) {
			Renderer r = m_transIdle.GetChild(i).GetComponent<Renderer>();
			if (r!=null) {
				Material m = r.material;
				if (m!=null) {
					m.SetColor("_TintColor", color);
				}
			}
		}
	}
	
	protected override IEnumerator playHitEffect() {
		yield return null;
	}
	
	/// <summary>
	/// Alternates the hit tint and the default tint every F_HIT_TIME_SPLIT seconds until F_HIT_TIME
	/// has passed, then leaves the default tint.
	/// </summary>
	IEnumerator playHit() {
		float fShowTime = Time.time;
		Color defColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		Color hitColor = new Color(0.5f, 0f, 0f, 0.5f);
		bool bIsDefColor = true;
		while (Time.time-fShowTime<GlobalDefine.F_HIT_TIME) {
			if (bIsDefColor)	setchildColor(hitColor);
			else	setchildColor(defColor);
			bIsDefColor = !bIsDefColor;
			yield return new WaitForSeconds(GlobalDefine.F_HIT_TIME_SPLIT);
		}
		setchildColor(defColor);
	}
	
	private void setAnimSpeed(float fValue) {
		m_anim.speed = fValue;
	}
	
	/// <summary>
	/// Ignores repeats of the current state and any change after death. Leaving pursuit restores
	/// animator speed, because pursuit runs it at 2x.
	/// </summary>
	public override void SetState(eRoleState value) {
		if (m_eRoleState != eRoleState.E_DIED && m_eRoleState!=value) {
			if (m_eRoleState==eRoleState.E_PURSUIT)	{
				setAnimSpeed(1f);
			}
			m_eRoleState = value;
			// The integer parameter "state" mirrors the enum for animator transitions.
			if (m_anim)	m_anim.SetInteger("state", (int)value);
			switch (value) {
			case eRoleState.E_DIED:
			{
				AudioController.GetInstance().FadeOutBgMusic(m_fDiedBgVolume);
				AudioController.GetInstance().PlayEffectSpace(5, m_trans.position);
				m_anim.Play("Died", 0, 0f);
				m_gameObjAttackEffect.SetActive(false);
				m_gameObjSkillEffect.SetActive(false);
				m_gameObjSkill3Effect.SetActive(false);
				// Stops the poll loop and any attack coroutine. playAnimationDied is started
				// afterwards, so it survives.
				StopAllCoroutines();
				setchildColor(new Color(0.5f, 0.5f, 0.5f, 0.5f));
				if (m_listLastColliderGround.Count > 0 && m_listLastColliderGround[0].GetComponent<TerrBase>().TerrType!=TerrBase.eTerrType.E_TERR_GROUND)	m_ePosState = RoleColliderController.ePosState.E_NORMAL;
				m_rigiSelf.velocity = new Vector2(0f, 0f);
				PropGenMgr.GetInstance().KillMonsterDropProp(m_trans, m_nMonsterId);
				setAnimSpeed(1f);
				StartCoroutine("playAnimationDied");
				break;
			}
			default:
				break;
			}
		}
	}
	
	/// <summary>
	/// Player input is locked and the player made immortal while the death plays out.
	/// </summary>
	IEnumerator playAnimationDied() {
		if (OnNotifyBossDiedStart != null)	OnNotifyBossDiedStart(m_nMonsterId);
		yield return null;
		
		PlayerDataMgr.GetInstance().ForbitOperate = true;
		PlayerDataMgr.GetInstance().Immortal = true;
		// Slow motion at one tenth speed. realtimeSinceStartup is used because it ignores
		// timeScale.
		Time.timeScale = 0.1f;
		float fTime = Time.realtimeSinceStartup;
		AnimatorStateInfo stateInfo = new AnimatorStateInfo();
		do {
			stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
			yield return null;
			// Holds the slow motion for one real second.
			while (1f>Time.realtimeSinceStartup-fTime) {
				yield return null;
			}
			// Time.deltaTime is scaled, so the ramp starts tiny and speeds up as timeScale rises.
			// After the first pass the time scale stays at 1 and the loop only waits for Died to
			// finish.
			while (Time.timeScale<1f) {
				Time.timeScale += (0.9f*Time.deltaTime);
				yield return null;
			}
			Time.timeScale = 1f;
		} while (stateInfo.normalizedTime < 1f || !stateInfo.IsName("Died"));
		// Freezes the game before notifying subscribers, so the game stays frozen until they
		// change the time scale.
		Time.timeScale = 0f;
		
		if (OnNotifyBossDied != null)	OnNotifyBossDied(m_nMonsterId);
		
		MonsterGenMgr.GetInstance().ResetMaxExistMonsterNum();
	}
	
	/// <summary>
	/// Bounds are exclusive; a player exactly on an edge counts as outside.
	/// </summary>
	private bool IsInRange(float fX) {
		if (fX>m_v2MoveRange.x && fX<m_v2MoveRange.y)	return true;
		return false;
	}
	
	/// <summary>
	/// Until the loading panel's skip is clicked, calls playForbitAction every 2 seconds. It then
	/// calls resumeAction and polls every fSec.
	/// </summary>
	IEnumerator UpdatePerSecond(float fSec) {
		while (!PanelLoading.GetInstance().m_bIsClickSkip) {
			yield return new WaitForSeconds(2f);
			playForbitAction();
		}
		resumeAction();
		
		while (true) {
			if (!m_bForbitAction) {
				if (m_eRoleState==eRoleState.E_NORMAL || m_eRoleState==eRoleState.E_WALK || m_eRoleState==eRoleState.E_PURSUIT) {
					float fPlayerPosX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
					float fPlayerPosY = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;
					// Alert box: horizontal within m_fAlertRange, vertical within
					// m_fShortAttackSpace, and player x inside the move range.
					if (m_trans.position.x<fPlayerPosX+m_fAlertRange && m_trans.position.x>fPlayerPosX-m_fAlertRange && m_trans.position.y<fPlayerPosY+m_fShortAttackSpace && m_trans.position.y>fPlayerPosY-m_fShortAttackSpace && IsInRange(fPlayerPosX)) {
						SetState(eRoleState.E_PURSUIT);
						MonsterGenMgr.GetInstance().SetMaxExistMonsterNum(m_nExistMonsterNum);
						// Runs once: starts battle music, shows the HP panel and swaps in the
						// trigger move range.
						if (!m_bFirstTrigger) {
							m_bFirstTrigger = true;
							AudioController.GetInstance().PlayBattleBgMusic();
							if (PanelHp.GetInstance()!=null)	PanelHp.GetInstance().ShowPanel(this);
							m_v2MoveRange = m_v2TriggerMoveRange;
						}
						
						// Turns only when the boss is moving away from a player who is beyond its
						// half-width, so small overlaps don't cause jitter.
						float halfRadio = m_boxSelf.size.x * m_trans.localScale.x/2f;
						if (m_trans.position.x+halfRadio<fPlayerPosX && m_rigiSelf.velocity.x<0f || m_trans.position.x-halfRadio>fPlayerPosX && m_rigiSelf.velocity.x>0f) {
							ChangeDirection();
						}
						m_fMissTime = 0f;
					}
					else {
						// The player must stay out for over 1 second before HP is refilled and
						// walking resumes. m_fMissTime is cleared only when the player returns, so
						// this repeats on each later poll while they stay away.
						if (m_fMissTime == 0f)	m_fMissTime = Time.time;
						else {
							if (Time.time-m_fMissTime>1f) {
								m_nHp = m_nHpFull;
								SetState(eRoleState.E_WALK);
								resumeMove();
								MonsterGenMgr.GetInstance().ResetMaxExistMonsterNum();
							}
						}
					}
				}
			}
			
			yield return new WaitForSeconds(fSec);
		}
	}
	
	/// <summary>
	/// Turning happens only on the ground; it negates x velocity and mirrors the model through its
	/// z scale.
	/// </summary>
	protected override void ChangeDirection () {
		if (m_ePosState==RoleColliderController.ePosState.E_ON_THE_GROUND) {
			float x = -m_rigiSelf.velocity.x;
			m_rigiSelf.velocity = new Vector2(x, m_rigiSelf.velocity.y);
			m_transIdle.localScale = new Vector3(m_transIdle.localScale.x, m_transIdle.localScale.y, -m_transIdle.localScale.z);
		}
	}
	
	/// <summary>
	/// Walks at m_v2Speed.x in the facing direction, but not while attacking or dead.
	/// </summary>
	protected override void resumeMove () {
		if (m_eRoleState != eRoleState.E_DIED && m_eRoleState!=eRoleState.E_ATTACK) {
			if (m_transIdle.localScale.z<0f)	m_rigiSelf.velocity = new Vector2(-m_v2Speed.x, 0f);
			else	m_rigiSelf.velocity = new Vector2(m_v2Speed.x, 0f);
		}
	}
	
	/// <summary>
	/// The first call after the first melee swing only starts the timer. After that it returns true
	/// once more than 15 seconds have passed, then restarts the timer.
	/// </summary>
	private bool checkTriggerSkill3() {
		if (!m_bFirstAttack)	return false;
		float fCurTime = Time.time;
		if (m_fTimeSkill3 == 0f)	m_fTimeSkill3 = fCurTime;
		else if (fCurTime-m_fTimeSkill3>m_fTriggerSkill3SpaceTime) {
			m_fTimeSkill3 = fCurTime;
			return true;
		}
		return false;
	}
	
	private bool checkTriggerSkill() {
		if (!m_bFirstAttack)	return false;
		// Requires at least 10 HP lost since full, then applies the same timer pattern with a
		// 6-second gap.
		if (m_nHpFull-m_nHp<10)	return false;
		float fCurTime = Time.time;
		if (m_fTimeSkill2 == 0f)	m_fTimeSkill2 = fCurTime;
		else if (fCurTime-m_fTimeSkill2>m_fTriggerSkill2SpaceTime) {
			m_fTimeSkill2 = fCurTime;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Plays the bomb sound every 0.3 seconds until fSec has elapsed; the check comes after each
	/// wait.
	/// </summary>
	IEnumerator playBombSound(float fSec) {
		float fTime = Time.time;
		do {
			AudioController.GetInstance().PlayEffectSpace((int)AudioTableDefine.E_AUDIOEFFECT.HITBOMB, m_trans.position);
			yield return new WaitForSeconds(0.3f);
		} while (Time.time-fTime<fSec);
	}
	
	IEnumerator playSkill() {
		AnimatorStateInfo stateInfo = new AnimatorStateInfo();
		if (m_eRoleState == eRoleState.E_DIED)	yield break;
		SetState(eRoleState.E_ATTACK);
		m_anim.Play("Skill2", 0, 0f);
		// Update(0f) applies the Play at once, so the state read on the next frame already sees
		// Skill2.
		m_anim.Update(0f);
		m_rigiSelf.velocity = new Vector2(0f, m_rigiSelf.velocity.y);
		AudioController.GetInstance().PlayEffectSpace(2, m_trans.position);
		
		do {
			yield return null;
			stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
		} while (stateInfo.normalizedTime < 0.62f && stateInfo.IsName("Skill2"));
		PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().HitDrop();
		StartCoroutine("playBombSound", 1.8f);
		Vector3 v3 = new Vector3(1f, 1.8f, 1f);
		Camera.main.GetComponent<CameraController>().Shake(v3);
		m_gameObjSkillEffect.SetActive(true);
		// For 2 seconds the animation is frozen, its own box collider is off, and player contact
		// deals stomp damage.
		m_bSkillIng = true;
		m_boxSelf.enabled = false;
		setAnimSpeed(0f);
		yield return new WaitForSeconds(2f);
		setAnimSpeed(1f);
		
		m_gameObjSkillEffect.SetActive(false);
		Camera.main.GetComponent<CameraController>().Shake(new Vector3(0f, 0f, 0f));
		
		m_bSkillIng = false;
		m_boxSelf.enabled = true;
		if (m_eRoleState != eRoleState.E_DIED) {
			SetState(eRoleState.E_PURSUIT);
			m_anim.Play("Run", 0, 0f);
			m_anim.Update(0f);
		}
	}
	
	/// <summary>
	/// Every 1.5 seconds, spawns one of two monster ids at random at the first child of the Skill3
	/// effect, facing the player. The loop test runs before each wait, so the last spawn can land
	/// up to 1.5 seconds after fSec. Spawns are skipped while m_bForbitAction is set.
	/// </summary>
	IEnumerator createMonster(float fSec) {
		int monsterID = 23;
		float fTime = Time.time;
		Vector3 v3Pos = new Vector3();
		float fPlayerPosX = 0f;
		Vector2 v2Dir = new Vector2(1f, 0f);
		
		while (Time.time-fTime<fSec) {
			yield return new WaitForSeconds(1.5f);
			monsterID = 23;
			if (Random.Range (0, 2) == 1)	monsterID = 40;
			v3Pos = m_gameObjSkill3Effect.transform.GetChild(0).position;
			fPlayerPosX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
			v2Dir = new Vector2(1f, 0f);
			if (v3Pos.x>fPlayerPosX)	v2Dir.x = -1f;
			if (!m_bForbitAction)	MonsterGenMgr.GetInstance().GenerateMonster(monsterID, v3Pos, v2Dir, true);
		}
	}
	
	IEnumerator playSkill3() {
		AnimatorStateInfo stateInfo = new AnimatorStateInfo();
		if (m_eRoleState == eRoleState.E_DIED)	yield break;
		SetState(eRoleState.E_ATTACK);
		m_anim.Play("Skill3_Pre", 0, 0f);
		m_anim.Update(0f);
		m_rigiSelf.velocity = new Vector2(0f, m_rigiSelf.velocity.y);
		AudioController.GetInstance().PlayEffectSpace(3, m_trans.position);
		
		do {
			yield return null;
			stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
		} while (stateInfo.normalizedTime < 1f && stateInfo.IsName("Skill3_Pre"));
		m_anim.Play("Skill3", 0, 0f);
		m_anim.Update(0f);
		
		m_gameObjSkill3Effect.SetActive(true);
		StartCoroutine("createMonster", 5);
		yield return new WaitForSeconds(5f);
		m_gameObjSkill3Effect.SetActive(false);
		if (m_eRoleState != eRoleState.E_DIED) {
			SetState(eRoleState.E_PURSUIT);
			m_anim.Play("Run", 0, 0f);
			m_anim.Update(0f);
		}
	}
	
	private bool checkTriggerRangedAttack() {
		if (!m_bFirstAttack)	return false;
		float fCurTime = Time.time;
		if (m_fTimeRangedAttack == 0f)	m_fTimeRangedAttack = fCurTime;
		else if (fCurTime-m_fTimeRangedAttack>m_fRangedAttackSpaceTime && Mathf.Abs(m_trans.position.x-PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x)<m_fRangedAttackSpace) {
			m_fTimeRangedAttack = fCurTime;
			return true;
		}
		return false;
	}
	
	IEnumerator playRangedAttack() {
		AnimatorStateInfo stateInfo = new AnimatorStateInfo();
		setAnimSpeed(1f);
		m_rigiSelf.velocity = new Vector2(0f, m_rigiSelf.velocity.y);
		SetState(eRoleState.E_ATTACK);
		m_anim.Play("Skill1", 0, 0f);
		m_anim.Update(0f);
		AudioController.GetInstance().PlayEffect(1, 1f);
		
		// Waits until the animator actually reports Skill1, so normalizedTime below belongs to
		// that clip.
		yield return null;
		stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
		while (!stateInfo.IsName("Skill1")) {
			yield return null;
			stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
		}
		
		do {
			stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
			yield return null;
		} while (stateInfo.normalizedTime < 0.58f);
		// The projectile is released at 58% of the clip from the skill-effect position.
		Vector2 v2Speed = new Vector2(m_v2HammerSpeed.x, m_v2HammerSpeed.y);
		if (m_transIdle.localScale.z<0f)	v2Speed.x = -v2Speed.x;
		m_gameObjShot = CreateRangedAttack(m_gameObjSkillEffect.transform.position, v2Speed);
		
		do {
			stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
			yield return null;
		} while (stateInfo.normalizedTime < 1f);
		
		if (m_eRoleState != eRoleState.E_DIED) {
			m_anim.Play("Run", 0, 0f);
			m_anim.Update(0f);
			SetState(eRoleState.E_PURSUIT);
		}
	}
	
	private void executePursuit() {
		if (m_eRoleState == eRoleState.E_DIED)	return;
		
		float fXPlayer = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
		float fYPlayer = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;
		
		// Faces the player before deciding what to do.
		if (m_transIdle.localScale.z>0f && m_trans.position.x>fXPlayer || m_transIdle.localScale.z<0f && m_trans.position.x<fXPlayer)	ChangeDirection();
		
		// Summoning takes priority over all other actions, whatever the distance.
		if (checkTriggerSkill3()) {
			StartCoroutine("playSkill3");
			return;
		}

		// Melee box: the player is within m_fShortAttackSpace on both axes.
		if (m_trans.position.x+m_fShortAttackSpace>fXPlayer && m_trans.position.x-m_fShortAttackSpace<fXPlayer && m_trans.position.y+m_fShortAttackSpace>fYPlayer && m_trans.position.y-m_fShortAttackSpace<fYPlayer) {
			if (checkTriggerSkill()) {
				StartCoroutine("playSkill");
			}
			else {
				m_rigiSelf.velocity = new Vector2(0f, m_rigiSelf.velocity.y);
				SetState(eRoleState.E_ATTACK);
				m_anim.Play("Attack", 0, 0f);
				m_anim.Update(0f);
				m_pAttackCom.m_bEnable = false;
				// Restarting by name resets the damage windows if a swing is already running.
				StopCoroutine("playAttack");
				StartCoroutine("playAttack");
				setAnimSpeed(1f);
			}
		}
		else {
			if (checkTriggerRangedAttack()) {
				StopCoroutine("playRangedAttack");
				StartCoroutine("playRangedAttack");
			}
			else {
				// Chasing plays the animation at 2x. Velocity is rewritten only when it differs,
				// and y is zeroed.
				setAnimSpeed(2f);
				if (m_transIdle.localScale.z<0f && m_rigiSelf.velocity.x!=-m_fSpeedXPursuit)	m_rigiSelf.velocity = new Vector2(-m_fSpeedXPursuit, 0f);
				else if (m_transIdle.localScale.z>0f && m_rigiSelf.velocity.x!=m_fSpeedXPursuit)	m_rigiSelf.velocity = new Vector2(m_fSpeedXPursuit, 0f);
			}
		}
	}
	
	void CheckRoleState() {
		switch (m_eRoleState) {
		case eRoleState.E_PURSUIT:
			executePursuit();
			break;
		default:
			break;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (m_eRoleState == eRoleState.E_DIED)	return;
		
		if (!m_bForbitAction || m_eRoleState == eRoleState.E_DIED) {
			CheckRoleState();
		}
		simulateGravity();
		
		// Moving outward past a move-range edge cancels any stomp, resets the attack timer, turns
		// the boss around and resumes walking.
		if (m_rigiSelf.velocity.x>0f && m_trans.position.x>m_v2MoveRange.y || m_rigiSelf.velocity.x<0f && m_trans.position.x<m_v2MoveRange.x) {
			SetState(eRoleState.E_WALK);
			m_gameObjSkillEffect.SetActive(false);
			m_bSkillIng = false;
			m_fTimeAtkBeg = 0f;
			ChangeDirection();
			resumeMove();
			if (m_eRoleState==eRoleState.E_ATTACK) {
				m_anim.Play("Run", 0, 0f);
			}
		}
	}
	
	/// <summary>
	/// During the stomp, each enter or stay callback from the player's body collider deals
	/// m_nSkill2Atk damage.
	/// </summary>
	private void checkSkillCollider(Collider2D other) {
		if (m_bSkillIng) {
			if (other.name != GlobalDefine.PLAYER_BODY)	return;
			RoleBase role = other.GetComponentInParent<RoleBase>();
			if (role && RoleBase.eRoleType.E_PLYAER == role.RoleType && !m_bForbitAction) {
				PlayerDataMgr.GetInstance().Hit(m_nSkill2Atk);
			}
		}
	}
	
	private GameObject CreateRangedAttack(Vector2 v2Pos, Vector2 v2Speed) {
		string path = "prefab/effect/E_monster_18_Skill1";
		// The first call loads the prefab, adds TrapDrop, deactivates it and caches it as a
		// template. Every call then instantiates an active copy of that template.
		GameObject gameObj = ObjCacheMgr.GetInstance().GetObject(path) as GameObject;
		TrapDrop trapDrop = null;
		if (gameObj==null) {
			Object obj = FS.Load(path);
			gameObj = Object.Instantiate(obj) as GameObject;
			trapDrop = gameObj.AddComponent<TrapDrop>();
			gameObj.SetActive(false);
			ObjCacheMgr.GetInstance().SetObject(path, gameObj);
		}
		
		gameObj = Object.Instantiate<GameObject>(gameObj);
		gameObj.SetActive(true);
		trapDrop = gameObj.GetComponent<TrapDrop>();
		// Each projectile deals 3 damage; it is rotated 180° on y when the boss faces -x.
		trapDrop.m_nAttack = 3;
		gameObj.transform.position = m_gameObjSkillEffect.transform.position;
		m_gameObjShot = gameObj;
		if (m_transIdle.localScale.z<0f)	gameObj.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		else	gameObj.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		trapDrop.Create(new Vector3(v2Pos.x, v2Pos.y, gameObj.transform.position.z), v2Speed, GlobalDefine.eHurtType.E_HP);
		noitfyWarn(v2Pos);
		return gameObj;
	}
	
	void OnTriggerEnter2D(Collider2D other) {
		// Ignores non-trigger colliders and everything after death; stomp damage is checked before
		// base handling.
		if (!other.isTrigger || m_eRoleState == eRoleState.E_DIED)	return;
		checkSkillCollider(other);
		base.OnTriggerEnter2D(other);
		checkSkillTriggerEnter(other);
	}
	
	void OnTriggerStay2D(Collider2D other) {
		if (!other.isTrigger || m_eRoleState == eRoleState.E_DIED)	return;
		checkSkillCollider(other);
		base.OnTriggerStay2D(other);
	}
	
	void OnTriggerExit2D(Collider2D other) {
		if (!other.isTrigger || m_eRoleState == eRoleState.E_DIED)	return;
		
		base.OnTriggerExit2D(other);
	}
}
