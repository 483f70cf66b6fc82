/*
 * Handles a 2D player character's trigger contacts with terrain, traps and pickups, and turns each
 * contact into a change of state, position, velocity, buffs, hit points or recorded respawn data.
 * triggerEnter, triggerStay and triggerExit each pass the contact to the base class first and then
 * add player-specific handling. On entry, triggerEnter runs processOnGround, checkColliderTerr and
 * checkColliderProp. On exit, triggerExit runs checkExitCollider, which undoes what entry set up,
 * such as attached moving platforms, movement limits and rope or water position state. Timed
 * effects run as coroutines started by name, so a repeat contact can stop and restart them.
 */
using UnityEngine;
using selneRo.Script.Battle.Terr;
using System.Collections;
using galvaTra.Audio;
using selneRo.Script.Battle.Guide;

/// <summary>
/// 人物控制基类
/// </summary>
public class PlayerCollider : RoleColliderController
{
    /// <summary>
    /// Movement limits set by obstacle terrain. The MOVE values come from plain obstacles and the
    /// SWIM values from obstacles that also carry TerrForbitSwim. R/L and T/D name the blocked
    /// direction.
    /// </summary>
    public enum eForbitMoveType
    {
        E_NORMAL,
        E_FORBIT_MOVE_R,
        E_FORBIT_MOVE_L,
        E_FORBIT_MOVE_T,
        E_FORBIT_MOVE_D,
        E_FORBIT_SWIM_R,
        E_FORBIT_SWIM_L,
        E_FORBIT_SWIM_T,
        E_FORBIT_SWIM_D,
    }

	/// <summary>
	/// Receives the pickup type, the world position of the touched object and its prop id.
	/// </summary>
	public delegate void NotifyCollectPropHandler(PropBase.ePropType eType,Vector3 v3Pos, int nPropId);
	
	/// <summary>
	/// Raised when a prop is collected. It is also raised with E_PROP_DOOR, a zero position and id
	/// 0 when the player reaches end terrain.
	/// </summary>
	public static event NotifyCollectPropHandler OnNotifyCollectProp;
	/// <summary>
	/// 动画控制
	/// </summary>
	protected Animator m_anim;
    /// <summary>
    /// 梯子最高点
    /// </summary>
    protected float m_fStairsMaxY = 0f;
    /// <summary>
    /// 梯子最低点
    /// </summary>
    protected float m_fStairsMinY = 0f;

    /// <summary>
    /// 上梯子前所op的的碰撞体
    /// </summary>
    protected Collider2D m_colliderSLadder = null;

    /// <summary>
    /// 物理移动方向
    /// </summary>
    protected Vector2 m_v2Movement;

    /// <summary>
    /// 物理移动限制
    /// </summary>
    protected eForbitMoveType m_eForbitMoveType1 = eForbitMoveType.E_NORMAL;
    /// <summary>
    /// m_eForbitMoveType1 is set only by left/right obstacles and this field only by top/bottom
    /// obstacles, so both limits can hold at once. checkExitCollider resets each one to E_NORMAL
    /// when the matching obstacle is left.
    /// </summary>
    protected eForbitMoveType m_eForbitMoveType2 = eForbitMoveType.E_NORMAL;

	/// <summary>
	/// 结束一个操作
	/// </summary>
	public virtual void endOperate()
	{
	}

	/// <summary>
	/// Empty hooks for derived classes. processOnGround and checkColliderTerr call them to change
	/// state and to react to a hard landing.
	/// </summary>
	public virtual void SetRoleState(RoleBase.eRoleState state){}
	public virtual void DropOnGround(){}
	
	/// <summary>
	/// These private Unity trigger callbacks have empty bodies. The real handling is in the
	/// protected triggerEnter, triggerStay and triggerExit methods.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D other)
	{
	}
	
	private void OnTriggerExit2D(Collider2D other)
	{
	}
	
	private void OnTriggerStay2D(Collider2D other)
	{
	}
	
