/*
 * Drives a ranged snake enemy built on MonsterBase. Create places it and sets its facing, and
 * Start caches the shot bone and attack box and starts a 0.1-second poll. The poll switches the
 * snake between walking and pursuit by the player's distance. While pursuing, Update moves it
 * toward the player and, once the attack interval has passed inside the attack box, enters
 * E_ATTACK; playAttack then fires a TrapDrop projectile part-way through the clip. In
 * trigger-ranged mode the snake stays between m_v2MoveRange.x and m_v2MoveRange.y and turns back
 * at either end.
 */
using UnityEngine;
using System.Collections;

public class SnakeRangedController : MonsterBase {
	float m_fRandomSpace;

	public enum eSnakeType
	{
		E_PURSUIT = 0,
		E_TRIGGER_RANGED,
	};
	/// <summary>
	/// SetAIType may overwrite this before Start, so Start reads the final mode.
	/// </summary>
	public eSnakeType m_eSnakeType = eSnakeType.E_TRIGGER_RANGED;
	/// <summary>
	/// World-space x bounds of the patrol: x is the left limit, y the right.
	/// </summary>
	public Vector2 m_v2MoveRange;
	/// <summary>
	/// Half-size of the square around the snake inside which it stops and attacks.
	/// </summary>
	float m_fAttackSpace;

	GameObject m_gameObjShotBone;
	/// <summary>
	/// Total of |vx| + |vy| for a shot, by the normalisation in playAttack.
	/// </summary>
	float m_fShotSpeed = 10;
	System.Collections.Generic.List< GameObject> m_listShot = new System.Collections.Generic.List<GameObject>();

	bool m_bDiedAudio = false;

	public override void Create(Vector3 v3Pos,Vector2 v2Direction)
	{
		if(m_trans == null)
			m_trans = transform; 
		m_trans.localPosition = v3Pos;
		
		// Only a rightward spawn changes anything: it records E_DIRE_R and mirrors the model by
		// negating localScale.x.
		if(v2Direction.x > 0)
		{
			m_eDirection = GlobalDefine.eDirection.E_DIRE_R;
			m_trans.localScale = new Vector3(-m_trans.localScale.x ,m_trans.localScale.y ,m_trans.localScale.z) ;
		}
	}

	void Start () {
		Init();
		m_fRandomSpace = Random.Range(0,0.3f);
		addListener();
		// The first FindObj in this object or its children marks where shots leave; without one
		// this throws.
		m_gameObjShotBone = GetComponentInChildren<FindObj>().gameObject;
		// Abs is needed because Create may already have negated scale.x; for example width 0.5
		// with scale -1 gives 3.
		m_fAttackSpace = Mathf.Abs(m_boxSelf.size.x * m_trans.localScale.x * 6);
		StartCoroutine("UpdatePerSecond",0.1f);

		if(m_eSnakeType == eSnakeType.E_TRIGGER_RANGED)
			m_bIsTerr = true;
		
	}

	/// <summary>
	/// Undoes the addListener from Start.
	/// </summary>
	void OnDestroy()
	{
		removeListener();
	}
	
	public void SetAIType(eSnakeType eType)
	{
		m_eSnakeType = eType;
	}

	GameObject CreateRangedAttack(Vector2 v2Pos,Vector2 v2Speed)
	{
		string strPath = "prefab/effect/E_monster_21_Attack";
		GameObject attackEffect = ObjCacheMgr.GetInstance().GetObject(strPath) as GameObject;
		TrapDrop trapDrop = null;
		if(attackEffect == null)
		{
			Object bundle = FS.Load(strPath);
			attackEffect = Object.Instantiate(bundle) as GameObject;
			trapDrop = attackEffect.AddComponent<TrapDrop>();
			attackEffect.SetActive(false);
			ObjCacheMgr.GetInstance().SetObject(strPath,attackEffect);
		}
		// The TrapDrop added to the template is copied into each clone, so the GetComponent below
		// finds it on both cache paths.
		attackEffect = Object.Instantiate(attackEffect,v2Pos,attackEffect.transform.rotation) as GameObject;
		attackEffect.SetActive(true);
		trapDrop = attackEffect.GetComponent<TrapDrop>();

		
		trapDrop.m_nAttack = m_nAttack;
		// The shot shares the snake's parent; for snakes spawned by MonsterGenMgr that is the
		// birth point, so live shots also count toward its cap.
		attackEffect.transform.parent = (m_trans.parent);
		attackEffect.transform.localPosition = new Vector3(0,0,0);
		// A mirrored snake rotates its shot 180° about y to match.
		if( m_trans.localScale.x < 0 )
			attackEffect.transform.localEulerAngles = new Vector3(0,180,0);
		else
			attackEffect.transform.localEulerAngles = new Vector3(0,0,0);
		m_listShot.Add(attackEffect);
		trapDrop.Create(new Vector3(v2Pos.x,v2Pos.y,attackEffect.transform.position.z),v2Speed,GlobalDefine.eHurtType.E_HP);
		return attackEffect;
	}
	
