/*
 * Drives the player character each frame: keyboard and joystick input fill a shared movement
 * vector, then Update applies hand-made gravity, ticks buffs, resets the jump counter on any
 * support, and moves the body by swimming or walking rules before stair climbing. Every role
 * change goes through SetRoleState, which runs exit and entry side effects (collider shapes,
 * effect objects, sounds) before it pushes the new state integer to the Animator. Skills, scene
 * entry, rebirth and the damage blink run as coroutines started by name. These coroutines set the
 * PlayerDataMgr flags ForbitOperate, ForbitGravity and Immortal and clear them again when the
 * animation passes fixed points. Static events tell listeners about death, rebirth, and monster
 * pause, resume and Ding.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using selneRo.Script.Battle.Effect;
using selneRo.Script.Battle.Guide;
using selneRo.Script.Battle.Terr;
using galvaTra.Audio;
using System.Globalization;

/// <summary>
/// Uses members it does not declare (m_trans, m_rigiSelf, m_anim, m_boxSelf, m_ePosState,
/// m_eRoleState, m_v2Movement, m_listLastColliderGround, m_nJumpTimes and others), so they come
/// from PlayerCollider or its bases; Init must fill them before InitData runs.
/// </summary>
public class PlayerController : PlayerCollider
{
	/// <summary>
	/// Collider on the "Body" child; every shape change to m_boxSelf is copied here so both boxes
	/// keep the same size and offset.
	/// </summary>
	protected BoxCollider2D	m_boxSelf2;
	/// <summary>
	/// x is the walk speed that GetSpeedX scales by deltaTime; y is the jump force for a standing
	/// jump. InitData replaces both from config.
	/// </summary>
	private Vector2			m_v2Speed = new Vector2(0.08f, 320f);
	/// <summary>
	/// Time.time of the last automatic shot; checkBuff fires again only after 0.5 s have passed.
	/// </summary>
	private float			m_fTimeLastShot = 0f;
	/// <summary>
	/// Shot velocity for facing right; checkBuff negates x when facing left.
	/// </summary>
	private Vector2			m_v2ShotSpeed = new Vector2(20, 0);
	/// <summary>
	/// Keyboard axes from the previous frame, used to spot the frame on which keys are let go.
	/// </summary>
	private Vector2			m_v2Input;
	private float			m_fSpeedSwim = 0.08f;
	/// <summary>
	/// Jump force used instead of m_v2Speed.y when there is horizontal input at the moment of the
	/// jump.
	/// </summary>
	private int				m_nLongJumpY = 620;
	private float			m_fClimbSpeed = 0.05f;
	/// <summary>
	/// Downward speed removed per second while airborne; for example 40 at deltaTime 0.02 removes
	/// 0.8 per frame.
	/// </summary>
	public float			m_FGravityValue = 40f;
	/// <summary>
	/// Latches once the Death state is seen, so OnNotifyDiedStart fires only once per death; Reborn
	/// clears it.
	/// </summary>
	private bool			m_bStartPlayDied = false;
	/// <summary>
	/// Extra speed per unit of input, added on each moving axis while the swim speed effect is
	/// active.
	/// </summary>
	private float			m_fForceXInWater = 10f;
	private float			m_fDragInWater = 0.1f;
	/// <summary>
	/// Tilt in degrees at full vertical input while swimming.
	/// </summary>
	private float			m_fSwimMaxRorate = 45;
    /// <summary>
    /// While true, simulateGravity adds no gravity; StopAnim sets it and ResumeAnim clears it.
    /// </summary>
    private bool			m_bStopAnim = false;
    private GameObject m_gameObjRunEffect = null;
    private GameObject m_gameObjJumpEffect = null;
    private GameObject m_gameObjDropEffect = null;
    private GameObject m_gameObjSwimEffect = null;
	/// <summary>
	/// Its activeSelf works as the swim boost flag: swimSpeed turns it on, delayHideSwimEffect
	/// turns it off, and playerMoveInWater adds the boost only while it is on.
	/// </summary>
	public GameObject m_gameObjSwimSpeedEffect = null;
    private GameObject m_gameObjHpUpEffect = null;
	private GameObject m_gameObjHpDownEffect = null;
	private GameObject m_gameObjSkillFlush = null;
	private GameObject m_gameObjSkillDing = null;
	private GameObject m_gameObjDingCollider = null;
	private GameObject m_gameObjRangedAttackEffect = null;
	private GameObject m_gameObjSkillKill = null;
	private GameObject m_gameObjWeaponOld;
	private GameObject m_gameObjWeaponNew;
	public delegate void NotifyDiedHandler();
	public delegate void NotifyRebornHandler(int nValue);
	public delegate void NotifyMonsterPauseHandler();
	public delegate void NotifyMonsterResumeHandler(int nHp);
	public delegate void NotifyMonsterDingHandler();
	/// <summary>
	/// Static, so every subscriber hears every instance. DiedStart fires when the Death state
	/// begins, Died fires after it ends with the body at rest, Reborn passes the level, and Resume
	/// passes an hp value (0 or 5 here).
	/// </summary>
	public static event NotifyDiedHandler OnNotifyDied;
	public static event NotifyDiedHandler OnNotifyDiedStart;
	public static event NotifyRebornHandler OnNotifyReborn;
	public static event NotifyMonsterPauseHandler OnNotifyMonsterPause;
	public static event NotifyMonsterResumeHandler OnNotifyMonsterResume;
	public static event NotifyMonsterDingHandler OnNotifyMonsterDing;
	/// <summary>
	/// "Body/Idle" holds the Animator. The sign of its localScale.z gives the visible facing
	/// (negative is left), and playerMove eases it toward ±1.5.
	/// </summary>
	private Transform m_transIdle = null;
	/// <summary>
	/// Set at the end of Awake; ResetController returns early until then because the cached objects
	/// are still null.
	/// </summary>
	private bool m_bInit = false;
	/// <summary>
	/// Set by Reborn. The first move or jump input clears it through rebornOpe, which also resumes
	/// the monsters.
	/// </summary>
	private bool m_bRebornPause = false;
	/// <summary>
	/// Time.time of the last jump press. While it is nonzero, gravity is reduced for up to 0.3 s of
	/// rising; OnClickJumpUp or the 0.3 s limit sets it back to 0.
	/// </summary>
	private float m_fTimePressJump = 0f;

	/// <summary>
	/// Child objects are found by fixed names, so a prefab without Body, Body/Idle or the named
	/// effect children throws here. Float config values are parsed with the invariant culture, so a
	/// decimal point reads the same whatever the device locale is.
	/// </summary>
	private void InitData()
	{
		Transform trans = m_trans.Find("Body");
		m_boxSelf2 = trans.GetComponent<BoxCollider2D>();
		// CheckCollider goes on this body collider; its trigger events are what OnEnable
		// subscribes to.
		m_boxSelf = m_trans.Find(GlobalDefine.PLAYER_BODY).GetComponent<BoxCollider2D>();
		m_trans.Find(GlobalDefine.PLAYER_BODY).gameObject.AddComponent(typeof(CheckCollider));
		m_transIdle = trans.Find("Idle");
		m_anim = m_transIdle.GetComponent<Animator>();
		gameObject.AddComponent(typeof(AfterImageComponent));

		string strValue = ConfigDataMgr.GetInstance().GetConfigData(ConfigDataMgr.eConfigType.E_F_PLAYER_SPPED_X);
		string strValueY = ConfigDataMgr.GetInstance().GetConfigData(ConfigDataMgr.eConfigType.E_F_PLAYER_SPPED_Y);
		m_v2Speed = new Vector2 (float.Parse (strValue, CultureInfo.InvariantCulture), float.Parse (strValueY, CultureInfo.InvariantCulture));
		strValue = ConfigDataMgr.GetInstance().GetConfigData(ConfigDataMgr.eConfigType.E_F_SWIM_SPEED);
		m_fSpeedSwim = float.Parse (strValue, CultureInfo.InvariantCulture);
		strValue = ConfigDataMgr.GetInstance ().GetConfigData (ConfigDataMgr.eConfigType.E_F_PLYAER_LONGJUMP_SPEED);
		// Parsed with int.Parse and no culture, so the config text must be a whole number or the
		// parse throws.
		m_nLongJumpY = int.Parse (strValue);
		strValue = ConfigDataMgr.GetInstance ().GetConfigData (ConfigDataMgr.eConfigType.E_F_CLIMB_SPEED);
		m_fClimbSpeed = float.Parse (strValue, CultureInfo.InvariantCulture);
		strValue = ConfigDataMgr.GetInstance ().GetConfigData (ConfigDataMgr.eConfigType.E_F_PLAYER_GRAVITY);
		m_FGravityValue = float.Parse (strValue, CultureInfo.InvariantCulture);
		strValue = ConfigDataMgr.GetInstance().GetConfigData(ConfigDataMgr.eConfigType.E_F_FORCEX_IN_WATER);
		m_fForceXInWater = float.Parse (strValue, CultureInfo.InvariantCulture);
		strValue = ConfigDataMgr.GetInstance().GetConfigData(ConfigDataMgr.eConfigType.E_F_DRAG_IN_WATER);
		m_fDragInWater = float.Parse (strValue, CultureInfo.InvariantCulture);
		strValue = ConfigDataMgr.GetInstance().GetConfigData(ConfigDataMgr.eConfigType.E_F_SWIM_MAX_ROTATE);
		m_fSwimMaxRorate = float.Parse (strValue, CultureInfo.InvariantCulture);
		setEffectParams ();

		// Facing left is shown by a negative z scale on Idle; ResetController and playerMove use
		// the same mapping.
		if (PlayerDataMgr.GetInstance ().CurDir == PlayerDataMgr.ePlayerDirection.E_LEFT)
			m_transIdle.localScale = new Vector3 (1.5f, 1.5f, -1.5f);
		else
			m_transIdle.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
	}

	public Vector2 GetVelocity()
	{
		return m_rigiSelf.velocity;
	}

	/// <summary>
	/// Waits one frame, then applies the velocity only if the player is not on the ground at that
	/// moment; a grounded player keeps its current velocity.
	/// </summary>
	private IEnumerator delaySetVelocity( Vector2 v2Value)
	{
		yield return 0; 
		if (m_ePosState == RoleColliderController.ePosState.E_ON_THE_GROUND)
			;
		else
			m_rigiSelf.velocity = v2Value;
	}

	public void SetVelocity(Vector2 v2Value)
	{
		StartCoroutine("delaySetVelocity", v2Value);
	}

	/// <summary>
	/// Freezes the Animator and zeroes the motion. Gravity stays off through m_bStopAnim until
	/// ResumeAnim is called.
	/// </summary>
	public void StopAnim()
	{
		m_anim.speed = 0f;
		m_bStopAnim = true;
		m_rigiSelf.velocity = new Vector2 (0, 0);
	}

	public void ResumeAnim()
	{
		m_anim.speed = 1;
		m_bStopAnim = false;
	}
	/// <summary>
	/// Caches effect objects by child name. HpUp and HpDown may be absent and stay null; the other
	/// objects must exist or the .gameObject access throws.
	/// </summary>
	private void setEffectParams()
	{
		m_gameObjRunEffect = m_trans.Find("RunEffectPos").gameObject;
		m_gameObjJumpEffect = m_trans.Find("JumpEffectPos").gameObject;
		m_gameObjJumpEffect.AddComponent(typeof(KeepPosInActive));
		m_gameObjDropEffect = m_trans.Find("DropEffectPos").gameObject;
        m_gameObjDropEffect.AddComponent(typeof(KeepPosInActive));
        // m_gameObjShieldEffect is declared outside this class and filled here; checkBuff, Reborn,
        // PlayEffectHp and the skills toggle it.
        m_gameObjShieldEffect = m_trans.Find("Attack1").gameObject;
		m_gameObjSwimEffect = m_transIdle.Find("Swim").gameObject;
		m_gameObjSkillFlush = m_transIdle.Find("E_Skill_Flush").gameObject;
		m_gameObjSkillDing = m_transIdle.Find("E_Skill_Ding").gameObject;
		m_gameObjDingCollider = m_gameObjSkillDing.transform.Find("E_Skill_Ding/Skill_Ding_2/collider_skill_ding").gameObject;
		m_gameObjRangedAttackEffect = m_trans.Find("E_Skill_RangedAttack").gameObject;
		m_gameObjSkillKill = m_trans.Find("E_Skill_Kill").gameObject;
		m_gameObjWeaponOld = m_transIdle.Find("Bip001").gameObject;
		m_gameObjWeaponNew = m_transIdle.Find("Bone028").gameObject;
		Transform trans = m_trans.Find("HpUp");
		if (trans)
			m_gameObjHpUpEffect = trans.gameObject;
		trans = m_trans.Find("HpDown");
		if (trans)
			m_gameObjHpDownEffect = trans.gameObject;
		m_gameObjSwimSpeedEffect = m_transIdle.Find("SwimSpeed").gameObject;
		// The swim speed effect sits under Idle, whose z scale flips with facing; the component
		// gets a rotation pair and a scale pair to go with it.
		AdjustPlayerDire adjustDireSwimSpeed = m_gameObjSwimSpeedEffect.AddComponent (typeof(AdjustPlayerDire)) as AdjustPlayerDire;
		adjustDireSwimSpeed.SetRotate(new Vector3(0, 180, 0), new Vector3(0, 0, 0));
		adjustDireSwimSpeed.SetScale(new Vector3(1, 1, -1), new Vector3(1, 1, 1));

	}


	/// <summary>
	/// The order matters: the base Init first, then InitData, which needs m_trans. The object is
	/// then hidden, so it stays inactive until PlaySceneIn turns it on.
	/// </summary>
	void Awake()
	{
		Init();
		InitData();
		m_bInit = true;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Gravity is added by hand to the velocity. Example at deltaTime 0.02 with gravity 40: fMinus
	/// is 0.8. Within 0.3 s of a jump press and while still rising, 55 × 0.02 = 1.1 is taken off,
	/// so fMinus becomes −0.3 and holding jump adds 0.3 of upward speed each frame.
	/// </summary>
	private void simulateGravity()
	{
		if(PlayerDataMgr.GetInstance ().ForbitGravity)
			return;
		// A grounded state with no ground colliders left means the player walked off an edge, so
		// it falls back to E_NORMAL and gravity resumes this frame.
		if (m_ePosState == RoleColliderController.ePosState.E_ON_THE_GROUND) {
			if (m_listLastColliderGround.Count <= 0)
				m_ePosState = RoleColliderController.ePosState.E_NORMAL;
		} 
			
		if (m_ePosState != RoleColliderController.ePosState.E_ON_THE_GROUND && m_ePosState != RoleColliderController.ePosState.E_ON_THE_STAIR && m_ePosState != RoleColliderController.ePosState.E_ON_THE_S_LADDER && m_ePosState != RoleColliderController.ePosState.E_ON_THE_ROPE && m_ePosState != RoleColliderController.ePosState.E_IN_THE_WATER && !m_bStopAnim) {
			// Switches to FALL only when the player is moving down without having jumped and is
			// not in a state that controls its own animation.
			if (m_nJumpTimes == 0 && m_eRoleState != eRoleState.E_DIED && m_eRoleState != eRoleState.E_FALL && m_eRoleState != eRoleState.E_HIT && m_eRoleState != eRoleState.E_DJUMP && m_eRoleState != eRoleState.E_DROP && m_rigiSelf.velocity.y < 0 && !PlayerDataMgr.GetInstance().ForbitOperate) {
				SetRoleState (eRoleState.E_FALL);
			}

			//重力加速
			float fMinus = Time.deltaTime*m_FGravityValue;
			if (m_fTimePressJump != 0f) {
				float fTimeDelay = Time.time - m_fTimePressJump;
				if (fTimeDelay < 0.3f && m_rigiSelf.velocity.y >= 0f) {
					fMinus -= Time.deltaTime * 55f;
				} else {
					m_fTimePressJump = 0f;
				}
			}
			m_rigiSelf.velocity = new Vector2 (m_rigiSelf.velocity.x, m_rigiSelf.velocity.y - fMinus);
		}
	}

	/// <summary>
	/// Drops through the platform being stood on. Only the most recent ground collider is checked,
	/// and solid E_TERR_GROUND or E_TERR_OBSTACKE_TB terrain cannot be dropped through. Clearing
	/// the list and setting a small downward speed starts the fall at once.
	/// </summary>
	private void checkAndDrop()
	{
		//横板向下移动
		if (m_ePosState == RoleColliderController.ePosState.E_ON_THE_GROUND) {
			if (m_listLastColliderGround.Count > 0) {
				TerrBase.eTerrType eType = m_listLastColliderGround [m_listLastColliderGround.Count - 1].transform.GetComponent<TerrBase> ().TerrType;
				if (eType != TerrBase.eTerrType.E_TERR_GROUND && eType != TerrBase.eTerrType.E_TERR_OBSTACKE_TB) {
					m_ePosState = RoleColliderController.ePosState.E_NORMAL;
					m_listLastColliderGround.Clear ();
					m_rigiSelf.velocity = new Vector2 (m_rigiSelf.velocity.x, -0.5f);
				}
			}
		} else if (m_ePosState == RoleColliderController.ePosState.E_ON_THE_S_LADDER && m_colliderSLadder != null) {
			m_ePosState = RoleColliderController.ePosState.E_NORMAL;
			m_listLastColliderGround.Clear ();
		}
	}

	/// <summary>
	/// Keyboard path. m_v2Movement is written only when an axis is nonzero, so a resting keyboard
	/// does not overwrite joystick input. A release is found by comparing with last frame's axes
	/// and goes through OnJoystickMoveEnd, the same as a joystick release.
	/// </summary>
	private void checkKeyInput()
	{
        if (PlayerDataMgr.GetInstance().ForbitOperate || PlayerDataMgr.GetInstance().ForbitMove) return;
		float fPosH = Input.GetAxis ("Horizontal");
		float fPosV = Input.GetAxis ("Vertical");
		if (fPosH != 0 || fPosV != 0) {
			m_v2Movement.x = fPosH;
			m_v2Movement.y = fPosV;
			rebornOpe ();
			// Only rightward keyboard input moves the guide steps on.
			if (fPosH != 0 && fPosH > 0) {
				//虚拟按键也要通知
				GuideMgr.GetInstance ().NextGuide (GuideMgr.eGuideStep.E_STEP_MOVE);
				GuideMgr.GetInstance ().NextGuide (GuideMgr.eGuideStep.E_STEP_ATTACK_PIG2);
				GuideMgr.GetInstance ().NextGuide (GuideMgr.eGuideStep.E_STEP_ATTACK_BIRD4);
			}
		} else {
			if (m_v2Input.x != 0 || m_v2Input.y != 0)
				OnJoystickMoveEnd (null);
		}
		m_v2Input = new Vector2 (fPosH, fPosV);
	}

	/// <summary>
	/// A timed buff expires when Time.time − fTimeBeg exceeds fEffectTime. An fTimeBeg of 0 means
	/// its timer has not started, so the buff is neither expired nor acted on here.
	/// </summary>
	private void checkBuff()
	{
		//中毒
		BuffMgr.BuffData buffData = PlayerDataMgr.GetInstance ().GetBuffData (BuffMgr.eBuffType.E_SLOW);
		if (buffData != null && buffData.fTimeBeg != 0) {
			if (Time.time - buffData.fTimeBeg > buffData.fEffectTime) {
				PlayerDataMgr.GetInstance ().RemoveBuff (BuffMgr.eBuffType.E_SLOW);
				// Expiry of the slow buff also returns the Animator to normal speed.
				if (m_anim) {
					m_anim.speed = 1;
				}
			}
		}

		//混乱
		buffData = PlayerDataMgr.GetInstance ().GetBuffData (BuffMgr.eBuffType.E_CONFUSION);
		if (buffData != null && buffData.fTimeBeg != 0) {
			if (Time.time - buffData.fTimeBeg > buffData.fEffectTime) {
				PlayerDataMgr.GetInstance ().RemoveBuff (BuffMgr.eBuffType.E_CONFUSION);
			}
		}

		//盾牌
		buffData = PlayerDataMgr.GetInstance ().GetBuffData (BuffMgr.eBuffType.E_SHIELD);
		// The shield has no timer here; its effect is switched on again every frame unless the
		// Ding skill animation is playing.
		if (buffData != null) {
			AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
				if(!info.IsName(GlobalDefine.ANIM_NAME_SKILL_DING))
					m_gameObjShieldEffect.SetActive(true);
		}

		//子弹
		buffData = PlayerDataMgr.GetInstance ().GetBuffData (BuffMgr.eBuffType.E_ATTACK1);
		if (buffData != null && buffData.fTimeBeg != 0) {
			float fTimeDelay = Time.time - buffData.fTimeBeg;
			if (fTimeDelay > buffData.fEffectTime) {
				PlayerDataMgr.GetInstance ().RemoveBuff (BuffMgr.eBuffType.E_ATTACK1);
				if(m_gameObjRangedAttackEffect != null)
					m_gameObjRangedAttackEffect.SetActive (false);
			} else {
				// One shot every 0.5 s while the buff lasts. For example, with the last shot at
				// 10.0, a frame at 10.4 fires nothing and a frame at 10.52 fires and stores 10.52.
				if (Time.time - m_fTimeLastShot > 0.5f) {
					
					Vector2 v2Speed = new Vector2 (m_v2ShotSpeed.x, m_v2ShotSpeed.y);
					if (m_transIdle.localScale.z < 0f) 
						v2Speed.x = -v2Speed.x;
					CreateRangedAttack (m_gameObjRangedAttackEffect.transform.position, v2Speed);
					m_fTimeLastShot = Time.time;
				}
			}
		}

		//幽灵
		buffData = PlayerDataMgr.GetInstance().GetBuffData(BuffMgr.eBuffType.E_GHOST);
		// While the ghost buff is active, the afterimage gets the time left. When the buff is
		// missing or over, the object's AudioSource is switched off.
		if (buffData != null && buffData.fTimeBeg != 0)
        {
            float fTimeUsed = Time.time - buffData.fTimeBeg;
			if (fTimeUsed > buffData.fEffectTime)
            {
                PlayerDataMgr.GetInstance().RemoveBuff(BuffMgr.eBuffType.E_GHOST);
				GetComponent<AudioSource> ().enabled = false;
			}
			else
            {
				playGhostEffect(buffData.fEffectTime - fTimeUsed);
            }
		}else{
			GetComponent<AudioSource> ().enabled = false;
		}
			
		// Automatic attack: when the player is not moving, airborne, swimming, climbing, hit or
		// dead, Attack restarts from frame 0. That happens once the clip has finished
		// (normalizedTime ≥ 1) and no scene-in, Free, Drop, Ding or Flush animation is showing, so
		// an idle player attacks over and over.
		if (m_eRoleState != eRoleState.E_DJUMP && m_eRoleState != eRoleState.E_DIED && m_eRoleState != eRoleState.E_JUMP && m_eRoleState != eRoleState.E_LJUMP && m_eRoleState != eRoleState.E_DROP && m_eRoleState != eRoleState.E_HIT && m_eRoleState != eRoleState.E_SWIM && m_eRoleState != eRoleState.E_CLIMB && m_eRoleState != eRoleState.E_CLIMB_IDLE && m_eRoleState != eRoleState.E_FALL && m_eRoleState != eRoleState.E_WALK) {
			AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
			if ((!info.IsName ("Attack") || (info.IsName ("Attack") && info.normalizedTime >= 1.0f)) && (!info.IsName ("SceneIn") && !info.IsName ("Free") && !info.IsName ("Drop") && !info.IsName (GlobalDefine.ANIM_NAME_SKILL_DING)) && !info.IsName (GlobalDefine.ANIM_NAME_SKILL_FLUSH)) {
				SetRoleState (eRoleState.E_ATTACK);
				m_anim.Play ("Attack", 0, 0f);
			}
		}
	}

	/// <summary>
	/// Called every frame while the ghost buff runs, passing the remaining duration and a fixed
	/// intensity and step.
	/// </summary>
	private void playGhostEffect(float fDuration){
		float fMaxIntensity = 0.2f;
		float fTimeAdd = 0.6f;
		m_trans.GetComponent<AfterImageComponent> ().Play (fDuration, fMaxIntensity, fTimeAdd);
	}

	/// <summary>
	/// Any support (ground, rope, slanted ladder, stair) resets the jump counter, which gives back
	/// both jumps of jumpNormal.
	/// </summary>
	private void checkPosState()
	{
		//设置跳跃次数
		if (m_ePosState == RoleColliderController.ePosState.E_ON_THE_GROUND || m_ePosState == RoleColliderController.ePosState.E_ON_THE_ROPE || m_ePosState == RoleColliderController.ePosState.E_ON_THE_S_LADDER || m_ePosState == RoleColliderController.ePosState.E_ON_THE_STAIR) {
			m_nJumpTimes = 0;
		}
	}

	/// <summary>
	/// Input is read first so this frame's movement uses it. Gravity is changed before playerMove
	/// so the new y speed is kept when the x speed is written.
	/// </summary>
	private void Update () 
	{
		checkKeyInput();
		simulateGravity();
		checkBuff ();
		checkPosState ();
		playerMove ();
		moveOnStair ();
	}

	/// <summary>
	/// Same drop-through test as checkAndDrop, but called from outside. It skips a dead player,
	/// keeps any downward speed already present, and forces the Drop animation and state;
	/// Update(0f) makes the Animator take the new state at once.
	/// </summary>
	public void HitDrop()
	{
		if (m_ePosState == RoleColliderController.ePosState.E_ON_THE_GROUND) {
			if (m_listLastColliderGround.Count > 0 && m_eRoleState != eRoleState.E_DIED) {
				TerrBase.eTerrType eType = m_listLastColliderGround [m_listLastColliderGround.Count - 1].transform.GetComponent<TerrBase> ().TerrType;
				if (eType != TerrBase.eTerrType.E_TERR_GROUND && eType != TerrBase.eTerrType.E_TERR_OBSTACKE_TB) {
					m_ePosState = RoleColliderController.ePosState.E_NORMAL;
					m_listLastColliderGround.Clear ();
					if (m_rigiSelf.velocity.y >= 0)
						m_rigiSelf.velocity = new Vector2 (m_rigiSelf.velocity.x, -0.5f);
					m_anim.Play ("Drop", 0, 0f);
					m_anim.Update (0f);
					SetRoleState (eRoleState.E_DROP);
				}
			}
		}
	}

	public void Reborn( eRoleState eState, int nLevel)
	{
		// Immortality set here ends through rebornOpe: the first input starts a 3 s damage blink,
		// and effectHp clears Immortal at its end if input is unlocked.
		PlayerDataMgr.GetInstance().Immortal = true;
		m_bRebornPause = true;
		setRunEffect();
		m_nJumpTimes = 0;
		m_bStartPlayDied = false;
		SetRoleState(eState);
        m_gameObjShieldEffect.SetActive(false);
        m_listLastColliderGround.Clear();
        m_gameObjWeaponNew.SetActive(false);
		m_gameObjRangedAttackEffect.SetActive(false);
		if (OnNotifyReborn != null)
			OnNotifyReborn(nLevel);
		// Out of water the SceneIn animation plays and playAnimReborn locks and then unlocks
		// input. In water only the input lock is lifted.
		if (m_ePosState != RoleColliderController.ePosState.E_IN_THE_WATER) {
			m_ePosState = RoleColliderController.ePosState.E_NORMAL;
			m_anim.Play ("SceneIn",0,0f);
			m_anim.Update (0f);
			StartCoroutine("playAnimReborn");
		} else {
			PlayerDataMgr.GetInstance().ForbitOperate = false;
		}
	}

	/// <summary>
	/// Locks input, shows the drop effect after 0.2 s, then polls each frame until SceneIn ends or
	/// is left, then forces Idle and unlocks.
	/// </summary>
	private IEnumerator playAnimReborn()
	{
		PlayerDataMgr.GetInstance().ForbitOperate = true;
		PlayerDataMgr.GetInstance().Immortal = true;
		yield return new WaitForSeconds(0.2f);
		StartCoroutine("playEffectDrop");
		while (true) {
			yield return null;
			AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
			if (info.IsName("SceneIn") && info.normalizedTime < 1.0f){
			}
            else
            {
                m_anim.Play("Idle", 0, 0f);
                PlayerDataMgr.GetInstance().ForbitOperate = false;
                break;
            }
        }; 
	}

	/// <summary>
	/// Death has two phases. The first frame in the Death state fires OnNotifyDiedStart. After the
	/// clip ends, OnNotifyDied fires only when the body lies on the ground, sits in water, or is
	/// below the configured minimum Y, so a player dying in the air waits until it lands or falls
	/// far enough.
	/// </summary>
	void LateUpdate()
	{
		if (m_eRoleState == eRoleState.E_DIED) {
			AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo (0);
			if (!m_bStartPlayDied) {
				if (info.IsName ("Death")) {
					m_bStartPlayDied = true;
					if (null != OnNotifyDiedStart)
						OnNotifyDiedStart ();
				}
			} else {
				//死亡播放完了
				if(info.normalizedTime > 1.0f){
					// Nothing here latches this branch, so it fires again on each LateUpdate while
					// these conditions hold. The minimum Y is read and parsed from config each
					// time.
					if(m_ePosState == RoleColliderController.ePosState.E_ON_THE_GROUND || m_ePosState == RoleColliderController.ePosState.E_IN_THE_WATER || m_trans.position.y < float.Parse(ConfigDataMgr.GetInstance ().GetConfigData(ConfigDataMgr.eConfigType.E_F_MIN_DIED_POSY), CultureInfo.InvariantCulture)){
						if (OnNotifyDied != null)
							OnNotifyDied ();
						// 屏蔽怪物。
						OnNotifyMonsterPause();
						AudioController.GetInstance().StopMoveSound();
					}
				}
			}
		}

		//开场动画
		if (!PlayerDataMgr.GetInstance().IsEndSceneIn) {
			AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
			if(!info.IsName("SceneIn")){
				PlayerDataMgr.GetInstance().ForbitOperate = false;
				PlayerDataMgr.GetInstance().IsEndSceneIn = true;
			}
		}
	}

	/// <summary>
	/// Stair climbing moves the transform directly, ignoring inputs within ±0.2. Each frame moves a
	/// fixed m_fClimbSpeed, not scaled by deltaTime. A step that would reach the stair limits is
	/// skipped whole: with speed 0.05, y 3.97 and a maximum of 4.0, 4.02 fails the test and y stays
	/// at 3.97.
	/// </summary>
	private void moveOnStair()
	{

		if (m_ePosState == RoleColliderController.ePosState.E_ON_THE_STAIR) {
			if (m_v2Movement.y > 0.2f || m_v2Movement.y < -0.2f) {
				SetRoleState (eRoleState.E_CLIMB);
				float fY = m_v2Movement.y > 0 ? m_fClimbSpeed : -m_fClimbSpeed;
				float fYValue = m_trans.position.y + fY;
				if (fYValue < m_fStairsMaxY && fYValue > m_fStairsMinY) {
					m_trans.position = new Vector3(m_trans.position.x, fYValue, m_trans.position.z);
				}
			} else {
				if (m_eRoleState != eRoleState.E_DIED)
					SetRoleState (eRoleState.E_CLIMB_IDLE);
			}
		}
	}

	/// <summary>
	/// Result is speed × deltaTime, scaled by the slow buff value when that is nonzero. Example:
	/// speed 5 at deltaTime 0.02 gives 0.1, and a slow value of 0.5 makes it 0.05. Callers use the
	/// result directly as a velocity.
	/// </summary>
	private float GetSpeedX(bool bSwim = false)
	{
		float fValue = m_v2Speed.x;
		if (bSwim)
			fValue = m_fSpeedSwim;
		fValue *= Time.deltaTime;
		float fRate = PlayerDataMgr.GetInstance ().GetBuffValue (BuffMgr.eBuffType.E_SLOW);
		if (fRate != 0) {
			fValue *= fRate;
		}

		return fValue;
	}

	/// <summary>
	/// Turning the effect off and back on one frame later restarts it facing the new way.
	/// </summary>
	private IEnumerator playEffectRun()
	{
		m_gameObjRunEffect.SetActive (false);
		yield return null;
		m_gameObjRunEffect.SetActive (true);
	}

	/// <summary>
	/// Records the position every frame while swimming. Each axis can be blocked on its own by the
	/// swim forbid types, and a change of direction also flips the swim collider. Example: swim
	/// speed 3 at deltaTime 0.02 gives 0.06; at full input it becomes 1.2 after the ×20, and with
	/// the boost active and a water force of 10 it becomes 11.2.
	/// </summary>
	private void playerMoveInWater(){
		PlayerDataMgr.GetInstance ().Record (m_trans.position, eRoleState.E_SWIM, 0);
		if (m_v2Movement.x != 0 || m_v2Movement.y != 0) {
			AudioController.GetInstance().StopMoveSound();
			AudioController.GetInstance().PlayMoveSound(AudioController.eAudioItem.E_SOUND_09);
			float fForceX = 0f;
			float fForceY = 0f;
			if (m_v2Movement.x > 0) {
				if (m_eForbitMoveType1 != eForbitMoveType.E_FORBIT_SWIM_R)
					fForceX = GetSpeedX (true) * m_v2Movement.x;
				if (PlayerDataMgr.GetInstance().CurDir != PlayerDataMgr.ePlayerDirection.E_RIGHT) {
					PlayerDataMgr.GetInstance().CurDir = PlayerDataMgr.ePlayerDirection.E_RIGHT;
					setSwimBoxCollider();
				}
			} else if (m_v2Movement.x < 0) {
				if (m_eForbitMoveType1 != eForbitMoveType.E_FORBIT_SWIM_L)
					fForceX = GetSpeedX (true) * m_v2Movement.x;
				if (PlayerDataMgr.GetInstance().CurDir != PlayerDataMgr.ePlayerDirection.E_LEFT) {
					PlayerDataMgr.GetInstance().CurDir = PlayerDataMgr.ePlayerDirection.E_LEFT;
					setSwimBoxCollider();
				}
			}
			if (m_v2Movement.y > 0) {
				if (m_eForbitMoveType2 != eForbitMoveType.E_FORBIT_SWIM_T)
					fForceY = GetSpeedX (true) * m_v2Movement.y;
			} else if (m_v2Movement.y < 0) {
				if (m_eForbitMoveType2 != eForbitMoveType.E_FORBIT_SWIM_D)
					fForceY = GetSpeedX (true) * m_v2Movement.y;
			}
			// Tilt follows vertical input and is mirrored when facing left, so swimming up always
			// points the nose up.
			float fRotate = m_fSwimMaxRorate * m_v2Movement.y;
			if (PlayerDataMgr.GetInstance().CurDir == PlayerDataMgr.ePlayerDirection.E_LEFT)
				fRotate = -fRotate;
			m_trans.localEulerAngles = new Vector3(m_trans.localEulerAngles.x, m_trans.localEulerAngles.y, fRotate);
			fForceX *= 20;
			fForceY *= 20;
			if (m_gameObjSwimSpeedEffect.activeSelf) {
				if (fForceX != 0)
					fForceX += m_v2Movement.x * m_fForceXInWater;
				if (fForceY != 0)
					fForceY += m_v2Movement.y * m_fForceXInWater;
			}
			m_rigiSelf.velocity = new Vector2 (fForceX, fForceY);
		} else {
			// No input means a full stop; gravity does not act in water, so the player hovers.
			m_rigiSelf.velocity = new Vector2 (0, 0);
		}
	}

	/// <summary>
	/// Yaw 90 for right and 270 for left turns the ranged attack effect to face the player's
	/// direction.
	/// </summary>
	private void setRangedAttackEffect(){
		if (PlayerDataMgr.GetInstance().CurDir == PlayerDataMgr.ePlayerDirection.E_RIGHT)
			m_gameObjRangedAttackEffect.transform.localEulerAngles = new Vector3(0,90,0);
		else
			m_gameObjRangedAttackEffect.transform.localEulerAngles = new Vector3(0,270,0);
	}

	/// <summary>
	/// Only the stored direction flips here; playerMove eases the visible Idle scale over the
	/// following frames, and the run effect restarts if the player is walking.
	/// </summary>
	private void changeDire()
	{
		if (PlayerDataMgr.GetInstance().CurDir == PlayerDataMgr.ePlayerDirection.E_LEFT)
			PlayerDataMgr.GetInstance().CurDir = PlayerDataMgr.ePlayerDirection.E_RIGHT;
		else 
			PlayerDataMgr.GetInstance ().CurDir = PlayerDataMgr.ePlayerDirection.E_LEFT;
		setRunEffect ();
		setRangedAttackEffect();
		if (m_eRoleState == eRoleState.E_WALK) {
			StopCoroutine ("playEffectRun");
			StartCoroutine ("playEffectRun");
		}
	}

	/// <summary>
	/// Vertical input below −0.8 counts as a down press. jumpNormal uses the same threshold to drop
	/// through, and here it stops horizontal movement and leaves WALK.
	/// </summary>
	private void playerMoveNormal()
	{
		if(m_v2Movement.y > -0.8){
			if (m_v2Movement.x != 0) {
				if (m_eRoleState != eRoleState.E_DIED && m_ePosState == RoleColliderController.ePosState.E_ON_THE_GROUND)
					PlayerDataMgr.GetInstance ().Record (m_trans.position, eRoleState.E_NORMAL, 0);
				float fSpeedX = 0f;
				float fValue = PlayerDataMgr.GetInstance().GetBuffValue(BuffMgr.eBuffType.E_CONFUSION);
				// Any nonzero confusion value negates the stored input itself, not just a copy, so
				// the flip is written back into m_v2Movement.
				if (fValue != 0) m_v2Movement.x = -m_v2Movement.x;
				
				if (m_v2Movement.x > 0) {
					if (m_eForbitMoveType1 != eForbitMoveType.E_FORBIT_MOVE_R)
						fSpeedX = GetSpeedX (false);
					if (PlayerDataMgr.GetInstance ().CurDir != PlayerDataMgr.ePlayerDirection.E_RIGHT) {
						changeDire ();
					}
				} else {
					if (m_eForbitMoveType1 != eForbitMoveType.E_FORBIT_MOVE_L)
						fSpeedX = -GetSpeedX (false);
					if (PlayerDataMgr.GetInstance ().CurDir != PlayerDataMgr.ePlayerDirection.E_LEFT) {
						changeDire ();
					}
				}
				if (m_ePosState != RoleColliderController.ePosState.E_ON_THE_ROPE && m_ePosState != RoleColliderController.ePosState.E_ON_THE_STAIR) {
					// In the elastic state the input can only raise speed in its own direction.
					// For example, velocity.x 8 with fSpeedX 0.1 is kept, while −3 is replaced by
					// 0.1, so an outside push keeps its momentum.
					if (PlayerDataMgr.GetInstance().IsElasticState) {
						if ((m_rigiSelf.velocity.x < fSpeedX && fSpeedX > 0f) || (m_rigiSelf.velocity.x > fSpeedX && fSpeedX < 0f))
							m_rigiSelf.velocity = new Vector2 (fSpeedX, m_rigiSelf.velocity.y);
					} else
						m_rigiSelf.velocity = new Vector2 (fSpeedX, m_rigiSelf.velocity.y);
					// On a slanted ladder the vertical speed follows the line through the ladder's
					// first two children. With ends (0,0) and (4,2) the slope is 0.5, so vx 0.1
					// gives vy 0.05; both branches compute the same slope.
					if (m_ePosState == RoleColliderController.ePosState.E_ON_THE_S_LADDER && m_colliderSLadder != null) {
						Vector2 v2Left = m_colliderSLadder.transform.GetChild(0).position;
						Vector2 v2Right = m_colliderSLadder.transform.GetChild(1).position;

						if (PlayerDataMgr.GetInstance().CurDir == PlayerDataMgr.ePlayerDirection.E_RIGHT) {
							float fY = m_rigiSelf.velocity.x * (v2Right.y - v2Left.y) / (v2Right.x - v2Left.x);
							m_rigiSelf.velocity = new Vector2 (m_rigiSelf.velocity.x, fY);
						} else {
							float fY = m_rigiSelf.velocity.x * (v2Left.y - v2Right.y) / (v2Left.x - v2Right.x);
							m_rigiSelf.velocity = new Vector2 (m_rigiSelf.velocity.x, fY);
						}
					}
					// Walking state and its sound apply only while not jumping or falling; in the
					// air the move sound is stopped instead.
					if (m_eRoleState != eRoleState.E_JUMP && m_eRoleState != eRoleState.E_LJUMP && m_eRoleState != eRoleState.E_DJUMP && m_eRoleState != eRoleState.E_FALL) {
						SetRoleState(eRoleState.E_WALK);
						AudioController.GetInstance().PlayMoveSound(AudioController.eAudioItem.E_SOUND_10);
					}
					else
					{
						AudioController.GetInstance().StopMoveSound();
					}
				}
			} else {
				// Horizontal speed is kept when gravity is forbidden or in the elastic state, so
				// skills and outside pushes are not cancelled by idle input.
				if (!PlayerDataMgr.GetInstance ().ForbitGravity && !PlayerDataMgr.GetInstance ().IsElasticState) 
					m_rigiSelf.velocity = new Vector2 (0, m_rigiSelf.velocity.y);
				if (m_ePosState == RoleColliderController.ePosState.E_ON_THE_S_LADDER)
					m_rigiSelf.velocity = new Vector2 (0, 0);
			}
		} else {
			if (m_eRoleState == eRoleState.E_WALK) {
				SetRoleState (eRoleState.E_NORMAL);
			}
			if (!PlayerDataMgr.GetInstance ().ForbitGravity && !PlayerDataMgr.GetInstance ().IsElasticState) 
				m_rigiSelf.velocity = new Vector2 (0, m_rigiSelf.velocity.y);
			if (m_ePosState == RoleColliderController.ePosState.E_ON_THE_S_LADDER)
				m_rigiSelf.velocity = new Vector2 (0, 0);
		}
	}

	/// <summary>
	/// Mirrors the run effect with a negative x scale when facing left.
	/// </summary>
	private void setRunEffect(){
		if (PlayerDataMgr.GetInstance().CurDir == PlayerDataMgr.ePlayerDirection.E_RIGHT){
			m_gameObjRunEffect.transform.localScale = new Vector3 (1, 1, 1);
			m_gameObjRunEffect.transform.localEulerAngles = new Vector3 (0, 0, 0);
		}
		else{
			m_gameObjRunEffect.transform.localScale = new Vector3 (-1, 1, 1);
			m_gameObjRunEffect.transform.localEulerAngles = new Vector3 (0, 0, 0);
		}
	}

	/// <summary>
	/// Swimming uses a wide, short box moved forward by 0.18 toward the facing side; the Body
	/// collider copies it.
	/// </summary>
	private void setSwimBoxCollider(){
		if(PlayerDataMgr.GetInstance().CurDir == PlayerDataMgr.ePlayerDirection.E_RIGHT)
			m_boxSelf.offset = new Vector2(0.18f, 0.1f);
		else
			m_boxSelf.offset = new Vector2(-0.18f, 0.1f);
		m_boxSelf.size = new Vector2 (1.13f, 0.47f);
		m_boxSelf2.offset = m_boxSelf.offset;
		m_boxSelf2.size = m_boxSelf.size;
	}

	/// <summary>
	/// Swimming rules apply only when the position is in water and the role is SWIM; every other
	/// case, including ropes and ladders, uses the walking rules.
	/// </summary>
	private void playerMove()
	{

		if (m_ePosState == RoleColliderController.ePosState.E_IN_THE_WATER && m_eRoleState == eRoleState.E_SWIM) {
			playerMoveInWater ();
		} else {
			playerMoveNormal ();
		}


			// The facing flip is eased by 0.3 per frame, so 1.5 to −1.5 takes about ten frames. If
			// float error carries the value past the target, the else branch snaps it to exactly
			// ±1.5 so the inequality test stops.
			if (PlayerDataMgr.GetInstance().CurDir == PlayerDataMgr.ePlayerDirection.E_RIGHT 
				&& m_transIdle.localScale.z != 1.5f) {
				if (m_transIdle.localScale.z < 1.5f)
					m_transIdle.localScale = new Vector3 (m_transIdle.localScale.x, m_transIdle.localScale.y, m_transIdle.localScale.z + 0.3f);
				else
					m_transIdle.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
			} else if (PlayerDataMgr.GetInstance().CurDir == PlayerDataMgr.ePlayerDirection.E_LEFT 
				&& m_transIdle.localScale.z != -1.5f) {
				if (m_transIdle.localScale.z > -1.5f)
					m_transIdle.localScale = new Vector3 (m_transIdle.localScale.x, m_transIdle.localScale.y, m_transIdle.localScale.z - 0.3f);
				else
					m_transIdle.localScale = new Vector3 (1.5f, 1.5f, -1.5f);
			}
	}

	/// <summary>
	/// Subscriptions match OnDisable exactly. Because Awake hides the object, the handlers are
	/// attached only while the player is shown.
	/// </summary>
	void OnEnable()
	{
		EasyJoystick.On_JoystickMove += OnJoystickMove;
		EasyJoystick.On_JoystickMoveEnd += OnJoystickMoveEnd;
		CheckCollider.OnNotifyTriggerEnter += new CheckCollider.NotifyOnTriggerEnter (triggerEnter);
		CheckCollider.OnNotifyTriggerExit += new CheckCollider.NotifyOnTriggerExit (triggerExit);
		CheckCollider.OnNotifyTriggerStay += new CheckCollider.NotifyOnTriggerStay (triggerStay);
		BossRhino.OnNotifyBossDiedStart += OnNotifyBossDiedStart;
		BossSnake.OnNotifyBossDiedStart += OnNotifyBossDiedStart;
		BossLeopard.OnNotifyBossDiedStart += OnNotifyBossDiedStart;
		if (m_anim)
		{
			m_anim.speed = 1;
		}
	}

	void OnDisable() {
		EasyJoystick.On_JoystickMove -= OnJoystickMove;
		EasyJoystick.On_JoystickMoveEnd -= OnJoystickMoveEnd;
		// Removing a freshly created delegate works because delegates compare equal when they have
		// the same target and method.
		CheckCollider.OnNotifyTriggerEnter -= new CheckCollider.NotifyOnTriggerEnter (triggerEnter);
		CheckCollider.OnNotifyTriggerExit -= new CheckCollider.NotifyOnTriggerExit (triggerExit);
		CheckCollider.OnNotifyTriggerStay -= new CheckCollider.NotifyOnTriggerStay (triggerStay);
		BossRhino.OnNotifyBossDiedStart -= OnNotifyBossDiedStart;
		BossSnake.OnNotifyBossDiedStart -= OnNotifyBossDiedStart;
		BossLeopard.OnNotifyBossDiedStart -= OnNotifyBossDiedStart;
	}

	/// <summary>
	/// Free is one of the animations the automatic attack in checkBuff will not interrupt.
	/// </summary>
	private void OnNotifyBossDiedStart( int nValue)
	{
		m_anim.Play ("Free");
	}

	/// <summary>
	/// Ends movement and starts levelling the swim tilt. It is ignored while the object is inactive
	/// or input is locked.
	/// </summary>
	void OnJoystickMoveEnd(MovingJoystick move) {
		if (!gameObject.activeSelf || PlayerDataMgr.GetInstance ().ForbitOperate || PlayerDataMgr.GetInstance().ForbitMove)
			return;
		endOperate ();
		StartCoroutine ("autoResumeSwimZ");
	}

	/// <summary>
	/// First input after a rebirth resumes the monsters and starts a 3 s damage blink; the flag
	/// keeps this to one run.
	/// </summary>
	private void rebornOpe(){
		if (m_bRebornPause) {
			OnNotifyMonsterResume(0);
			m_bRebornPause = false;
			PlayEffectHp(false, 3f);
		}
	}

	/// <summary>
	/// Stick values are used as they come. A centred stick (x 0, y not below −0.8) while walking
	/// ends the walk, and stopping autoResumeSwimZ keeps the tilt levelling from fighting active
	/// steering.
	/// </summary>
	void OnJoystickMove(MovingJoystick move) {
		if (!gameObject.activeSelf || PlayerDataMgr.GetInstance ().ForbitOperate || PlayerDataMgr.GetInstance().ForbitMove)
			return;
		m_v2Movement = move.joystickAxis;
		rebornOpe ();
		if (m_v2Movement.y >= -0.8 && m_eRoleState == eRoleState.E_WALK && m_v2Movement.x == 0) {
			endOperate ();
		}
		if (m_v2Movement.x != 0) {
			//虚拟按键也要通知
			GuideMgr.GetInstance ().NextGuide (GuideMgr.eGuideStep.E_STEP_MOVE);
			GuideMgr.GetInstance ().NextGuide (GuideMgr.eGuideStep.E_STEP_ATTACK_PIG2);
			GuideMgr.GetInstance ().NextGuide (GuideMgr.eGuideStep.E_STEP_ATTACK_BIRD4);
		}

		StopCoroutine ("autoResumeSwimZ");
	}

	/// <summary>
	/// Euler angles read back in 0–360, so a downward tilt shows as 270–360. Angles at 270 or above
	/// rise by 2 toward 360 and wrap to 0; smaller ones fall by 2. Within 2° of zero the angle
	/// snaps to 0: for example 359 → 361, read back as 1, then snapped to 0, and the loop ends.
	/// </summary>
	private IEnumerator autoResumeSwimZ()
	{
		float fz = 2f;
		while (m_trans.localEulerAngles.z != 0) {
			if (m_trans.localEulerAngles.z < fz && m_trans.localEulerAngles.z > -fz)
				m_trans.localEulerAngles = new Vector3 (m_trans.localEulerAngles.x, m_trans.localEulerAngles.y, 0);
			if (m_trans.localEulerAngles.z < 0 || m_trans.localEulerAngles.z >= 270) {
				m_trans.localEulerAngles = new Vector3 (m_trans.localEulerAngles.x, m_trans.localEulerAngles.y, m_trans.localEulerAngles.z + fz);
				yield return null;
			} else if (m_trans.localEulerAngles.z > 0) {
				m_trans.localEulerAngles = new Vector3 (m_trans.localEulerAngles.x, m_trans.localEulerAngles.y, m_trans.localEulerAngles.z - fz);
				yield return null;
			}
		}
	}
	//结束操作
	public override void endOperate()
	{
		AudioController.GetInstance().StopMoveSound();
		m_v2Movement.x = 0;
		m_v2Movement.y = 0;
		if (m_rigiSelf != null) {
			if (m_eRoleState == eRoleState.E_SWIM)
				m_rigiSelf.velocity = new Vector2 (0, 0);
			else
				m_rigiSelf.velocity = new Vector2 (0, m_rigiSelf.velocity.y);
			if (m_ePosState == RoleColliderController.ePosState.E_ON_THE_S_LADDER)
				m_rigiSelf.velocity = new Vector2 (0, 0);
		}
		if (m_eRoleState == eRoleState.E_WALK)
			SetRoleState (eRoleState.E_NORMAL);
	}

	public eRoleState GetRoleState()
	{
		return m_eRoleState;
	}

	/// <summary>
	/// Same polling pattern as playAnimReborn, but the input lock starts only after the 0.5 s wait;
	/// until then LateUpdate's intro check may already have unlocked it.
	/// </summary>
	private IEnumerator playAnimSceneIn()
	{
		yield return new WaitForSeconds(0.5f);
		StartCoroutine("playEffectDrop");
		PlayerDataMgr.GetInstance().ForbitOperate = true;
		while (true) {
			yield return null;
			AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
			if (info.IsName("SceneIn") && info.normalizedTime < 1.0f)
			{
			}
			else
			{
				m_anim.Play("Idle", 0, 0f);
				PlayerDataMgr.GetInstance().ForbitOperate = false;
				break;
			}
		}; 
	}

	/// <summary>
	/// Activating the object runs OnEnable first. Update(1f) advances the new SceneIn state by one
	/// second at once before the polling coroutine starts.
	/// </summary>
	public void PlaySceneIn()
	{
		gameObject.SetActive(true);
		m_anim.Play("SceneIn", 0, 0f);
		m_anim.Update(1f);
		StartCoroutine("playAnimSceneIn");
	}

	/// <summary>
	/// Plays the landing sound and shows the drop effect for 0.5 s.
	/// </summary>
	private IEnumerator playEffectDrop()
	{
		AudioController.GetInstance().PlayEffect(AudioController.eAudioItem.E_SOUND_08);
		m_gameObjDropEffect.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		m_gameObjDropEffect.SetActive(false);
	}

	/// <summary>
	/// Restarts the effect so each landing shows its full 0.5 s even if the previous one is still
	/// running.
	/// </summary>
	public override void DropOnGround()
	{
		StopCoroutine("playEffectDrop");
		StartCoroutine("playEffectDrop");
	}

	/// <summary>
	/// Standing box, copied to the Body collider; the transform's z angle is also set.
	/// </summary>
	protected override void resetPlayerBoxCollider ()
	{
		m_boxSelf.offset = new Vector2(-0.04f, 0.25f);
		m_boxSelf.size = new Vector2 (0.63f, 1.62f);
		m_boxSelf2.offset = m_boxSelf.offset;
		m_boxSelf2.size = m_boxSelf.size;
		m_trans.localEulerAngles = new Vector3(m_trans.localEulerAngles.x, m_trans.localEulerAngles.y, 1);
	}

	/// <summary>
	/// Exit side effects. Leaving SWIM restores the standing box, hides the swim and boost effects,
	/// resets the run effect's facing and hides the water camera.
	/// </summary>
	private void checkOldState(eRoleState state)
	{
		switch (state) {
			case eRoleState.E_NORMAL:
				break;
			case eRoleState.E_WALK:
				m_gameObjRunEffect.SetActive(false);
				break;
			case eRoleState.E_SWIM:
				resetPlayerBoxCollider ();
				m_gameObjSwimEffect.SetActive(false);
				m_gameObjSwimSpeedEffect.SetActive(false);
				setRunEffect ();
				GameObject objCamera = PlayerDataMgr.GetInstance().m_objCameraWater;
				if (objCamera != null)
					objCamera.SetActive (false);
				break;
		}
	}

	/// <summary>
	/// Entry side effects. The double jump box is about half the standing height (0.79 against
	/// 1.62) and raised, and it stays that way until another state resets the box. Death locks
	/// input, zeroes motion and leaves the stair state so moveOnStair stops.
	/// </summary>
	private void checkNewState(eRoleState state)
	{
		switch (state) {
		case eRoleState.E_NORMAL:
			break;
		case eRoleState.E_WALK:
			m_gameObjRunEffect.SetActive(true);
			break;
		case eRoleState.E_DJUMP:
			m_boxSelf.size = new Vector2(0.63f, 0.79f);
			m_boxSelf.offset = new Vector2(-0.04f, 0.42f);
			m_boxSelf2.size = m_boxSelf.size;
			m_boxSelf2.offset = m_boxSelf.offset;
			break;
		case eRoleState.E_SWIM:
			setSwimBoxCollider ();
			m_gameObjSwimEffect.SetActive(true);
			GameObject objCamera = PlayerDataMgr.GetInstance().m_objCameraWater;
			if (objCamera != null)
				objCamera.SetActive (true);
			break;
		case eRoleState.E_CLIMB:
		case eRoleState.E_CLIMB_IDLE:
			AudioController.GetInstance().StopMoveSound();
			break;
		case eRoleState.E_DIED:
			resetPlayerBoxCollider ();
			m_v2Movement.x = 0;
			m_v2Movement.y = 0;
			m_rigiSelf.velocity = new Vector2 (0, 0);
			PlayerDataMgr.GetInstance().ForbitOperate = true;
			if (m_ePosState == RoleColliderController.ePosState.E_ON_THE_STAIR)
				m_ePosState = RoleColliderController.ePosState.E_NORMAL;
			break;
		case eRoleState.E_ATTACK:
			break;
		case eRoleState.E_PURSUIT:
			break;
		case eRoleState.E_JUMP:
			break;
		case eRoleState.E_LJUMP:
			break;
		case eRoleState.E_FREE:
			break;
		}
	}

	/// <summary>
	/// Exit runs before entry, so SWIM → DJUMP first restores the standing box and then shrinks it.
	/// Leaving water (except by dying) and entering it (except from death) each play their own
	/// sound.
	/// </summary>
	private void checkState(eRoleState oldState, eRoleState newState)
	{
		checkOldState (oldState);
		checkNewState (newState);

		if (oldState == eRoleState.E_SWIM && newState != eRoleState.E_DIED)
			AudioController.GetInstance().PlayEffect(AudioController.eAudioItem.E_SOUND_18, 1f);
		else if (oldState != eRoleState.E_DIED && newState == eRoleState.E_SWIM)
			AudioController.GetInstance().PlayEffect(AudioController.eAudioItem.E_SOUND_32, 1f);
	}

	/// <summary>
	/// The first call loads the prefab, adds TrapDrop and stores the inactive copy in ObjCacheMgr
	/// under the path as a template. Every call then clones that template, so the clone already
	/// carries TrapDrop and the template itself is never shown.
	/// </summary>
	private GameObject CreateRangedAttack(Vector2 v2Pos, Vector2 v2Speed)
	{
		string strPath = @"prefab/effect/E_monkey_Attack";
		GameObject gameObjEffect = ObjCacheMgr.GetInstance().GetObject(strPath) as GameObject;
		TrapDrop trapDrop = null;
		if (gameObjEffect == null)
		{
			UnityEngine.Object obj = FS.Load(strPath);
			gameObjEffect = Instantiate(obj) as GameObject;
			trapDrop = gameObjEffect.AddComponent(typeof(TrapDrop)) as TrapDrop;
			gameObjEffect.SetActive(false);
			ObjCacheMgr.GetInstance().SetObject(strPath, gameObjEffect);
		}
		// Spawns 0.5 units ahead of the effect point, in the direction of travel.
		if (v2Speed.x > 0f) v2Pos.x = v2Pos.x + 0.5f;
		else v2Pos.x = v2Pos.x - 0.5f;
		
		gameObjEffect = Instantiate(gameObjEffect, v2Pos, gameObjEffect.transform.rotation) as GameObject;
		gameObjEffect.SetActive(true);
		trapDrop = gameObjEffect.GetComponent<TrapDrop>();
		trapDrop.m_nAttack = m_nAttack;
		trapDrop.m_bMonster = false;
		gameObjEffect.transform.parent = m_trans.parent;
		gameObjEffect.transform.localPosition = new Vector3 (0, 0, 0);
		// The world spawn position is handed to Create after the object is parented and its local
		// position zeroed.
		trapDrop.Create(new Vector3(v2Pos.x, v2Pos.y, gameObjEffect.transform.position.z), v2Speed, GlobalDefine.eHurtType.E_HP);
		AudioController.GetInstance().PlayEffect(AudioController.eAudioItem.E_SOUND_27);
		return gameObjEffect;
	}

	/// <summary>
	/// Same-state calls do nothing, so entry effects run only on a real change. Side effects run
	/// while m_eRoleState still holds the old value, and the Animator's "state" integer is updated
	/// last.
	/// </summary>
	public override void SetRoleState(eRoleState state)
	{
		if (m_eRoleState != state)
		{
			checkState(m_eRoleState, state);
			m_eRoleState = state;
            if (m_anim) m_anim.SetInteger("state", (int)m_eRoleState);
        }
    }
	//开始操作
	private IEnumerator playAnimIdle()
	{
		yield return null;
		if (!PlayerDataMgr.GetInstance().ForbitOperate)
			m_anim.Play("Idle");
	}

	/// <summary>
	/// The sign of fSec chooses the up or down effect. Idle's children blink every 0.1 s, starting
	/// hidden, so 3 s gives about thirty toggles, and they are shown again at the end. Immortal is
	/// cleared only if input is unlocked or the elastic state holds; otherwise it stays on.
	/// </summary>
	private IEnumerator effectHp(float fSec)
	{
		bool bUp;
		bUp = fSec > 0;
		fSec = Mathf.Abs(fSec);
		PlayerDataMgr.GetInstance().Immortal = true;
		yield return null;
		GameObject objEffect = bUp ? m_gameObjHpUpEffect : m_gameObjHpDownEffect;

		if(objEffect != null)
			objEffect.SetActive(true);

		float fTimeBegin = Time.time;
		bool bHideCell = false;
		while (Time.time - fTimeBegin < fSec)
		{
			setChildActive(m_transIdle, bHideCell);
			bHideCell = !bHideCell;
			//等待0.1秒
			yield return new WaitForSeconds(0.1f);
		}
		setChildActive(m_transIdle, true);

		float fTimeUsed = Time.time - fTimeBegin;
		if(fTimeUsed < fSec)
			yield return new WaitForSeconds(fSec - fTimeUsed);
		if (objEffect != null)
			objEffect.SetActive(false);
		if(PlayerDataMgr.GetInstance().ForbitOperate == false || PlayerDataMgr.GetInstance().IsElasticState == true)
			PlayerDataMgr.GetInstance().Immortal = false;
	}

	/// <summary>
	/// Restarts any running blink and passes signed seconds: (false, 3) becomes −3, the down effect
	/// for 3 s.
	/// </summary>
	public void PlayEffectHp(bool bUp, float fSec = 1f)
	{
		m_gameObjShieldEffect.SetActive (false);
		StopCoroutine("effectHp");
		if (!bUp) fSec = -fSec;
		StartCoroutine("effectHp", fSec);
		if (bUp)
			AudioController.GetInstance().PlayEffect(AudioController.eAudioItem.E_SOUND_21);
		else
			AudioController.GetInstance().PlayEffect(AudioController.eAudioItem.E_SOUND_20);
	}

	public RoleColliderController.ePosState PosState
	{
		get
		{
			return m_ePosState;
		}
		set
		{
			m_ePosState = value;
		}
	}

	/// <summary>
	/// Restores a neutral state: shown model, no input, no ground contacts, no move limits, facing
	/// scale and standing box. Idle is played a frame later.
	/// </summary>
	public void ResetController()
	{
        if (!m_bInit) return;
		m_gameObjShieldEffect.SetActive (false);
		//重置显示
		setChildActive(m_transIdle, true);
		m_v2Movement.x = 0;
		m_v2Movement.y = 0;
		m_listLastColliderGround.Clear();
		m_eForbitMoveType1 = eForbitMoveType.E_NORMAL;
		m_eForbitMoveType2 = eForbitMoveType.E_NORMAL;
		if (PlayerDataMgr.GetInstance().CurDir == PlayerDataMgr.ePlayerDirection.E_LEFT)
			m_transIdle.localScale = new Vector3 (1.5f, 1.5f, -1.5f);
		else
			m_transIdle.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
		resetPlayerBoxCollider ();
		StartCoroutine("playAnimIdle");
	}

	/// <summary>
	/// Standing jumps use m_v2Speed.y and moving jumps use m_nLongJumpY, both scaled by the slow
	/// value. For example 320 and 620 become 160 and 310 at 0.5.
	/// </summary>
	private float getForceY()
	{
		float fValue = m_v2Speed.y;
		if (m_v2Movement.x != 0)
			fValue = m_nLongJumpY;
		float fRate = PlayerDataMgr.GetInstance ().GetBuffValue (BuffMgr.eBuffType.E_SLOW);
		if (fRate != 0) {
			fValue *= fRate;
		}
		return fValue;
	}

	/// <summary>
	/// Tilts the jump effect against the move: −20° when moving right, 20° when moving left.
	/// </summary>
	private IEnumerator playJumpEffect()
	{
		m_gameObjJumpEffect.SetActive(true);
		float fAngle = 0f;
		if (m_v2Movement.x > 0) fAngle = -20;
		else if (m_v2Movement.x < 0) fAngle = 20f;

		m_gameObjJumpEffect.transform.localEulerAngles = new Vector3 (0, 0, fAngle);
		yield return new WaitForSeconds(0.5f);
		m_gameObjJumpEffect.SetActive(false);
	}

	/// <summary>
	/// Allows at most two jumps: the first from a support or from swimming, the second in the air
	/// while the count is 1. Walking off an edge leaves the count at 0 with no support, so no air
	/// jump is allowed then. A strong down press turns the press into a drop-through.
	/// </summary>
	private void jumpNormal()
	{
		if (m_nJumpTimes > 1)
			return;
		if (m_v2Movement.y < -0.8) {
			checkAndDrop ();
		} else if (m_ePosState == RoleColliderController.ePosState.E_ON_THE_GROUND || m_ePosState == RoleColliderController.ePosState.E_ON_THE_STAIR
		    || m_ePosState == RoleColliderController.ePosState.E_ON_THE_ROPE || m_ePosState == RoleColliderController.ePosState.E_ON_THE_S_LADDER || m_eRoleState == eRoleState.E_SWIM || m_nJumpTimes == 1) {
			// Zeroing the y speed before AddForce gives each jump the same lift however fast the
			// player was falling.
			m_ePosState = RoleColliderController.ePosState.E_NORMAL;
			//普通重置y velocity
			m_rigiSelf.velocity = new Vector2 (m_rigiSelf.velocity.x, 0);
			// 普通力
			m_rigiSelf.AddForce (new Vector2 (0, getForceY())); 
			//关掉run的预制
			m_gameObjRunEffect.SetActive(false);
			m_fTimePressJump = Time.time;
			m_listLastColliderGround.Clear ();
			// Only the first jump changes the state and animation and shows the jump effect.
			if (m_nJumpTimes == 0) {
				//起跳动画
				if (m_v2Movement.x != 0) {
					SetRoleState (eRoleState.E_DJUMP);
					m_anim.Play ("DJump", 0, 0);
				} else {
					SetRoleState (eRoleState.E_JUMP);
					m_anim.Play ("Jump", 0, 0);
				}
				m_gameObjDropEffect.SetActive(false);
				StartCoroutine("playJumpEffect");
			}
			// 计数跳跃次数
			m_nJumpTimes++;
			//播放跳跃音效
			AudioController.GetInstance().PlayEffect(AudioController.eAudioItem.E_SOUND_34);
		}
	}

	/// <summary>
	/// The boost lasts one second.
	/// </summary>
	private IEnumerator delayHideSwimEffect()
	{
		yield return new WaitForSeconds(1);  
		m_gameObjSwimSpeedEffect.SetActive (false);
	}

	/// <summary>
	/// Does nothing while horizontal swimming is blocked or a boost is already running.
	/// </summary>
	private void swimSpeed()
	{
		if (m_eForbitMoveType1 != eForbitMoveType.E_FORBIT_SWIM_R && m_eForbitMoveType1 != eForbitMoveType.E_FORBIT_SWIM_L && m_gameObjSwimSpeedEffect.activeSelf == false) {
			m_gameObjSwimSpeedEffect.SetActive (true);
			AudioController.GetInstance().PlayEffect(AudioController.eAudioItem.E_SOUND_17);
			StartCoroutine ("delayHideSwimEffect");
		}
	}

	public void OnClickJumpUp(GameObject obj)
	{
		if(!PlayerDataMgr.GetInstance().ForbitMove)
			m_fTimePressJump = 0f;
	}

	/// <summary>
	/// Ignored during the Death animation. Out of water, or in water when upward swimming is
	/// blocked, the press is a jump; otherwise it is a swim boost.
	/// </summary>
	public void OnClickJumpDown(GameObject obj)
	{ 
		if (!gameObject.activeSelf || PlayerDataMgr.GetInstance ().ForbitJump || PlayerDataMgr.GetInstance().ForbitOperate)
			return;
        if (m_anim.GetCurrentAnimatorStateInfo(0).IsName("Death"))
            return;
        rebornOpe ();
		if(m_ePosState != RoleColliderController.ePosState.E_IN_THE_WATER || m_eForbitMoveType2 == eForbitMoveType.E_FORBIT_SWIM_T){
			// The checks short-circuit, so later steps are not tried once one advances. Any
			// success forces x = 1, turning the jump into a rightward long jump.
			if(GuideMgr.GetInstance().NextGuide(GuideMgr.eGuideStep.E_STEP_JUMP) || 
				GuideMgr.GetInstance().NextGuide(GuideMgr.eGuideStep.E_STEP_CLIMB_2) || 
				GuideMgr.GetInstance().NextGuide(GuideMgr.eGuideStep.E_STEP_ATTACK_BIRD2) ||
				GuideMgr.GetInstance().NextGuide(GuideMgr.eGuideStep.E_STEP_ATTACK_BIRD4))
				m_v2Movement.x = 1;
			GuideMgr.GetInstance().NextGuide(GuideMgr.eGuideStep.E_STEP_CLIMB_4);
			AudioController.GetInstance().StopMoveSound();
			jumpNormal();
		}
		else if(m_ePosState == RoleColliderController.ePosState.E_IN_THE_WATER){
			if (!PlayerDataMgr.GetInstance().ForbitSwimSpeed) {
				swimSpeed ();
			}
		}
	}

	/// <summary>
	/// Locks input and gravity and makes the player immortal, then waits until the animation
	/// reaches 0.736 of its length. The dash is ±60 for 0.2 s, roughly 12 units if nothing blocks
	/// it, with the Animator frozen for the first 0.05 s. Immortality lasts 0.5 s longer than the
	/// lock.
	/// </summary>
	private IEnumerator playSkillFlush()
	{
		
		SetRoleState (eRoleState.E_ATTACK);
		m_ePosState = RoleColliderController.ePosState.E_NORMAL;
		endOperate ();
		PlayerDataMgr.GetInstance ().Immortal = true;
		PlayerDataMgr.GetInstance ().ForbitGravity = true;
		PlayerDataMgr.GetInstance ().ForbitOperate = true;
		m_colliderLastStairs = null;
		if (m_anim) {
			m_anim.Play (GlobalDefine.ANIM_NAME_SKILL_FLUSH);
			m_anim.Update (0f);
		}
		m_rigiSelf.velocity = new Vector2 (0, 0);
		while (true) {
			yield return null;
			AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
			if (info.IsName(GlobalDefine.ANIM_NAME_SKILL_FLUSH) && info.normalizedTime < 0.736) {
			}
			else
				break;
		};
		m_gameObjSkillFlush.SetActive (true);
		if (PlayerDataMgr.GetInstance ().CurDir == PlayerDataMgr.ePlayerDirection.E_LEFT)
			m_rigiSelf.velocity = new Vector2 (-60, 0);
		else
			m_rigiSelf.velocity = new Vector2 (60, 0);
			m_anim.speed = 0;
		yield return new WaitForSeconds (0.05f);
		m_anim.speed = 1;
		yield return new WaitForSeconds (0.15f);
		m_rigiSelf.velocity = new Vector2 (0, 0);
		PlayerDataMgr.GetInstance ().ForbitGravity = false;
		PlayerDataMgr.GetInstance ().ForbitOperate = false;
		SetRoleState (eRoleState.E_NORMAL);
		m_anim.Play ("Idle",0,0f);
		m_anim.Update (0f);
		yield return new WaitForSeconds (0.1f);
		m_gameObjSkillFlush.SetActive (false);
		yield return new WaitForSeconds (0.4f);
		PlayerDataMgr.GetInstance().Immortal = false;
	}

	/// <summary>
	/// Steps are tied to fractions of the kill animation: shake at 0.7, monsters resumed with 5 at
	/// 0.8, cleanup at 0.9. Each wait also ends early if the Animator leaves the state.
	/// </summary>
	private IEnumerator playSkillKill()
	{
		PlayerDataMgr.GetInstance().ForbitOperate = true;
		PlayerDataMgr.GetInstance().Immortal = true;
		m_gameObjWeaponOld.SetActive (false);
		if (m_anim) {
			m_anim.Play (GlobalDefine.ANIM_NAME_SKILL_KILL);
			m_anim.Update (0f);
		}
		m_gameObjSkillKill.SetActive (true);
		if (PlayerDataMgr.GetInstance().CurDir == PlayerDataMgr.ePlayerDirection.E_LEFT) m_gameObjSkillKill.transform.localEulerAngles = new Vector3(0, 180, 0);
		else m_gameObjSkillKill.transform.localEulerAngles = new Vector3(0, 0, 0);
		m_gameObjShieldEffect.SetActive (false);
		if (OnNotifyMonsterPause != null)
			OnNotifyMonsterPause ();
		while (true) {
			yield return null;
			AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
			if (info.IsName(GlobalDefine.ANIM_NAME_SKILL_KILL) && info.normalizedTime < 0.7f) {
				
			}
			else
				break;
		};
		Vector3 v3Shake = new Vector3 (1f, 0.5f, 1f);
		Camera.main.GetComponent<CameraController> ().Shake (v3Shake);
		while (true) {
			yield return null;
			AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
			if (info.IsName(GlobalDefine.ANIM_NAME_SKILL_KILL) && info.normalizedTime < 0.8f) {

			}
			else
				break;
		};
		if (OnNotifyMonsterResume != null)
			OnNotifyMonsterResume (5);
		while (true) {
			yield return null;
			AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
			if (info.IsName(GlobalDefine.ANIM_NAME_SKILL_KILL) && info.normalizedTime < 0.9f) {
				
			}
			else
				break;
		};
		m_gameObjSkillKill.SetActive (false);
		PlayerDataMgr.GetInstance().ForbitOperate = false;
		PlayerDataMgr.GetInstance().Immortal = false;
		m_gameObjWeaponOld.SetActive (true);
	}

	/// <summary>
	/// Swaps the weapon objects and pauses the monsters. The hit collider is on from 0.6 of the
	/// animation to its end, after which everything is restored and the monsters are resumed with
	/// 0.
	/// </summary>
	private IEnumerator playSkillDing()
	{
		endOperate ();
		PlayerDataMgr.GetInstance ().PlaySkill (SkillBase.eSkillType.E_SKILL_DING);
		m_gameObjWeaponOld.SetActive (false);
		m_gameObjWeaponNew.SetActive (true);
		if (m_anim) {
			m_anim.Play (GlobalDefine.ANIM_NAME_SKILL_DING);
			m_anim.Update (0f);
		}
		if (PlayerDataMgr.GetInstance().CurDir == PlayerDataMgr.ePlayerDirection.E_LEFT){
			m_gameObjSkillDing.transform.localEulerAngles = new Vector3(0, 180, 0);
			m_gameObjSkillDing.transform.localScale = new Vector3 (1,1,-1);
		}
		else{
			m_gameObjSkillDing.transform.localEulerAngles = new Vector3(0, 0, 0);
			m_gameObjSkillDing.transform.localScale = new Vector3 (1,1,1);
		}
		m_gameObjSkillDing.SetActive (true);
		m_gameObjShieldEffect.SetActive (false);
		if (OnNotifyMonsterPause != null)
			OnNotifyMonsterPause ();
		while (true) {
			yield return null;
			AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
			if (info.IsName(GlobalDefine.ANIM_NAME_SKILL_DING) && info.normalizedTime < 0.6f) {
			} else
				break;
		};
		m_gameObjDingCollider.SetActive(true);
		while (true) {
			yield return null;
			AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
			if (info.IsName(GlobalDefine.ANIM_NAME_SKILL_DING) && info.normalizedTime < 1.0f) {
			} else
				break;
		};
		m_gameObjWeaponOld.SetActive (true);
		m_gameObjWeaponNew.SetActive (false);
		m_gameObjSkillDing.SetActive (false);
		m_gameObjDingCollider.SetActive(false);
		PlayerDataMgr.GetInstance().ForbitOperate = false;
		if (OnNotifyMonsterResume != null)
			OnNotifyMonsterResume (0);
	}

	/// <summary>
	/// Each coroutine skill is restarted from its start. The weapon and ghost buffs run for 15 s
	/// with their timers started; the shield has no timer; Ding only notifies listeners.
	/// </summary>
	private void useSkill(PropBase.ePropType eType){
		AudioController.GetInstance().StopMoveSound();
		switch (eType) {
		case PropBase.ePropType.E_PROP_HUOYAN:
			StopCoroutine("playSkillDing");
			StartCoroutine("playSkillDing");
			AudioController.GetInstance().PlayEffect(AudioController.eAudioItem.E_SOUND_26);
			AchievementDataMgr.GetInstance().CheckUseSkillState(AchievementDataMgr.eUseSkillType.E_HUOYAN);
			break;
		case PropBase.ePropType.E_PROP_FLUSH:
			StopCoroutine("playSkillFlush");
			StartCoroutine("playSkillFlush");
			AudioController.GetInstance().PlayEffect(AudioController.eAudioItem.E_SOUND_19);
			AchievementDataMgr.GetInstance().CheckUseSkillState(AchievementDataMgr.eUseSkillType.E_FLUSH);
			break;
		case PropBase.ePropType.E_PROP_KILL:
			StopCoroutine("playSkillKill");
			StartCoroutine("playSkillKill");
			AudioController.GetInstance().PlayEffect(AudioController.eAudioItem.E_SOUND_22);
			AchievementDataMgr.GetInstance().CheckUseSkillState(AchievementDataMgr.eUseSkillType.E_KILL);
			break;
		case PropBase.ePropType.E_PROP_WEAPON:
			PlayerDataMgr.GetInstance().AddBuff(BuffMgr.eBuffType.E_ATTACK1, 1f, 15f);
			PlayerDataMgr.GetInstance ().StartEffectTime (BuffMgr.eBuffType.E_ATTACK1);
			if(m_gameObjRangedAttackEffect != null)
				m_gameObjRangedAttackEffect.SetActive(true);
			AchievementDataMgr.GetInstance().CheckUseSkillState(AchievementDataMgr.eUseSkillType.E_WEAPON);
			break;
		case PropBase.ePropType.E_PROP_SHIELD:
			PlayerDataMgr.GetInstance().AddBuff(BuffMgr.eBuffType.E_SHIELD, 1f, 0f);
			m_gameObjShieldEffect.SetActive(true);
			AudioController.GetInstance().PlayEffect(AudioController.eAudioItem.E_SOUND_25);
			AchievementDataMgr.GetInstance().CheckUseSkillState(AchievementDataMgr.eUseSkillType.E_SHIELD);
			break;
		case PropBase.ePropType.E_PROP_DING:
			if (null != OnNotifyMonsterDing)
				OnNotifyMonsterDing ();
			AudioController.GetInstance().PlayEffect(AudioController.eAudioItem.E_SOUND_23);
			AchievementDataMgr.GetInstance().CheckUseSkillState(AchievementDataMgr.eUseSkillType.E_DING);
			break;
		case PropBase.ePropType.E_PROP_GHOST:
			PlayerDataMgr.GetInstance().AddBuff(BuffMgr.eBuffType.E_GHOST, 1f, 15f);
			PlayerDataMgr.GetInstance().StartEffectTime (BuffMgr.eBuffType.E_GHOST);
			if(AudioController.GetInstance().AudioOpen == true)
				GetComponent<AudioSource> ().enabled = true;
			AchievementDataMgr.GetInstance().CheckUseSkillState(AchievementDataMgr.eUseSkillType.E_GHOST);
			break;
		}
	}

	/// <summary>
	/// The last list entry is the most recent ground contact; null means the player is standing on
	/// nothing.
	/// </summary>
	public GameObject GetTerrStand()
	{
		if (m_listLastColliderGround.Count > 0)
			return m_listLastColliderGround [m_listLastColliderGround.Count - 1].gameObject;
		else
			return null;
	}

	/// <summary>
	/// Compares only against the most recent ground contact.
	/// </summary>
	public bool IsCurStandTerr( Collider2D collider)
	{
		if (m_listLastColliderGround.Count > 0 && m_listLastColliderGround [m_listLastColliderGround.Count - 1] == collider)
			return true;
		else
			return false;
	}

	public void PauseMonster()
	{
		if (null != OnNotifyMonsterPause)
			OnNotifyMonsterPause ();
	}

	public void ResumeMonster(int nHp = 0)
	{
		if (null != OnNotifyMonsterResume)
			OnNotifyMonsterResume (nHp);
	}

	/// <summary>
	/// Uses whatever prop type the player holds; while input is locked, for example during a skill,
	/// the press is ignored.
	/// </summary>
	public void OnClickSkillUp (GameObject obj)
	{
		if (!gameObject.activeSelf || PlayerDataMgr.GetInstance ().ForbitOperate)
			return;
		useSkill (PlayerDataMgr.GetInstance ().CurOwnPropType);
	}

	/// <summary>
	/// Particles from a TerrTrapFireSurround deal its attack. The dead check reads the player
	/// registered in PlayerDataMgr, not this instance.
	/// </summary>
	void OnParticleCollision(GameObject other) {
		TerrTrapFireSurround scr = other.GetComponentInParent<TerrTrapFireSurround> ();
		if (scr != null) {
			if(PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState() != eRoleState.E_DIED)
				PlayerDataMgr.GetInstance ().Hit (scr.m_nAttack);
		}
	}
}
