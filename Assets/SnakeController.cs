/*
 * Drives a snake enemy's ground AI. A coroutine checks every 0.1 seconds whether the player is
 * inside an alert box and switches between pursuit and walking. While pursuing, Update steers the
 * snake toward the player, stops it when in attack range and enters the attack state after a
 * cooldown. The trigger callbacks set m_bInAtkRange from contact with the player's body collider.
 * For the trigger types, m_v2MoveRange bounds the patrol. The attack and hit coroutines both end
 * by returning to pursuit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using galvaTra.Audio;

public class SnakeController : MonsterBase {
    public enum eSnakeType {
        E_PURSUIT,
        E_TRIGGER_RANGED,
        E_TRIGGER_PURSUIT
    }

    /// <summary>
    /// E_TRIGGER_RANGED only steers while the player's x is inside the move range, and it always
    /// turns at the range edges. E_TRIGGER_PURSUIT turns at the edges only when it is not pursuing.
    /// E_PURSUIT is never bounded and calls CheckDesSelf instead.
    /// </summary>
    public eSnakeType m_eSnakeType = eSnakeType.E_TRIGGER_RANGED;
    private float m_fRandomSpace;
    /// <summary>
    /// The x component is the left bound and y is the right bound, both exclusive.
    /// </summary>
    public Vector2 m_v2MoveRange;
    /// <summary>
    /// Makes sure the death sound plays only once after the died state is reached.
    /// </summary>
    private bool m_bDiedAudio = false;

    /// <summary>
    /// A positive direction x faces the snake right by mirroring its scale. Any other value leaves
    /// the direction and scale unchanged.
    /// </summary>
    public override void Create(Vector3 v3Pos, Vector2 v2Direction)
    {
        if(m_trans == null)
            m_trans = transform;

        m_trans.localPosition = v3Pos;

        if (v2Direction.x > 0)
        {
            m_eDirection = GlobalDefine.eDirection.E_DIRE_R;
            m_trans.localScale = new Vector3(-m_trans.localScale.x, m_trans.localScale.y, m_trans.localScale.z);
        }
    }

    void Start() {
        Init();

        m_fRandomSpace = Random.Range(0.0f, 0.3f);
        addListener();

        // The coroutine is started by name with 0.1 as fSec, so the state check runs about ten
        // times a second.
        StartCoroutine("UpdatePerSecond", 0.1f);
        if (m_eSnakeType == eSnakeType.E_TRIGGER_RANGED || m_eSnakeType == eSnakeType.E_TRIGGER_PURSUIT)
            m_bIsTerr = true;
    }

    void OnDestroy()
    {
        removeListener();
    }

    public void SetAIType(eSnakeType eType)
    {
        m_eSnakeType = eType;
    }

    IEnumerator playAttack()
    {
        // The pursuit cooldown is measured from this timestamp.
        m_fTimeAtkBeg = Time.time;

        //Attack damage
        if(m_bInAtkRange == true)
        {
            if(PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState() != RoleBase.eRoleState.E_DIED &&
                m_bForbitAction == false)
            {
                // The hit sound plays only when Hit returns true.
                if (PlayerDataMgr.GetInstance().Hit(m_nAttack))
                    AudioController.GetInstance().PlayEffectSpace(38, m_trans.position);
            }
        }

        // Waits one frame before going back to pursuit.
        yield return null;

        SetState(eRoleState.E_PURSUIT);
    }

    IEnumerator playHit()
    {
        SetState(eRoleState.E_HIT);
        m_anim.Play("Hit", 0, 0);

        AudioController.GetInstance().PlayEffectSpace(40, m_trans.position);

        // Waits until the Hit clip has played through once (normalizedTime of at least 1). It also
        // keeps waiting through frames where the animator has not yet entered Hit. When action is
        // forbidden, pursuit resumes at once.
        if (m_bForbitAction == false)
        {
            AnimatorStateInfo stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
            do
            {
                yield return null;
                stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
            } while (!stateInfo.IsName("Hit") || stateInfo.normalizedTime < 1);
        }

        resumeMove();
        SetState(eRoleState.E_PURSUIT);
    }

    IEnumerator UpdatePerSecond(float fSec)
    {
        while (true)
        {
            if (m_bForbitAction == false)
            {
                // default(eRoleState) is the enum's zero value. Attack, hit and died states are
                // left alone, so their own coroutines or logic can finish.
                if (m_eRoleState == default(RoleBase.eRoleState) || m_eRoleState == RoleBase.eRoleState.E_WALK ||
                   m_eRoleState == RoleBase.eRoleState.E_PURSUIT || m_eRoleState == RoleBase.eRoleState.E_NORMAL)
                {
                    if (m_ePosState == ePosState.E_ON_THE_GROUND)
                    {
                        float fPlayerPosX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
                        float fPlayerPosY = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;

                        // With an alert range of 3 and the player at x=10, the snake must be
                        // strictly between x=7 and x=13, and within m_fColliderSpace vertically.
                        if (m_trans.position.x < fPlayerPosX + m_fAlertRange && m_trans.position.x > fPlayerPosX - m_fAlertRange 
                            && m_trans.position.y < fPlayerPosY + m_fColliderSpace && m_trans.position.y > fPlayerPosY - m_fColliderSpace)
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
        float fPlayerPosX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;

        //if in AIType, one time script
        if(m_eSnakeType == eSnakeType.E_TRIGGER_RANGED && IsInMoveRange(fPlayerPosX) == false)
            return;

        //Check and change direction
        if((m_eDirection == GlobalDefine.eDirection.E_DIRE_R && m_trans.position.x > fPlayerPosX) ||
            (m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_trans.position.x < fPlayerPosX))
        {
            ChangeDirection();
        }

        if(m_bInAtkRange == true)
        {
            // Stops the snake while in range. With the last attack at 5.0 s and a spacing of 1.5
            // s, the next attack starts once Time.time reaches 6.5.
            m_rigiSelf.velocity = new Vector2(0, 0);
            if (Time.time - m_fTimeAtkBeg >= m_fAtkSpaceTime && m_bInAtkRange == true)
            {
                SetState(eRoleState.E_ATTACK);
            }
        }
        else
        {
            //In attack range, will stop move. So must resume it
            if (m_anim.GetCurrentAnimatorStateInfo(0).IsName("Attack"))
            {
                if (m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_rigiSelf.velocity.x != -m_fSpeedXPursuit)
                    m_rigiSelf.velocity = new Vector2(-m_fSpeedXPursuit, 0);
                else if (m_eDirection == GlobalDefine.eDirection.E_DIRE_R && m_rigiSelf.velocity.x != m_fSpeedXPursuit)
                    m_rigiSelf.velocity = new Vector2(m_fSpeedXPursuit, 0);
            }
        }
    }

    void Update()
    {
        if(m_bForbitAction == false)
        {
            if (m_eRoleState == eRoleState.E_PURSUIT)
                executePursuit();
        }
        else
        {
            // While action is forbidden, horizontal motion is cleared only when vertical velocity
            // is zero, so a fall is not interrupted.
            if (m_rigiSelf.velocity.y == 0)
                m_rigiSelf.velocity = new Vector2(0, 0);
        }

        // Custom gravity runs every frame, whatever the state.
        simulateGravity();

        if (m_eRoleState != eRoleState.E_DIED)
        {
            if(m_eSnakeType == eSnakeType.E_PURSUIT)
                CheckDesSelf();

            checkOutMoveRange();
        }
        else
        {
            if(m_bDiedAudio == false)
            {
                m_bDiedAudio = true;
                AudioController.GetInstance().PlayEffectSpace(39, m_trans.position);
            }
        }
    }

    private bool IsInMoveRange(float fX)
    {
        if (fX > m_v2MoveRange.x && fX < m_v2MoveRange.y)
            return true;
        else
            return false;
    }

    private void checkOutMoveRange()
    {
        // Reaching a bound while moving toward it turns the snake back to walking in the opposite
        // direction.
        if (m_eSnakeType == eSnakeType.E_TRIGGER_RANGED || (m_eSnakeType == eSnakeType.E_TRIGGER_PURSUIT && m_eRoleState != eRoleState.E_PURSUIT))
        {
            if ((m_eDirection == GlobalDefine.eDirection.E_DIRE_R && m_trans.position.x > m_v2MoveRange.y) ||
                (m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_trans.position.x < m_v2MoveRange.x))
            {
                SetState(eRoleState.E_WALK);
                resumeMove();
                // Clearing the timestamp means the next attack is not held back by the cooldown.
                m_fTimeAtkBeg = 0;
                ChangeDirection();
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Only trigger colliders are handled.
        if(other.isTrigger == false)
            return;

        base.OnTriggerEnter2D(other);

        if (m_listLastColliderGround.Count > 0)
        {
            // Entering the most recently recorded ground collider stops the snake's motion.
            if (m_listLastColliderGround[m_listLastColliderGround.Count - 1] == other)
            {
                m_rigiSelf.velocity = new Vector2(0, 0);
            }
        }

        checkSkillTriggerEnter(other);
        // Only the player's child collider named PLAYER_BODY counts for attack range.
        if (other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform && other.name == GlobalDefine.PLAYER_BODY)
            m_bInAtkRange = true;
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.isTrigger == false)
            return;

        base.OnTriggerExit2D(other);

        if (other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform && other.name == GlobalDefine.PLAYER_BODY)
            m_bInAtkRange = false;
    }
}