	/// <summary>
	/// 进入触发体时
	/// </summary>
	/// <param name="other">碰撞体</param>
	protected void triggerEnter(Collider2D other)
	{
		// Only trigger colliders are handled, and nothing happens while the skill flush animation
		// plays on layer 0.
		if(!other.isTrigger)
			return;

		if(m_anim.GetCurrentAnimatorStateInfo(0).IsName(GlobalDefine.ANIM_NAME_SKILL_FLUSH))
			return;

		// The vertical speed is read before the base handler runs, so processOnGround compares the
		// speed from before this contact was processed.
		float fVelocityYLast = m_rigiSelf.velocity.y;

		base.OnTriggerEnter2D(other);

		TerrBase terr = other.GetComponent<TerrBase>();
		// 地形
		if(terr!=null)
		{
			// 处理在地面情况
			processOnGround(fVelocityYLast);
		}

		//	检查相碰地形
		checkColliderTerr(other);

		// A dropping trap hurts only when m_bMonster is set. With hurt type E_DIED it kills
		// outright, otherwise it removes m_nAttack hit points.
		TrapDrop terrDrop = other.GetComponent<TrapDrop>();
		if(terrDrop!=null)
		{
			if(terrDrop.m_bMonster)
			{
				if(terrDrop.m_eHurtType == GlobalDefine.eHurtType.E_DIED)
					SetRoleState(RoleBase.eRoleState.E_DIED);
				else
					PlayerDataMgr.GetInstance().Hit(terrDrop.m_nAttack);
			}
		}

		// A rock works the other way round: E_HP removes m_nAttack, and every other hurt type
		// kills.
		TrapRock terrRock = other.GetComponent<TrapRock>();
		if(terrRock != null)
		{
			if(terrRock.m_eHurtType == GlobalDefine.eHurtType.E_HP)
				PlayerDataMgr.GetInstance().Hit(terrRock.m_nAttack);
			else
				SetRoleState(RoleBase.eRoleState.E_DIED);
		}

		// 定时爆炸陷阱
		TrapBomb terrBomb = other.GetComponent<TrapBomb>();
		// The bomb trap is set off and its damage is applied at the moment of contact.
		if(terrBomb != null)
		{
			terrBomb.TriggerBomb();
			PlayerDataMgr.GetInstance().Hit(terrBomb.m_nAttack);
		}

		// 断裂的阶梯
		BrokenStep terrBroken = other.GetComponent<BrokenStep>();
		if(terrBroken != null)
		{
			// A broken step only starts to collapse if it is the last entry in
			// m_listLastColliderGround, meaning the player is standing on it. Merely brushing it
			// does nothing.
			if(m_listLastColliderGround.Count > 0 && m_listLastColliderGround[m_listLastColliderGround.Count-1] == other)
			{
				terrBroken.BeginBroken();
			}
		}		
		
		//	获取道具
		checkColliderProp(other);
	}

	/// <summary>
	/// 处理地面情况
	/// </summary>
	/// <param name="fVelocityYLast">上一Y速度</param>
	private void processOnGround(float fVelocityYLast)
	{
		// This runs only when the base handler has left the player on the ground.
		if(m_ePosState == ePosState.E_ON_THE_GROUND)
		{
			
			// A hard landing is a jump or fall that arrived faster than 12 units per second
			// downward and now has zero vertical speed. For example, a fall at -15 that stops
			// triggers DropOnGround, while one at -8 does not.
			if((m_eRoleState == RoleBase.eRoleState.E_JUMP||m_eRoleState == RoleBase.eRoleState.E_DJUMP||m_eRoleState == RoleBase.eRoleState.E_LJUMP||m_eRoleState == RoleBase.eRoleState.E_FALL)
			&&fVelocityYLast < -12.0f && m_rigiSelf.velocity.y ==0f)
				DropOnGround();
			
			// Landing resets most states to E_NORMAL. Dead, climbing, walking and swimming states
			// are kept.
			if(m_eRoleState != RoleBase.eRoleState.E_DIED 
			   && m_eRoleState != RoleBase.eRoleState.E_CLIMB
			   && m_eRoleState != RoleBase.eRoleState.E_WALK
			   && m_eRoleState != RoleBase.eRoleState.E_SWIM)
				SetRoleState(RoleBase.eRoleState.E_NORMAL);
			
			m_rigiSelf.velocity = new Vector2(0f,0f);
			PlayerDataMgr playerdataMgr = PlayerDataMgr.GetInstance();
			playerdataMgr.IsElasticState = false;

			// The landing spot is stored as a checkpoint. A dead player is stored as E_NORMAL so
			// that respawning there does not restore the death state.
			if(m_eRoleState == RoleBase.eRoleState.E_DIED)
				playerdataMgr.Record(m_trans.position,RoleBase.eRoleState.E_NORMAL,0);
			else
				playerdataMgr.Record(m_trans.position,m_eRoleState,0);
		}
	}
	