	IEnumerator playAttack()
	{
		
		// Update(0) applies the Play at once, so after the yield the state info already reports
		// Attack.
		m_anim.Play("Attack");
		m_anim.Update(0);
		galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace(61,m_trans.position);
		yield return null;
		AnimatorStateInfo stateInfo = m_anim.GetCurrentAnimatorStateInfo(0); 
		// If the animator is no longer in Attack, no shot is fired and the snake goes straight
		// back to pursuit.
		if(true == stateInfo.IsName("Attack"))
		{ 
			do
			{
				stateInfo = m_anim.GetCurrentAnimatorStateInfo(0); 
				yield return null;
			}
			while(stateInfo.normalizedTime < 0.325f);
			Vector2 v2PlayerPos = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position;
			float xValue = v2PlayerPos.x - m_trans.position.x;
			float yValue = v2PlayerPos.y - m_trans.position.y;
			// Dividing by |x| + |y| rather than the true length: an offset of (3,4) gives (4.29,
			// 5.71), a real speed of about 7.1; an offset of (0,0) divides by zero.
			float tempValue = Mathf.Abs(xValue) + Mathf.Abs(yValue);
			Vector2 v2Speed = new Vector2(m_fShotSpeed*xValue/tempValue , m_fShotSpeed*yValue/tempValue);
			GameObject shotObj = CreateRangedAttack(m_gameObjShotBone.transform.position,v2Speed);
			do
			{
				stateInfo = m_anim.GetCurrentAnimatorStateInfo(0); 
				yield return null;
			}
			while(stateInfo.normalizedTime < 1);
		}
		SetState(eRoleState.E_PURSUIT);	
		m_anim.Play("Idle");
		m_anim.Update(0);
		
		resumeMove();
	}
	
	IEnumerator playHit()
	{
		// A hit cancels any attack in progress, so the shot is not fired.
		StopCoroutine("playAttack");
		galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace(40,m_trans.position);
		SetState(eRoleState.E_HIT);
		m_anim.Play("Hit",0,0);
		
		// While actions are forbidden, the hit animation is not waited for and pursuit resumes in
		// the same frame.
		if(true != m_bForbitAction)
		{
			AnimatorStateInfo stateInfo = m_anim.GetCurrentAnimatorStateInfo(0); 
			while(true == stateInfo.IsName("Hit") && stateInfo.normalizedTime < 1 )
			{
				yield return null;
				stateInfo = m_anim.GetCurrentAnimatorStateInfo(0); 
			}
		}
		SetState(eRoleState.E_PURSUIT);
	}
	
	
	IEnumerator UpdatePerSecond(float fSec)
	{
		while(true)
		{
			if(false == m_bForbitAction )
			{
				if( (m_eRoleState == eRoleState.E_NORMAL) ||
				    (m_eRoleState == eRoleState.E_WALK) ||
				    (m_eRoleState == eRoleState.E_PURSUIT) ||
				    (m_eRoleState == eRoleState.E_NORMAL) )
				{
					if( m_ePosState == ePosState.E_ON_THE_GROUND)
					{
						float playerPosX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
						float playerPosY = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;
						
						// Pursues when the player is within m_fAlertRange horizontally and
						// m_fColliderSpace vertically; otherwise it walks and movement is resumed.
						if(m_trans.position.x < playerPosX + m_fAlertRange && m_trans.position.x > playerPosX - m_fAlertRange
						   && m_trans.position.y < playerPosY +m_fColliderSpace && m_trans.position.y > playerPosY- m_fColliderSpace)
						{
							SetState(eRoleState.E_PURSUIT);
						}
						else
						{
							SetState(eRoleState.E_WALK);
							resumeMove();
						}
					}
				}
			}

			yield return new WaitForSeconds(fSec);
		}
	}

