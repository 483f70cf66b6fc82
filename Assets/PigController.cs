/*
 * A ground monster that watches the player, chases and strikes when close, and leaps toward the
 * player when the two stand on different ground. Start runs the shared setup, then either polls
 * every 0.1 seconds with UpdatePerSecond to switch between walking and pursuit, or, for a stupid
 * pig, goes straight into pursuit. While pursuing, Update calls executePursuit every frame, which
 * can enter the attack state, turn the pig round or start the playJump coroutine. The trigger
 * callbacks keep m_bInAtkRange current, and playAttack reads it to decide whether the player takes
 * damage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using galvaTra.Audio;

public class PigController : MonsterBase
{
	/// <summary>
	/// 休息一下随机的空隙时间,让行走顺序不一样
	/// </summary>
	float m_fRandomSpace;
	/// <summary>
	/// Only a positive x in v2Direction changes more than the position: it faces the pig right and
	/// negates its x scale to mirror it, while any other value keeps the direction and scale
	/// already set.
	/// </summary>
	public override void Create (Vector3 v3Pos ,Vector2 v2Direction)
	{
		if(m_trans == null)
			m_trans = transform;
		m_trans.localPosition = v3Pos;
		if(v2Direction.x > 0)//初始搜索左边
		{
			m_eDirection = GlobalDefine.eDirection.E_DIRE_R;
			m_trans.localScale = new Vector3(-m_trans.localScale.x ,m_trans.localScale.y ,m_trans.localScale.z);
		}
	}
	void Start()
	{
		Init();
		//随机一个休息的时间
		m_fRandomSpace = Random.Range(0.0f ,0.3f);
		addListener();
		// m_bStupid is read once here, so SetPigStupid must run before Start to decide whether the
		// polling coroutine is started at all.
		if(m_bStupid == false)
			StartCoroutine(UpdatePerSecond(0.1f));
		else
		{
			SetState (RoleBase.eRoleState.E_PURSUIT);
		}
	}
	void OnDestroy()
	{
		removeListener();
	}
	/// <summary>
	/// 是否让小猪变笨
	/// </summary>
	/// <param name="bValue">If set to <c>true</c> b value.</param>
	bool m_bStupid = false;
	public void SetPigStupid(bool bValue)
	{
		m_bStupid = bValue;
	}
	/// <summary>
	/// 强制直接禁止一切动作
	/// </summary>
	public void Forbit()
	{
		m_bForceForbit = true;
		playForbitAction();
	}
	public void Resume()
	{
		m_bForceForbit = false;
		resumeAction ();
	}

	/// <summary>
	/// 播放攻击
	/// </summary>
	/// <returns>The attack.</returns>
	IEnumerator playAttack()
	{
		// The start time is recorded even when no damage is dealt, so executePursuit waits
		// m_fAtkSpaceTime before the next attack either way.
		m_fTimeAtkBeg = Time.time;
		if(m_bInAtkRange == true && m_bForbitAction == false)
		{
			PlayerDataMgr.GetInstance().Hit(m_nAttack);
		}
		yield return null;
		SetState(RoleBase.eRoleState.E_PURSUIT);
	}
	bool m_bDiedAudio = false;
	bool m_bAudioAttack = false;
	/// <summary>
	/// 播放受到伤害、
	/// </summary>
	/// <returns>The hit.</returns>
	IEnumerator playHit()
	{
		SetState(RoleBase.eRoleState.E_HIT);
		m_anim.Play("Hit" ,0 ,0);
		AudioController.GetInstance().PlayEffectSpace(62 ,m_trans.position);
		if(m_bForbitAction == false)
		{
			AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
			// The do-while yields at least one frame so the Play call takes effect, then waits
			// until the Hit clip is current and has reached its end.
			do
			{
				yield return null;
				info = m_anim.GetCurrentAnimatorStateInfo(0);
			}
			while (info.normalizedTime < 1 || info.IsName("Hit") == false);
		}
		SetState(RoleBase.eRoleState.E_PURSUIT);
	}

	IEnumerator UpdatePerSecond(float fSec)
	{
		while(true)
		{
			if(m_bForbitAction == false)
			{
				if(m_eRoleState == RoleBase.eRoleState.E_NORMAL || m_eRoleState == RoleBase.eRoleState.E_WALK ||m_eRoleState == RoleBase.eRoleState.E_PURSUIT || m_eRoleState == RoleBase.eRoleState.E_NORMAL)
				{
					if(m_ePosState == RoleColliderController.ePosState.E_ON_THE_GROUND)
					{
						//判断搜索敌人
						float fxPlayer = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
						float fyPlayer = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;
						// This is a square alert box with strict bounds. With m_fAlertRange 5 and
						// the player at (10,0), pursuit starts only for x in (5,15) and y in
						// (-5,5).
						if( m_trans.position.x < fxPlayer + m_fAlertRange && m_trans.position.x > fxPlayer - m_fAlertRange
						   && m_trans.position.y < fyPlayer + m_fAlertRange && m_trans.position.y > fyPlayer - m_fAlertRange)
						{
							//do pursuit,警戒
							if(m_eRoleState != RoleBase.eRoleState.E_PURSUIT)
							{
								SetState (RoleBase.eRoleState.E_PURSUIT);
							}
						}
						else
						{
							// Outside the box a normal pig is set back to walking on every tick,
							// even if it was pursuing.
							if(m_bStupid == false)
							{
								SetState(RoleBase.eRoleState.E_WALK);
								resumeMove();
							}
						}
					}
				}
			}
			yield return new WaitForSeconds(fSec);
		}
	}
	bool checkTriggerJump()
	{
		GameObject objCollider = PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetTerrStand();
		if(null != objCollider)
		{
			//判断角色的时候在地面上，排除自己所站的地面
			if( m_listLastColliderGround.Count >0 && (m_listLastColliderGround[m_listLastColliderGround.Count - 1].gameObject != objCollider))
			{
				float fY = Mathf.Abs(m_trans.position.y - PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y);
				// With a box height of 1.5 the vertical gap must be over 1.0, and also under
				// m_fAlertRange, to trigger a jump.
				if(fY > m_boxSelf.size.y * 2/3 && fY < m_fAlertRange)
				{
					return true;
				}
			}
		}
		return false;
	}
	// ---------------------- 当跳跃时只判断一次地面碰撞盒判断跳跃结束之后进入else循环
	IEnumerator playJump()
	{
		if(m_eRoleState != RoleBase.eRoleState.E_DIED)
		{
			SetState(RoleBase.eRoleState.E_JUMP);
			m_anim.Play("Jump", 0, 0);
			//立刻更新动画到第二帧
			m_anim.Update(0);
			m_rigiSelf.velocity = new Vector2(0, m_rigiSelf.velocity.y);
			GameObject objPlayer = PlayerDataMgr.GetInstance().m_ObjPlayer;
			float ySpeed = 0;
			if(null != objPlayer)
			{
				float xSpeed = objPlayer.transform.position.x - m_trans.position.x;
				ySpeed = objPlayer.transform.position.y - m_trans.position.y;
				// The horizontal speed is the distance shortened by 0.3 toward zero, so 2 units
				// right gives 1.7 and 2 units left gives -1.7. Upward jumps add height and gravity
				// terms, and downward ones keep the raw negative difference.
				xSpeed = xSpeed > 0?xSpeed - 0.3f:xSpeed + 0.3f;
				ySpeed = ySpeed > 0?ySpeed + m_boxSelf.size.y + m_fGravityValue * 0.517f - 1.5f : ySpeed;
				m_rigiSelf.velocity = new Vector2(xSpeed , ySpeed);
				// Marking the pig airborne and clearing the ground list keeps stale ground from
				// counting for the landing wait and for checkTriggerJump.
				m_ePosState = RoleColliderController.ePosState.E_NORMAL;
				m_listLastColliderGround.Clear();
			}
			AnimatorStateInfo info;
			do
			{
				info = m_anim.GetCurrentAnimatorStateInfo(0);
				yield return null;
			}
			while (info.normalizedTime < 1 && info.IsName("Jump") == true);
			// Vertical speed is cut once the Jump clip ends or is left, and the pig then falls
			// under simulated gravity.
			m_rigiSelf.velocity = new Vector2(m_rigiSelf.velocity.x , 0);
		}
		else
			yield break;
		// Pursuit resumes only after the collision code reports ground again, and never for a dead
		// pig.
		while(m_ePosState != RoleColliderController.ePosState.E_ON_THE_GROUND)
			yield return null;
		if(m_eRoleState != RoleBase.eRoleState.E_DIED)
			SetState(RoleBase.eRoleState.E_PURSUIT);
	}
	void executePursuit()
	{
		if(m_bAudioAttack == false)
		{
			Vector2 v2 = Camera.main.WorldToScreenPoint(m_trans.position);
			// The attack sound plays once per pig, the first time it pursues while its position is
			// inside the screen.
			if(v2.x < Screen.width && v2.y < Screen.height && v2.x > 0 && v2.y > 0)
			{
				m_bAudioAttack = true;
				AudioController.GetInstance().PlayEffect(63 ,1.0f);
			}
		}
		//判断人的位置
		float xPlayer = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
		float yPlayer = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;
		float fValue = m_boxSelf.size.x * m_trans.localScale.x /2 ;
		//在范围则进行攻击
		//不超过碰撞盒的一半
		if(m_bInAtkRange == true && Time.time - m_fTimeAtkBeg >= m_fAtkSpaceTime)
			SetState(RoleBase.eRoleState.E_ATTACK);
		
		// The pig turns when the player is more than 2.5 units behind its facing direction.
		if( (m_eDirection == GlobalDefine.eDirection.E_DIRE_R && m_trans.position.x > xPlayer + 2.5f)
		   || (m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_trans.position.x < xPlayer - 2.5f))
		{
			//在攻击范围内改变方向
			if(m_bStupid == false)
				ChangeDirection();
		}
		if(m_bStupid == false && checkTriggerJump())
		{
			// playJump sets the state to E_JUMP, so Update stops calling executePursuit until the
			// pig lands.
			StartCoroutine("playJump");
		}else
		{
			//判断攻击
			if(m_anim.GetCurrentAnimatorStateInfo(0).IsName("Attack") == true)
			{
				if(m_eDirection == GlobalDefine.eDirection.E_DIRE_L)
				{
					if(m_rigiSelf.velocity.x != -m_fSpeedXPursuit)
						m_rigiSelf.velocity = new Vector2(-m_fSpeedXPursuit ,0);
				}
				else if(m_eDirection == GlobalDefine.eDirection.E_DIRE_R)
				{
					if(m_rigiSelf.velocity.x != m_fSpeedXPursuit)
						m_rigiSelf.velocity = new Vector2(m_fSpeedXPursuit, 0);
				}
			}
		}
	}
	void Update()
	{
		if(m_bForbitAction == false)
		{
			if(m_eRoleState == RoleBase.eRoleState.E_PURSUIT)
			{
				executePursuit ();
			}
		}
		// Gravity is simulated every frame, even while actions are forbidden.
		simulateGravity();
		if(m_eRoleState != RoleBase.eRoleState.E_DIED)
		{
			CheckDesSelf();
		}else
		{
			if(m_bDiedAudio == false)
			{
				m_bDiedAudio = true;
				// The death sound is guarded by a flag so it plays only once.
				AudioController.GetInstance().PlayEffectSpace(64 ,m_trans.position);
			}
		}
	}
#region 碰撞相关函数
	void OnTriggerEnter2D(Collider2D other)
	{
		// Only trigger colliders are handled here, and solid ones are ignored.
		if(other.isTrigger == false)
			return;
		base.OnTriggerEnter2D(other);
		// Touching the most recent ground collider again stops the pig in place.
		if(m_listLastColliderGround.Count > 0 && m_listLastColliderGround[m_listLastColliderGround.Count - 1] == other)
		{
			m_rigiSelf.velocity = new Vector2(0, 0); 
		}
		//撞技能，多进来的技能设为死亡
		checkSkillTriggerEnter(other);

		// Only the player's direct child named PLAYER_BODY counts as being in attack range, and
		// OnTriggerExit2D clears the flag with the same test.
		if(other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform && other.name == GlobalDefine.PLAYER_BODY)
			m_bInAtkRange = true;
	}
	void OnTriggerExit2D(Collider2D other)
	{
		if(other.isTrigger == false)
			return;
		base.OnTriggerExit2D(other);
		if(other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform && other.name == GlobalDefine.PLAYER_BODY)
			m_bInAtkRange = false;
	}
#endregion
}