	/// <summary>
	/// 持续碰撞
	/// </summary>
	/// <param name="other">碰撞体</param>
	protected void triggerStay(Collider2D other)
	{
		// Re-lands the player only while it is resting with zero vertical speed without being
		// marked as grounded. Because the speed passed on is 0, the hard-landing check in
		// processOnGround cannot fire from this path.
		if(!other.isTrigger || m_rigiSelf == null)
			return;

		if(m_anim.GetCurrentAnimatorStateInfo(0).IsName(GlobalDefine.ANIM_NAME_SKILL_FLUSH))
			return;

		float fVelocityYLast = m_rigiSelf.velocity.y;

		if(fVelocityYLast == 0f && m_ePosState != ePosState.E_ON_THE_GROUND)
		{
			base.OnTriggerStay2D(other);

			TerrBase terr = other.GetComponent<TerrBase>();
			// 地形
			if(terr!=null)
			{
				// 处理在地面情况
				processOnGround(fVelocityYLast);
			}
		}
	}
	
	/// <summary>
	/// 离开碰撞
	/// </summary>
	/// <param name="other">碰撞体</param>
	protected void triggerExit(Collider2D other)
	{
		if(!other.isTrigger)
			return;

		base.OnTriggerExit2D(other);

		// Leaving the collider saved when the player was placed on a slanted ladder clears that
		// link, and the slanted-ladder position state is reset.
		if(other == m_colliderSLadder)
		{
			m_colliderSLadder = null;
			if(m_ePosState == ePosState.E_ON_THE_S_LADDER)
				m_ePosState = ePosState.E_NORMAL;
		}

		checkExitCollider(other);
	}
	
	/// <summary>
	/// 检查相碰的道具
	/// </summary>
	/// <param name="other">碰撞体</param>
	private void checkColliderProp(Collider2D other)
	{
		PropBase prop = other.GetComponent<PropBase>();
		if(prop!=null)
		{
			if(OnNotifyCollectProp!=null)
				OnNotifyCollectProp(prop.PropType, other.transform.position,prop.PropId);
			// The collider is disabled before Destroy because Unity destroys the object only at
			// the end of the frame. This stops the same pickup from being collected twice by
			// further contacts in that frame.
			AudioController.GetInstance().PlayEffect(28,1f);
            other.enabled = false;
            Destroy(other.gameObject);
        }
	}
	