	void executePursuit()
	{
		float playerPosX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
		float playerPosY = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;
		float xSpace = m_boxSelf.size.x * m_trans.localScale.x / 2;

		if(m_trans.position.x +m_fAttackSpace > playerPosX && m_trans.position.x - m_fAttackSpace < playerPosX 
		   && m_trans.position.y +m_fAttackSpace > playerPosY&& m_trans.position.y - m_fAttackSpace < playerPosY)
		{
			// The first frame in range only starts the timer; with an interval of 2, entering at t
			// = 5 attacks at t ≥ 7 and then every 2 seconds, stopping horizontal motion for the
			// attack.
			if(m_fTimeAtkBeg == 0 )
				m_fTimeAtkBeg = Time.time;
			else if( (Time.time - m_fTimeAtkBeg ) >= m_fAtkSpaceTime )
			{
				m_fTimeAtkBeg = Time.time;
				SetState(eRoleState.E_ATTACK);
				m_rigiSelf.velocity = new Vector2(0,m_rigiSelf.velocity.y);
			}
		}
		else
		{
			// A trigger-ranged snake stands still rather than chase a player outside its range.
			if(m_eSnakeType == eSnakeType.E_TRIGGER_RANGED && false == IsInMoveRange(playerPosX) )
				return;
			// Velocity is written only when it differs, and vertical speed is zeroed.
			if(m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_rigiSelf.velocity.x != -m_fSpeedXPursuit)
				m_rigiSelf.velocity = new Vector2(-m_fSpeedXPursuit,0);  
			else if(m_eDirection == GlobalDefine.eDirection.E_DIRE_R &&  m_rigiSelf.velocity.x != m_fSpeedXPursuit)
				m_rigiSelf.velocity = new Vector2(m_fSpeedXPursuit,0); 
		}
		// Turns around whenever the player is behind the current facing.
		if( (m_eDirection == GlobalDefine.eDirection.E_DIRE_R && m_trans.position.x > playerPosX) 
		   ||(m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_trans.position.x < playerPosX))
		   	ChangeDirection();
	}


	void Update () 
	{
		if( false == m_bForbitAction)
		{
			if(m_eRoleState == eRoleState.E_PURSUIT)
				executePursuit();
			
		}
		// Gravity applies in every state, including while actions are forbidden.
		simulateGravity();
		if(m_eRoleState != eRoleState.E_DIED)
		{
			if(m_eSnakeType == eSnakeType.E_PURSUIT)
				CheckDesSelf();
			checkOutMoveRange();
		}
		else
		{
			// The flag makes the death sound play only once.
			if(false == m_bDiedAudio)
			{
				m_bDiedAudio = true;
				galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace(39,m_trans.position);
			}
		}
	}

	bool IsInMoveRange(float fX)
	{
		// Both bounds are exclusive, so a player exactly on a limit counts as outside.
		if(fX > m_v2MoveRange.x && fX < m_v2MoveRange.y )
			return true;
		else
			return false;
	}

	void checkOutMoveRange()
	{
		// Patrol limits are ignored mid-attack; turning back also clears the attack timer, so the
		// next approach waits the full interval.
		if(m_eSnakeType == eSnakeType.E_TRIGGER_RANGED && m_eRoleState != eRoleState.E_ATTACK)
		{
			if( (m_eDirection == GlobalDefine.eDirection.E_DIRE_R && m_trans.position.x > m_v2MoveRange.y) 
			   ||(m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_trans.position.x < m_v2MoveRange.x))
			{
				SetState(eRoleState.E_WALK);
				resumeMove();
				m_fTimeAtkBeg = 0;
				ChangeDirection();
			}
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{   
		// Non-trigger colliders are skipped entirely, including the base handling.
		if(false == other.isTrigger )
			return;
		base.OnTriggerEnter2D(other);
		// This runs after the base handler, so it compares against the ground list as the base
		// left it.
		if(m_listLastColliderGround.Count > 0 && m_listLastColliderGround[m_listLastColliderGround.Count - 1] == other)
		{
			m_rigiSelf.velocity = new Vector2(0,0) ;
		}
		checkSkillTriggerEnter(other);
	}
	
	void OnTriggerExit2D(Collider2D other) {  
		if(false == other.isTrigger )
			return;  
		base.OnTriggerExit2D(other);
	}
}
