/*
 * Drives one boss enemy through a state machine. It idles until the loading screen is skipped,
 * then polls the player's distance every tenth of a second to enter or leave pursuit. In pursuit,
 * each frame it picks between chasing, a melee attack that may fire an aimed shot, and a timed
 * skill. Each of these runs as a coroutine that hands control back to SetState(E_PURSUIT) when its
 * animation ends. On death it drops loot, freezes the player's controls, plays a slow-motion
 * death, and raises static events so listeners can react before and after. The boss is kept inside
 * m_v2MoveRange, which switches to m_v2TriggerMoveRange once the player first triggers it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using galvaTra.Audio;
using selneRo.Script.Battle.Prop;

public class BossSnake:BossBase
{
	/// <summary>
	/// Horizontal world-space bounds as (minX, maxX), both exclusive for IsInRange. Update turns
	/// the boss around when it moves past either bound.
	/// </summary>
	public Vector2 m_v2MoveRange;
	public Vector2 m_v2TriggerMoveRange;
	/// <summary>
	/// Only x is read. It is the total length a shot's velocity is scaled to in
	/// CreateRangedAttack's direction split.
	/// </summary>
	private Vector2 m_v2ShotSpeed=new Vector2(20,0);

	/// <summary>
	/// Passed to MonsterGenMgr as the cap on living monsters while this boss is pursuing, and reset
	/// when the player leaves or the boss dies.
	/// </summary>
	public int m_nExistMonsterNum=3;
	public float m_fDiedBgVolume=0.2f;

	private GameObject  m_gameObjShotBone;
	private GameObject  m_gameObjAttackEffect;
	private GameObject  m_gameObjSkillEffect;

	private Vector3  m_v3PosDefault;
	private Transform  m_transIdle;
	private bool m_bFirstTrigger=false;
	private float m_fShortAttackSpace=0;  //近程攻击范围
	private float m_fMinSpace=0;
	private int m_nSwithDire=0;  //为0时表示无切换走向状态
	private float m_fTimeSkill=0;
	/// <summary>
	/// Minimum seconds between skills. It starts at 5 and is re-rolled to 15–20 after each skill.
	/// </summary>
	private float m_fTriggerSkillSpaceTime=5.0f;
	/// <summary>
	/// While true, any player body trigger touching the boss costs the player 1 HP through
	/// checkSkillCollider.
	/// </summary>
	private bool m_bSkillIng=false;  //Monster是否自身释放技能
	/// <summary>
	/// Set by the first playAttack, and gates checkTriggerSkill so the skill never fires before a
	/// melee attack has happened.
	/// </summary>
	private bool m_bFirstAttack=false;
	private List<GameObject> m_listShot=new List<GameObject>();
	public delegate void NotifyBossDiedHandler(int monsterId); 
	public static event NotifyBossDiedHandler OnNotifyBossDied;
	public static event NotifyBossDiedHandler OnNotifyBossDiedStart;

	void Start()
	{
		m_trans=this.transform;
		// The default position is recorded here in Start, not in initData.
		m_v3PosDefault=m_trans.localPosition;
		
		m_transIdle=m_trans.GetChild(0);

		Init();
        initData();
		
		// Assigned after initData, so anything initData triggers still sees the previous id.
		this.m_nMonsterId=15;   //赋值为这个  怪物  的  ID
		// The distance unit for all pursuit decisions is two widths of the scaled collider. For
		// example, box width 1 and scale 1.5 give m_fMinSpace 3 and a melee range of 6.
		m_fMinSpace=m_boxSelf.size.x*m_trans.localScale.x*2;
		m_fShortAttackSpace=m_fMinSpace*2;
		this.StartCoroutine(UpdatePerSecond(0.1f));

		addListener();
	}

	//兼容多场景问题，除了初始化固定的数据，其他需要在程序访问时重置
	public void initData()
	{
		if(m_trans==null)
			m_trans=this.transform;
		
		m_transIdle=m_trans.GetChild(0); 
		
		SetState(eRoleState.E_NORMAL);

		// Assumes exactly this child carries FindObj. Its position is where ranged shots spawn
		// from.
		m_gameObjShotBone=GetComponentInChildren<FindObj>().gameObject;
		m_gameObjAttackEffect=m_transIdle.FindChild("Dummy002/Bip001/Bip001 Pelvis/Bip001 Spine" +
			"/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/Bone029/E_Attack").gameObject;
		m_gameObjSkillEffect=m_trans.Find("E_Skill").gameObject;
	}

	void OnDestroy()
	{
		removeListener();
	}

	IEnumerator playAttack()
	{
        AudioController.GetInstance().PlayEffectSpace(11,m_trans.position);  
		yield return null;
		// Marks the first attack even if the animator has already left "Attack", which unlocks the
		// skill timer.
		m_bFirstAttack=true;
		AnimatorStateInfo info=m_anim.GetCurrentAnimatorStateInfo(0); 
		if(info.IsName("Attack"))
		{
			Vector3 pos=m_gameObjAttackEffect.transform.localPosition;
			float srcPosX=Mathf.Abs(pos.x);
			m_gameObjAttackEffect.SetActive(true);
			while (true)
			{
				info=m_anim.GetCurrentAnimatorStateInfo(0); 
				yield return null;
				
				// The shot is released at about 69% of the attack clip. The inner loop then waits
				// for the clip end, so this block runs once per attack.
				if(info.normalizedTime>=0.686f)
				{
					m_gameObjAttackEffect.SetActive(false);
                    AudioController.GetInstance().PlayEffectSpace(10,m_trans.position);

					Vector3 v3=PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position;
					float distanceX=v3.x-m_trans.position.x;
					float distanceFactor=m_fMinSpace/2;
					// The shot fires only if the player is in front (local z sign gives facing)
					// and at least half of m_fMinSpace away horizontally.
					if((distanceX>=distanceFactor&&(m_transIdle.localScale.z>0))
					   ||(distanceX<=-distanceFactor&&m_transIdle.localScale.z<0))
					{
						distanceX=v3.x-m_gameObjShotBone.transform.position.x;
						float distanceY=v3.y-m_gameObjShotBone.transform.position.y;
						float total=Mathf.Abs(distanceX)+Mathf.Abs(distanceY);
						// Splits the speed so that |vx|+|vy| equals 20, not so that the vector
						// length is 20. For example, dx=3 and dy=-1 give total 4, so the velocity
						// is (15, -5).
						Vector2 vec2Speed=new Vector2(m_v2ShotSpeed.x*distanceX/total,m_v2ShotSpeed.x*distanceY/total);
						GameObject obj=CreateRangedAttack(m_gameObjShotBone.transform.position,vec2Speed);
						m_listShot.Add(obj);
					}
					while (true)
					{
						info=m_anim.GetCurrentAnimatorStateInfo(0); 
						yield return null;
						
						if(info.normalizedTime>=1.0f)
						{
							break;
						}
					}
				}
				
				if(info.normalizedTime>=1.0f)
				{
					break;
				}
			}
		}
		// Runs whether or not the attack played, so the boss always returns to pursuit.
		SetState(eRoleState.E_PURSUIT);
	}

	private void setchildColor(Color color)
	{
		for(int i=0;i<m_transIdle.childCount;i++)
		{
			Renderer ren=m_transIdle.GetChild(i).GetComponent<Renderer>();
			if(ren!=null)
			{
				Material mat=ren.material;
				if(mat!=null)
				{
					// Writes "_TintColor" on each direct child's material instance. Grandchildren
					// are not tinted.
					mat.SetColor("_TintColor",color);
				}
			}
		}
	}
	
	protected override IEnumerator playHitEffect()
	{
		//	这里是播放npc人的Hurt效果的,现在无需播放
		yield return null;
	}

	private IEnumerator playHit()
	{
		float time=Time.time;
		Color normalColor=new Color(0.5f,0.5f,0.5f,0.5f);
		Color hitColor=new Color(0.5f,0.0f,0.0f,0.5f);
		bool changeColor=true;
		// Flashes between red and neutral tint every F_HIT_TIME_SPLIT seconds for F_HIT_TIME, then
		// always ends on neutral.
		while (Time.time-time<GlobalDefine.F_HIT_TIME)
		{
			if(changeColor)
				setchildColor(hitColor);
			else
				setchildColor(normalColor);
			
			changeColor=!changeColor;
			yield return new WaitForSeconds(GlobalDefine.F_HIT_TIME_SPLIT);
		}
		setchildColor(normalColor);
	}

	private void setAnimSpeed(float fValue)
	{
		m_anim.speed=fValue;
	}

	//----------------------------------------------
	public override void SetState(eRoleState value)
	{
		// E_DIED is terminal, since once set no later call changes state. Repeating the current
		// state is a no-op, so the animator parameter is not reset.
		if(m_eRoleState!=eRoleState.E_DIED&&m_eRoleState!=value)
		{
			// Pursuit runs the animator at double speed, so leaving pursuit restores normal speed.
			if(m_eRoleState==eRoleState.E_PURSUIT)
			{
				setAnimSpeed(1);
			}
			
			m_eRoleState=value;  //这里已经将状态转换成新的状态了
			if(m_anim)
				m_anim.SetInteger("state",(int)value); 
			
			switch(value)
			{
			case eRoleState.E_DIED:
			{
				m_anim.Play("Died",0,0);
				m_gameObjAttackEffect.SetActive(false);
				m_gameObjSkillEffect.SetActive(false);
				// Stops every coroutine, including UpdatePerSecond and any attack or skill, before
				// starting the death sequence.
				this.StopAllCoroutines();
				setchildColor(new Color(0.5f,0.5f,0.5f,0.5f));
				
				// Over non-ground terrain the position state is reset to normal so the boss falls.
				// playAnimationDied waits for E_ON_THE_GROUND before continuing.
				if(m_listLastColliderGround.Count>0&&m_listLastColliderGround[0].GetComponent<TerrBase>().TerrType!=TerrBase.eTerrType.E_TERR_GROUND)
					m_ePosState=RoleColliderController.ePosState.E_NORMAL;
				m_rigiSelf.velocity=new Vector2(0,0);
				
				//怪物死亡的时候生成随机道具
				PropGenMgr.GetInstance().KillMonsterDropProp(m_trans,m_nMonsterId);

                setAnimSpeed(1);
				
				// Started by name after StopAllCoroutines, so this is the only coroutine left
				// running.
				this.StartCoroutine("playAnimationDied");
			}
				break;
			}
		}
	}

	private IEnumerator playAnimationDied()
	{
        if(OnNotifyBossDiedStart!=null)
            OnNotifyBossDiedStart(m_nMonsterId);

		AudioController.GetInstance().FadeOutBgMusic(m_fDiedBgVolume);
		AudioController.GetInstance().PlayEffectSpace(13,m_trans.position);

		// Player input is locked and the player cannot be hurt from here on.
		PlayerDataMgr.GetInstance().ForbitOperate=true;
		PlayerDataMgr.GetInstance().Immortal=true;
		
		while (true)
		{
			if(m_ePosState==RoleColliderController.ePosState.E_ON_THE_GROUND)
			{
				break;
			}
			yield return null;
		}

		yield return null;
					
		// Slow motion at 10% speed. The timing below uses realtimeSinceStartup because scaled time
		// barely advances.
		Time.timeScale=0.1f;
		float time=Time.realtimeSinceStartup;
		while (true)
		{
			// The state is sampled before the waits below, so the completion check on each pass
			// uses an older snapshot.
			AnimatorStateInfo info=m_anim.GetCurrentAnimatorStateInfo(0); 
			yield return null;
			
			while (Time.realtimeSinceStartup-time<1f)
			{
				yield return null;
			}
			
			while (Time.timeScale<1.0f)
			{
				// deltaTime is scaled, so the ramp back to 1 accelerates as timeScale rises. From
				// 0.1 it takes roughly one real second or more.
				Time.timeScale+=0.9f*Time.deltaTime;
				yield return null;
			}
			Time.timeScale=1.0f;
			
			if(info.normalizedTime>=1.0f&&info.IsName("Died"))
			{
				// The game is frozen at the end, and the finish event fires after the freeze.
				Time.timeScale=0.0f;

				if(OnNotifyBossDied!=null)
					OnNotifyBossDied(m_nMonsterId);

				MonsterGenMgr.GetInstance().ResetMaxExistMonsterNum();
				break;
			}
		}
	}
	//----------------------------------------------
	
	private bool IsInRange(float fX)
	{
		// Both ends are exclusive: an x equal to either bound counts as outside.
		if(fX>m_v2MoveRange.x&&fX<m_v2MoveRange.y)
			return true;
		else
			return false;
	}

	//每fSec执行一次操作
	IEnumerator UpdatePerSecond(float fSec)
	{
		// Until the loading panel is skipped, actions are re-forbidden every 2 seconds.
		while (!PanelLoading.GetInstance().m_bIsClickSkip)
		{
			playForbitAction();
			yield return new WaitForSeconds(2.0f);
		}
		resumeAction();

		while (true)
		{
			if(!m_bForbitAction)
			{
				if(m_eRoleState==eRoleState.E_NORMAL||m_eRoleState==eRoleState.E_WALK||m_eRoleState==eRoleState.E_PURSUIT)
				{
					float playerPosX=PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
					float playerPosY=PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;

					// The alert area is a square of half-size m_fAlertRange around the player. The
					// player must also stand within the move range.
					if(m_trans.position.x<playerPosX+m_fAlertRange&&m_trans.position.x>playerPosX-m_fAlertRange
					   &&m_trans.position.y<playerPosY+m_fAlertRange&&m_trans.position.y>playerPosY-m_fAlertRange&&IsInRange(playerPosX))
					{		    //判断距离主角游戏对象是否在警戒区域内
						if(m_eRoleState!=eRoleState.E_PURSUIT)
						{
							SetState(eRoleState.E_PURSUIT);  
							MonsterGenMgr.GetInstance().SetMaxExistMonsterNum(m_nExistMonsterNum);

							// The first trigger starts the battle music, shows the HP panel, and
							// widens or changes the move range to m_v2TriggerMoveRange for the
							// rest of the fight.
							if(!m_bFirstTrigger)
							{
								m_bFirstTrigger=true;
								AudioController.GetInstance().PlayBattleBgMusic();  

								if(PanelHp.GetInstance()!=null) PanelHp.GetInstance().ShowPanel(this);

								m_v2MoveRange=m_v2TriggerMoveRange;
							}

							float halfWidth=m_boxSelf.size.x*m_trans.localScale.x/2;
							// Turns the boss around if it is moving away from a player who is
							// beyond half its width on the other side.
							if((m_trans.position.x+halfWidth<playerPosX&&m_rigiSelf.velocity.x<0)
							   ||(m_trans.position.x-halfWidth>playerPosX&&m_rigiSelf.velocity.x>0))
							{
								ChangeDirection();
							}
						}
					}
					else
					{
						MonsterDataMgr.MonsterData data=MonsterDataMgr.GetInstance().GetMonsterData(this.m_nMonsterId);
						// Leaving the alert area restores full HP from the monster data, so damage
						// does not carry over between engagements.
						this.m_nHp=data.nHp;
						SetState(eRoleState.E_WALK);
						resumeMove();
						MonsterGenMgr.GetInstance().ResetMaxExistMonsterNum();
					}
				}
			}
			yield return new WaitForSeconds(fSec);
		}
	}

	protected override void ChangeDirection()
	{
		// Turning only happens on the ground. In the air, both velocity and facing stay unchanged.
		if(m_ePosState==RoleColliderController.ePosState.E_ON_THE_GROUND)
		{
			float x=-m_rigiSelf.velocity.x;
			m_rigiSelf.velocity=new Vector2(x,m_rigiSelf.velocity.y);
			// Facing is stored in the sign of the idle child's local z scale: positive is right,
			// negative is left.
			m_transIdle.localScale=new Vector3(m_transIdle.localScale.x,m_transIdle.localScale.y,-m_transIdle.localScale.z);
		}
	}	

	protected override void resumeMove()
	{
		if(m_eRoleState!=eRoleState.E_DIED)
		{
			AnimatorStateInfo info=m_anim.GetCurrentAnimatorStateInfo(0);
			// Movement resumes unless an attack or skill clip is still inside its first loop.
			if(!info.IsName("Attack")&&!info.IsName("Skill")&&!info.IsName("Attack2")
			   ||info.normalizedTime>1.0f)
			{
				if(m_transIdle.localScale.z<0)
					m_rigiSelf.velocity=new Vector2(-m_v2Speed.x,0); 
				else
					m_rigiSelf.velocity=new Vector2(m_v2Speed.x,0); 
			}
		}
	}

	private bool checkTriggerSkill()
	{
		if(!m_bFirstAttack)
			return false;

		float time=Time.time;
		// The first call after the first attack only backdates the timer by 5 seconds. With the
		// initial 5-second interval, the very next call returns true.
		if(m_fTimeSkill==0)
		{
			m_fTimeSkill=time-5.0f;
		}
		else if(time-m_fTimeSkill>m_fTriggerSkillSpaceTime)
		{
			m_fTimeSkill=time;
			m_fTriggerSkillSpaceTime=UnityEngine.Random.Range(15f,20f);
			return true;
		}
		return false;
	}

	IEnumerator playSkill()
	{
		if(m_eRoleState==eRoleState.E_DIED)
			yield break;
		SetState(eRoleState.E_ATTACK);
		m_rigiSelf.velocity=new Vector2(0,m_rigiSelf.velocity.y);
		m_anim.Play("Skill",0,0);
		// Forcing an animator update makes the state query two frames later see "Skill".
		m_anim.Update(0);
		AudioController.GetInstance().PlayEffectSpace(11,m_trans.position);  
		m_gameObjAttackEffect.SetActive(true);
		yield return null;
		yield return null;
		AnimatorStateInfo info=m_anim.GetCurrentAnimatorStateInfo(0); 
		// The damaging phase starts at about 56% of the skill clip.
		while (info.IsName("Skill")&&info.normalizedTime<0.564)
		{
			yield return null;
			info=m_anim.GetCurrentAnimatorStateInfo(0); 
		}
		
		AudioController.GetInstance().PlayEffectSpace(12,m_trans.position);
		m_gameObjSkillEffect.SetActive(true);
		m_bSkillIng=true;
		// The collider is widened by 2 for the damaging phase and narrowed again when the clip
		// ends.
		m_boxSelf.size=new Vector2(m_boxSelf.size.x+2.0f,m_boxSelf.size.y);
		while (true)
		{
			yield return null;
			info=m_anim.GetCurrentAnimatorStateInfo(0); 
			
			if(info.IsName("Skill")&&info.normalizedTime<1.0f)
			{
				continue;
			}
			else
			{
				m_gameObjSkillEffect.SetActive(false);
				m_gameObjAttackEffect.SetActive(false);
				m_boxSelf.size=new Vector2(m_boxSelf.size.x-2.0f,m_boxSelf.size.y);
				m_bSkillIng=false;
				if(m_eRoleState!=eRoleState.E_DIED)
					SetState(eRoleState.E_PURSUIT);  
				break;
			}
		}
	}

	private void executePursuit()
	{
		if(m_eRoleState==eRoleState.E_DIED)
			return;
		float playerPosX=PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
		float playerPosY=PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;
		AnimatorStateInfo info=m_anim.GetCurrentAnimatorStateInfo(0);  

		if(!info.IsName("Attack")&&!info.IsName("Skill")
		   ||info.normalizedTime>1.0f)
		{
			if((m_transIdle.localScale.z>0&&m_trans.position.x>playerPosX)
			   ||(m_transIdle.localScale.z<0&&m_trans.position.x<playerPosX))
				ChangeDirection();
			
			// When the player is farther than m_fMinSpace, the boss attacks within melee range or
			// chases. When nearer, it uses the skill or backs off.
			if(m_trans.position.x+m_fMinSpace<playerPosX||m_trans.position.x-m_fMinSpace>playerPosX)
			{
				if(m_trans.position.x+m_fShortAttackSpace>playerPosX&&m_trans.position.x-m_fShortAttackSpace<playerPosX
				   &&m_trans.position.y+m_fShortAttackSpace>playerPosY&&m_trans.position.y-m_fShortAttackSpace<playerPosY)
				{	//进入近程攻击范围
					//attack
					m_rigiSelf.velocity=new Vector2(0,m_rigiSelf.velocity.y);
					SetState(eRoleState.E_ATTACK); 
					m_anim.Play("Attack",0,0);
					m_anim.Update(0);

					StopCoroutine("playAttack");
					// Restarted by name so a still-running attack sequence cannot overlap a new
					// one.
					StartCoroutine("playAttack");

					setAnimSpeed(1);
					m_nSwithDire=0;
				}
				else
				{		//不能上下移动
					if(info.IsName("Run"))
					{		//播放run动画
						setAnimSpeed(2);
						// Velocity is only rewritten when it differs from the pursuit speed. The
						// vertical component is zeroed.
						if(m_transIdle.localScale.z<0&&m_rigiSelf.velocity.x!=-m_fSpeedXPursuit)
							m_rigiSelf.velocity=new Vector2(-m_fSpeedXPursuit,0);
						else if(m_transIdle.localScale.z>0&&m_rigiSelf.velocity.x!=m_fSpeedXPursuit)
							m_rigiSelf.velocity=new Vector2(m_fSpeedXPursuit,0);
					}
				}
			}
			else
			{
				if(checkTriggerSkill())
				{
					StartCoroutine("playSkill");
					m_nSwithDire=0;
					return;
				}
				else
				{
					//进入主角游戏对象的pursuit范围
					setAnimSpeed(2);
					if(info.IsName("Run"))
					{		//已经播放了run 动画，附加动画就不再修改走向和位置了
						if(PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x<m_trans.position.x
						   &&m_nSwithDire>=0)
						{		//如果m_nSwithDire==1则禁止切换方向走动，当走到到了边缘处才恢复切换走动方向
							// With the player on the left and room to the right, the boss faces
							// right and retreats. At the right edge it heads left and sets
							// m_nSwithDire to -1, which makes later passes use the branch below.
							if(IsInRange(m_trans.position.x+m_fMinSpace))
							{
								if(m_transIdle.localScale.z<0)  
									ChangeDirection(); 
								m_rigiSelf.velocity=new Vector2(m_fSpeedXPursuit,0);
							}
							else
							{
								m_rigiSelf.velocity=new Vector2(-m_fSpeedXPursuit,0);
								m_nSwithDire=-1;
							}
						}
						else if(m_nSwithDire>0)
						{
						}
						else
						{
							// Mirror case: it retreats left while there is room. At the left edge
							// it heads right and sets m_nSwithDire to 1, which freezes direction
							// choice until an attack or skill clears it to 0.
							if(IsInRange(m_trans.position.x-m_fMinSpace))
							{
								if(m_transIdle.localScale.z>0) 
									ChangeDirection(); 
								m_rigiSelf.velocity=new Vector2(-m_fSpeedXPursuit,0);
							}
							else
							{
								m_nSwithDire=1;
								m_rigiSelf.velocity=new Vector2(m_fSpeedXPursuit,0);
							}
						}
					}
				}
			}
		}
	}

	private void CheckRoleState()
	{
		switch(m_eRoleState)
		{
		case eRoleState.E_PURSUIT:
			executePursuit();   //追踪状态下的动作
			break;
		}
	}

	void Update()
	{
		if(m_eRoleState==eRoleState.E_DIED)
			return;
		if(!m_bForbitAction)
		{
			CheckRoleState();
			// Outside the move range in the direction of travel, the boss resets to walking,
			// cancels the skill flag and the attack timer, and turns around.
			if((m_rigiSelf.velocity.x>0&&m_trans.position.x>m_v2MoveRange.y)     //右下角
			   ||(m_rigiSelf.velocity.x<0&&m_trans.position.x<m_v2MoveRange.x))     //左下角  y轴没有活动范围
			{
				SetState(eRoleState.E_WALK);
				m_bSkillIng=false;
				resumeMove();
				m_fTimeAtkBeg=0;
				ChangeDirection();

				// Only reached if SetState(E_WALK) was ignored, which happens when the state was
				// already E_WALK, so the check is false then.
				if(m_eRoleState==eRoleState.E_ATTACK)
				{
					m_anim.Play("Run",0,0);
				}
			}
		}

		simulateGravity();
	}

	private void checkSkillCollider(Collider2D other)
	{
		if(m_bSkillIng)
		{
			// Only the player's body collider counts, and not while actions are forbidden.
			if(other.name!=GlobalDefine.PLAYER_BODY)
				return;
			RoleBase rolebase=other.GetComponentInParent<RoleBase>();
			if(rolebase&&rolebase.RoleType==RoleBase.eRoleType.E_PLYAER&&!m_bForbitAction)
			{
				PlayerDataMgr.GetInstance().Hit(1);
			}
		}
	}

	private GameObject CreateRangedAttack(Vector2 v2Pos,Vector2 v2Speed)
	{
        string str="prefab/effect/snake_shot";
         // The cached object is an inactive template. Each shot is a fresh Instantiate of it.
         GameObject objShot=ObjCacheMgr.GetInstance().GetObject (str) as GameObject;  
        TrapDrop snakeScript=null;
        if(objShot==null)
        {
            UnityEngine.Object gameObj=FS.Load(str);
           objShot=UnityEngine.Object.Instantiate(gameObj) as GameObject;
            snakeScript=objShot.AddComponent<TrapDrop>();
            objShot.SetActive(false);

            ObjCacheMgr.GetInstance().SetObject(str,objShot);
        }
         objShot=(GameObject)UnityEngine.Object.Instantiate(objShot,v2Pos,objShot.transform.rotation);
        objShot.SetActive(true);
        snakeScript=objShot.GetComponent<TrapDrop>();
         snakeScript.m_nAttack=m_nAttack;

        // Reparenting resets local position, and Create then places the shot at the world spawn
        // point with the template's z.
        objShot.transform.parent=m_trans.parent;
        objShot.transform.localPosition=new Vector3(0,0,0);
        snakeScript.Create(new Vector3(v2Pos.x,v2Pos.y,objShot.transform.position.z),v2Speed,GlobalDefine.eHurtType.E_HP);

        noitfyWarn(v2Pos);
        return objShot;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		// Non-trigger colliders and any contact after death are ignored.
		if(!other.isTrigger||m_eRoleState==eRoleState.E_DIED)
			return;
		checkSkillCollider(other);
		base.OnTriggerEnter2D(other);
		checkSkillTriggerEnter(other);
	}

	void OnTriggerStay2D(Collider2D other)
	{
		if(!other.isTrigger||m_eRoleState==eRoleState.E_DIED)
			return;
		checkSkillCollider(other);
		base.OnTriggerStay2D(other);
	}

	void OnTriggerExit2D(Collider2D other)
	{
		if(!other.isTrigger||m_eRoleState==eRoleState.E_DIED)
			return;
		base.OnTriggerExit2D(other);
	}
}