	/// <summary>
	/// 检查相碰的地形
	/// </summary>
	/// <param name="other">碰撞体</param>
	private void checkColliderTerr(Collider2D other)
	{
		// The TerrBase may sit on the parent of the touched collider. In that case the parent's
		// terrain type decides the case.
		TerrBase terr = other.GetComponent<TerrBase>();
		if(terr == null)
		{
			if(other.transform.parent != null)
				terr = other.transform.parent.GetComponent<TerrBase>();
		}
		
		if(terr!=null)
		{
			switch(terr.TerrType)
			{
			case TerrBase.eTerrType.E_TERR_TRAP_SURROUND:
				PlayerDataMgr.GetInstance().Hit(1);
				break;
			case TerrBase.eTerrType.E_TERR_TRAP_SLOW:
				TrapSlow trapSlow = terr.GetComponent<TrapSlow>();
				
				PlayerDataMgr.GetInstance().AddBuff(BuffMgr.eBuffType.E_SLOW,trapSlow.m_fSlowRate,trapSlow.m_fEffectTime);
				// The animator speed is scaled by the slow rate unless the rate is zero, which
				// would freeze the animation.
				if(trapSlow.m_fSlowRate != 0f)
				{
					if(m_anim)
					{
						m_anim.speed = trapSlow.m_fSlowRate;
					}
				}
				break;
			case TerrBase.eTerrType.E_TERR_TRAP_CONFUSION:
				AudioController.GetInstance().PlayEffect(45,1f);
				TrapConfusion trapConfusion = terr.GetComponent<TrapConfusion>();
				PlayerDataMgr.GetInstance().AddBuff(BuffMgr.eBuffType.E_CONFUSION,1f,trapConfusion.m_fEffectTime);
				break;
			case TerrBase.eTerrType.E_TERR_S_LADDER:
				// The player lands on a slanted ladder when falling onto it while not grounded, or
				// while already on one. The two child transforms mark its ends.
				if((m_ePosState != ePosState.E_ON_THE_GROUND && m_rigiSelf.velocity.y <0f)||m_ePosState == ePosState.E_ON_THE_S_LADDER)
				{
					if(other.transform.childCount > 0 )
					{
						m_colliderSLadder = other;
						m_rigiSelf.velocity = new Vector2(0f,0f);

						SetRoleState(RoleBase.eRoleState.E_NORMAL);
			
						Vector2 v2Point1 = other.transform.GetChild(0).position;
						Vector2 v2Point2 = other.transform.GetChild(1).position;

						// Height is interpolated along the line between the two children and
						// lifted by 0.6. For example, with ends (0,0) and (4,2) and the player at
						// x=2: 2/4*2+0+0.6 = 1.6.
						float fY = (v2Point2.y-v2Point1.y)/(v2Point2.x-v2Point1.x)*(m_trans.position.x-v2Point1.x)+v2Point1.y + 0.6f;
	
						m_trans.position = new Vector3(m_trans.position.x,fY,m_trans.position.z);						
					}
				}
				break;
			case TerrBase.eTerrType.E_TERR_END:
				if(OnNotifyCollectProp!=null)
					OnNotifyCollectProp(PropBase.ePropType.E_PROP_DOOR,Vector3.zero,0);
				break;
			case TerrBase.eTerrType.E_TERR_TRAP_DIED:
				SetRoleState(RoleBase.eRoleState.E_DIED);
				m_trans.position = new Vector3(other.transform.position.x,m_trans.position.y,m_trans.position.z);
				
				Animator animator = other.GetComponent<Animator>();
				if(animator)
				{
					AudioController.GetInstance().PlayEffect(43,1f);
					animator.Play("atk");
				}
				break;
			case TerrBase.eTerrType.E_TERR_TRAP_DIEDAREA:
				SetRoleState(RoleBase.eRoleState.E_DIED);
				break;
			case TerrBase.eTerrType.E_TERR_ROTATION:
				// The swing is restarted only when it is not mid-play, meaning the current state
				// is neither action or its normalized time lies outside 0 to 1. Stopping by name
				// first keeps only one delayed swing pending.
				if(m_ePosState == ePosState.E_ON_THE_GROUND && other == m_listLastColliderGround[m_listLastColliderGround.Count-1])
				{
					Animator anim = other.GetComponent<Animator>();
					if(anim)
					{
						AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
						if((!info.IsName("rightAction")
						&& !info.IsName("leftAction"))
						|| info.normalizedTime <= 0f 
						|| info.normalizedTime >= 1f)
						{
							StopCoroutine("playTerrAction");
							StartCoroutine("playTerrAction",other);
						}
					}
				}
				break;
			case TerrBase.eTerrType.E_TERR_MOVE:
				// Moving, ship and pendulum terrain only carry the player's rigidbody when they
				// are the ground the player stands on. Flow terrain carries it whenever touched.
				if(m_ePosState == ePosState.E_ON_THE_GROUND && m_listLastColliderGround[m_listLastColliderGround.Count-1] == other)
				{
					other.GetComponent<TerrMove>().FollowMove(m_rigiSelf);					
				}
				break;
			case TerrBase.eTerrType.E_TERR_SHIP:
				if(m_ePosState == ePosState.E_ON_THE_GROUND && m_listLastColliderGround[m_listLastColliderGround.Count-1] == other)
				{
					other.GetComponent<TerrShip>().FollowMove(m_rigiSelf);
				}
				break;
			case TerrBase.eTerrType.E_TERR_FLOW:
				other.GetComponent<TerrFlow>().FollowMove(m_rigiSelf);
				break;
			case TerrBase.eTerrType.E_TERR_PENDULUM:
				if(m_ePosState == ePosState.E_ON_THE_GROUND && m_listLastColliderGround[m_listLastColliderGround.Count-1] == other)
				{
					other.GetComponent<TerrPendulum>().FollowMove(m_rigiSelf);
				}
				break;
			case TerrBase.eTerrType.E_TERR_ROPE:
				// The player is hung half a unit below the rope's pivot with zero velocity, and
				// the rope then moves the rigidbody.
				m_trans.position = new Vector3(other.transform.position.x,other.transform.position.y - 0.5f,m_trans.position.z);

				m_ePosState = ePosState.E_ON_THE_ROPE;

				m_rigiSelf.velocity = new Vector2(0f,0f);

				other.GetComponent<TerrRope>().FollowMove(m_rigiSelf);	
				break;
			case TerrBase.eTerrType.E_TERR_TRAP_HURT:
				selneRo.Script.Battle.Terr.TerrTrapHurt trapHurt = other.GetComponent<selneRo.Script.Battle.Terr.TerrTrapHurt>();
				if(trapHurt != null)
					PlayerDataMgr.GetInstance().Hit(trapHurt.m_nAttack);
				else
					PlayerDataMgr.GetInstance().Hit(1);
				break;
			case TerrBase.eTerrType.E_TERR_TRAP_WEAK:
				// A weakening trap hurts only while Hp is above 1.
				if(PlayerDataMgr.GetInstance().Hp > 1)
				{
					PlayerDataMgr.GetInstance().Hit(1);
				}				
				break;
			case TerrBase.eTerrType.E_TERR_TRAP_FREEZE:
				// Each touch restarts a five-second freeze, so touching again extends it instead
				// of stacking.
				StopCoroutine("startFreeze");
				StartCoroutine("startFreeze",5f);
				break;
			case TerrBase.eTerrType.E_TERR_STAIR:
				// The player grabs a stair only while moving vertically and alive. The jump count
				// is reset and the player is snapped to the stair's x.
				if(m_rigiSelf.velocity.y !=0 && m_eRoleState != RoleBase.eRoleState.E_DIED)
				{
					m_nJumpTimes = 0;

					m_colliderLastStairs = other;

					m_ePosState = ePosState.E_ON_THE_STAIR;	

					SetRoleState(RoleBase.eRoleState.E_CLIMB_IDLE);

					m_trans.position = new Vector3(other.transform.position.x,m_trans.position.y,m_trans.position.z);
					m_rigiSelf.velocity = new Vector2(0f,0f);

					BoxCollider2D boxStair = m_colliderLastStairs.GetComponent<BoxCollider2D>();
					// Climb limits come from the stair box and the player box, both scaled. For
					// example, a stair at y=10 with box height 4, and a player with box height 2,
					// scale 1 and offset 0, give max 10+2+1-0 = 13 and min 10-2-2 = 6.
					float fSizeStairsY = boxStair.size.y * m_colliderLastStairs.transform.localScale.y/2f;
					float fOffsetStairY = boxStair.offset.y * m_colliderLastStairs.transform.localScale.y;
					float fPosStairY = m_colliderLastStairs.transform.position.y + fOffsetStairY;

					float fSizeRoleY = m_boxSelf.size.y * m_trans.localScale.y/2f;
					float fOffsetRoleY = m_boxSelf.offset.y * m_trans.localScale.y;

					m_fStairsMaxY = fPosStairY + fSizeStairsY + fSizeRoleY - fOffsetRoleY;
					m_fStairsMinY = fPosStairY - fSizeStairsY - 2f*fSizeRoleY;

					GuideMgr.GetInstance().NextGuide(GuideMgr.eGuideStep.E_STEP_CLIMB_3);
				}
				break;
			case TerrBase.eTerrType.E_TERR_OBSTACKE_LR:
				TerrForbitSwim forbitSwimLR = other.GetComponent<TerrForbitSwim>();
				// Swim-only barriers are ignored unless the player is in water.
				if(forbitSwimLR != null && m_ePosState != ePosState.E_IN_THE_WATER)
				{
					break;
				}
				float fPosLX = m_trans.position.x + m_boxSelf.offset.x * m_trans.localScale.x;
				float fSizeLX = m_boxSelf.size.x * m_trans.localScale.x/2f;
				Transform transLR = other.transform;
				BoxCollider2D boxLTR = other.GetComponent<BoxCollider2D>();
				float fPosTRX = transLR.position.x + boxLTR.offset.x * transLR.localScale.x;
				float fSizeTRX = boxLTR.size.x * transLR.localScale.x/2f;
				m_rigiSelf.velocity = new Vector2(0f,m_rigiSelf.velocity.y);
				// Edges are compared in world space. If the player's left edge is left of the
				// obstacle's left edge, the player is on its left side and moving right is
				// blocked; if the player's right edge is past the obstacle's right edge, moving
				// left is blocked.
				if(fPosLX - fSizeLX < fPosTRX - fSizeTRX)
					m_eForbitMoveType1 = forbitSwimLR == null ? eForbitMoveType.E_FORBIT_MOVE_R : eForbitMoveType.E_FORBIT_SWIM_R;
				else if(fPosLX + fSizeLX > fPosTRX + fSizeTRX)
					m_eForbitMoveType1 = forbitSwimLR == null ? eForbitMoveType.E_FORBIT_MOVE_L : eForbitMoveType.E_FORBIT_SWIM_L;
			break;
			case TerrBase.eTerrType.E_TERR_OBSTACKE_TB:
				TerrForbitSwim forbitSwimBT = other.GetComponent<TerrForbitSwim>();
				// Nothing is done when this obstacle is the ground the player is standing on, so
				// standing on its top sets no limit.
				if(m_listLastColliderGround.Count == 0 || m_listLastColliderGround[m_listLastColliderGround.Count-1] != other)
				{
					float fPosTY = m_trans.position.y + m_boxSelf.offset.y * m_trans.localScale.y;
					float fSizeTY = m_boxSelf.size.y * m_trans.localScale.y/2f;
					Transform transTB = other.transform;
					BoxCollider2D boxTTB = other.GetComponent<BoxCollider2D>();
					float fPosTBY = transTB.position.y + boxTTB.offset.y * transTB.localScale.y;
					float fSizeTBY = boxTTB.size.y * transTB.localScale.y/2f;

					if(forbitSwimBT == null)
					{
						// When rising into a solid obstacle from below its bottom edge, upward
						// speed is cut and the player is set half its box height below that edge.
						if(m_rigiSelf.velocity.y >0 && fPosTY < fPosTBY - fSizeTBY)
						{
							m_rigiSelf.velocity = new Vector2(m_rigiSelf.velocity.x,0f);
							m_trans.position = new Vector3(m_trans.position.x,fPosTBY - fSizeTBY - fSizeTY,m_trans.position.z);
						}
					}
					else if(m_ePosState != ePosState.E_IN_THE_WATER)
					{
						break;
					}

					if(fPosTY - fSizeTY < fPosTBY - fSizeTBY)
						m_eForbitMoveType2 = forbitSwimBT == null ? eForbitMoveType.E_FORBIT_MOVE_T : eForbitMoveType.E_FORBIT_SWIM_T;
					else if(fPosTY + fSizeTY > fPosTBY + fSizeTBY)
						m_eForbitMoveType2 = forbitSwimBT == null ? eForbitMoveType.E_FORBIT_MOVE_D : eForbitMoveType.E_FORBIT_SWIM_D;
				}
				break;
			case TerrBase.eTerrType.E_TERR_WATER:
				// Entering water records a swim checkpoint. Only the first contact switches the
				// state to swimming, stops the player and resets jumps, while a dead player is
				// simply stopped.
				PlayerDataMgr.GetInstance().Record(m_trans.position,RoleBase.eRoleState.E_SWIM,0);
				m_ePosState = ePosState.E_IN_THE_WATER;
				if(m_eRoleState != RoleBase.eRoleState.E_SWIM && m_eRoleState != RoleBase.eRoleState.E_DIED)
				{
					SetRoleState(RoleBase.eRoleState.E_SWIM);
					m_rigiSelf.velocity = new Vector2(0f,0f);
					m_nJumpTimes = 0;
				}
				else if(m_eRoleState == RoleBase.eRoleState.E_DIED)
					m_rigiSelf.velocity = new Vector2(0f,0f);
				
				AnimatorStateInfo swimInfo = m_anim.GetCurrentAnimatorStateInfo(0);
				// The Swim animation is started from its beginning only if it is not already
				// playing, so repeated contacts do not restart it.
				if(!swimInfo.IsName("Swim"))
					m_anim.Play("Swim",0,0f);
				break;
			case TerrBase.eTerrType.E_TERR_REBORN:
				TerrRebornPos rebornPos = other.GetComponent<TerrRebornPos>();
				if(rebornPos != null)
				{
					// A respawn marker overwrites the recorded position, state and level with its
					// own values.
					PlayerDataMgr.GetInstance().Record(rebornPos.m_v2Pos,rebornPos.m_eRoleState,rebornPos.m_nRebornLevel);
				}
				break;
			}			
		}

	}

	private IEnumerator startFreeze(float fSec)
	{
		// Movement is blocked for fSec seconds through the shared player data.
		PlayerDataMgr.GetInstance().ForbitMove = true;
		yield return new WaitForSeconds(fSec);
		PlayerDataMgr.GetInstance().ForbitMove = false;
	}

	private IEnumerator playTerrAction(Collider2D colliderTerr)
	{
		// After a 0.3 second delay, the terrain swings toward the side of it the player is on. If
		// it was still the player's ground, the grounded state is dropped.
		yield return new WaitForSeconds(0.3f);
		if(colliderTerr)
		{
			Animator anim = colliderTerr.GetComponent<Animator>();
			if(anim)
			{
				anim.enabled = true;
				if(m_trans.position.x> colliderTerr.transform.position.x)
				anim.Play("rightAction",0,0f);
				else
				anim.Play("leftAction",0,0f);
			}

			if(m_ePosState == ePosState.E_ON_THE_GROUND && m_listLastColliderGround[m_listLastColliderGround.Count-1] == colliderTerr)
			{
				m_ePosState = ePosState.E_NORMAL;
			}
		}
	}

	private void checkExitCollider(Collider2D other)
	{
		TerrBase terr = other.GetComponent<TerrBase>();
		// As on entering, the terrain may be set on the parent, with the collider on a child.
		if(terr==null && other.transform.parent != null)
			terr = other.transform.parent.GetComponent<TerrBase>();
		if(terr==null)
			return;

		switch(terr.TerrType)
		{
		case TerrBase.eTerrType.E_TERR_TRAP_SLOW:
			// Leaving a slow or confusion area calls StartEffectTime for the same buff that was
			// added on entry.
			PlayerDataMgr.GetInstance().StartEffectTime(BuffMgr.eBuffType.E_SLOW);
			break;
		case TerrBase.eTerrType.E_TERR_TRAP_CONFUSION:
			PlayerDataMgr.GetInstance().StartEffectTime(BuffMgr.eBuffType.E_CONFUSION);
			break;
		case TerrBase.eTerrType.E_TERR_MOVE:
			// Passing null detaches the player's rigidbody from the moving terrain that was
			// carrying it.
			other.GetComponent<TerrMove>().FollowMove(null);
			break;
		case TerrBase.eTerrType.E_TERR_SHIP:
			other.GetComponent<TerrShip>().FollowMove(null);
			break;
		case TerrBase.eTerrType.E_TERR_FLOW:
			other.GetComponent<TerrFlow>().FollowMove(null);
			break;
		case TerrBase.eTerrType.E_TERR_PENDULUM:
			other.GetComponent<TerrPendulum>().FollowMove(null);
			break;
		case TerrBase.eTerrType.E_TERR_ROPE:
			other.GetComponent<TerrRope>().FollowMove(null);
			m_ePosState = ePosState.E_NORMAL;
			break;
		case TerrBase.eTerrType.E_TERR_STAIR:
			break;
		case TerrBase.eTerrType.E_TERR_OBSTACKE_LR:
			m_eForbitMoveType1 = eForbitMoveType.E_NORMAL;
			break;
		case TerrBase.eTerrType.E_TERR_OBSTACKE_TB:
			m_eForbitMoveType2 = eForbitMoveType.E_NORMAL;
			break;
		case TerrBase.eTerrType.E_TERR_TRAP_DIED:
			Animator animator = other.GetComponent<Animator>();
			if(animator)
				animator.Play("Idle");
			break;
		case TerrBase.eTerrType.E_TERR_WATER:
			// Leaving water resets the position state only when the player is not swimming.
			if(!(m_eRoleState == RoleBase.eRoleState.E_SWIM))
				m_ePosState = ePosState.E_NORMAL;
			break;
		case TerrBase.eTerrType.E_TERR_COLLECT:
			break;
		case TerrBase.eTerrType.E_TERR_END:
			break;
		case TerrBase.eTerrType.E_TERR_DROPTRAP_AREA:
			break;
		case TerrBase.eTerrType.E_TERR_ROTATION:
			break;
		case TerrBase.eTerrType.E_TERR_WHEEL:
			break;
		case TerrBase.eTerrType.E_TERR_TRAP_HURT:
			break;
		case TerrBase.eTerrType.E_TERR_TRAP_WEAK:
			break;
		case TerrBase.eTerrType.E_TERR_TRAP_FREEZE:
			break;
		case TerrBase.eTerrType.E_TERR_TRAP_DIEDAREA:
			break;
		}

	}

	/// <summary>
	/// 屏障类
	/// </summary>
	protected GameObject m_gameObjShieldEffect = null;
}
