/*
 * Swimming monster that drifts along, chases the player once the player enters a square alert
 * area, and leaps when it touches a TerrForbitSwim trigger. A coroutine polling every 0.1 seconds
 * chooses between walking and pursuit. LateUpdate then steers toward the player during pursuit,
 * applies its own gravity and tilt during a jump, and plays the death sound. Trigger callbacks
 * start and end the jump and set m_bInAtkRange, which checkAttack and playAttack read. The looped
 * AudioSource runs only while pursuing, and is saved and restored around forbidden-action pauses.
 */
using UnityEngine;
using System.Collections;
using galvaTra.Audio;

public class JumpFishController : MonsterBase
{
    private float m_fRandomSpace;
    /// <summary>
    /// First child, the visual that is tilted around Z during pursuit and jumps and reset to zero
    /// otherwise.
    /// </summary>
    private Transform m_transIdle;
    /// <summary>
    /// Whether the AudioSource was enabled when playForbitAction muted it; resumeAction restores
    /// it.
    /// </summary>
    private bool m_bAudioStateBk;

    /// <summary>
    /// A positive x direction marks the fish as facing right and mirrors it by negating the x
    /// scale; otherwise direction and scale are left as they are.
    /// </summary>
    public override void Create(Vector3 v3Pos, Vector2 v2Direction)
    {
        if (m_trans == null)
            m_trans = transform;

        m_transIdle = m_trans.GetChild(0);

        m_trans.localPosition = v3Pos;
        if (v2Direction.x > 0.0f)
        {
            m_eDirection = GlobalDefine.eDirection.E_DIRE_R;
            m_trans.localScale = new Vector3(-m_trans.localScale.x, m_trans.localScale.y, m_trans.localScale.z);
        }

        SetState(eRoleState.E_WALK);
    }

    void OnDestroy()
    {
        removeListener();
    }

    /// <summary>
    /// Waits until layer 0's current state passes half its length before dealing damage once, then
    /// waits until 90% before returning to WALK.
    /// </summary>
    private IEnumerator playAttack()
    {
        AnimatorStateInfo stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);

        while (stateInfo.normalizedTime < 0.5f)
        {
            yield return null;
            stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
        }

        if (m_bInAtkRange)
        {
            // The cooldown restarts whenever the player is in range at the halfway point, even if
            // no damage is dealt because the player is dead or the fish is frozen.
            m_fTimeAtkBeg = Time.time;
            if (PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState() != eRoleState.E_DIED &&
                m_bForbitAction == false)
            {
                PlayerDataMgr.GetInstance().Hit(m_nAttack);
            }
        }

        while (stateInfo.normalizedTime < 0.9f)
        {
            yield return null;
            stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
        }

        SetState(eRoleState.E_WALK);

        GetComponent<AudioSource>().enabled = false;
    }

    /// <summary>
    /// Knocks the fish 3 units of impulse along the player's facing, turning it to face the
    /// opposite way, then blinks its first child for F_HIT_TIME.
    /// </summary>
    protected override IEnumerator playHitEffect()
    {
        float fForceX = 3.0f;

        // Clears existing velocity so the impulse alone sets the knockback speed.
        m_rigiSelf.velocity = new Vector2(0, 0);

        if (PlayerDataMgr.GetInstance().CurDir == PlayerDataMgr.ePlayerDirection.E_LEFT)
        {
            fForceX = -fForceX;

            if (m_eDirection == GlobalDefine.eDirection.E_DIRE_L)
                ChangeDirection();
        }
        else
        {
            if (m_eDirection == GlobalDefine.eDirection.E_DIRE_R)
                ChangeDirection();
        }

        m_rigiSelf.AddForce(new Vector2(fForceX, 0.0f), ForceMode2D.Impulse);

        float startTime = Time.time;
        bool bActive = false;
        Transform transChild = m_trans.GetChild(0);
        while (Time.time - startTime < GlobalDefine.F_HIT_TIME)
        {
            setChildActive(transChild, bActive);
            bActive = !bActive;

            yield return new WaitForSeconds(GlobalDefine.F_HIT_TIME_SPLIT);
        }

        // Forces the child visible, since the toggle loop can end on a hidden frame.
        setChildActive(transChild, true);
    }

    private IEnumerator playHit()
    {
        SetState(eRoleState.E_HIT);

        yield return new WaitForSeconds(0.5f);

        // Mid-jump, movement is not resumed; landing in water ends the jump in OnTriggerEnter2D
        // instead.
        if (!m_bJumpIng)
            resumeMove();

        SetState(eRoleState.E_WALK);

        GetComponent<AudioSource>().enabled = false;
    }

    void Start()
    {
        Init();

        m_fRandomSpace = Random.Range(0.0f, 0.3f);

        addListener();

        StartCoroutine(UpdatePerSecond(0.1f));
    }

    bool m_bJudgedPursuit = false;
    bool m_bJumpIng = false;

    /// <summary>
    /// Mutes the loop only when the base call reports it entered the forbidden state, and always
    /// returns true whatever the base returns.
    /// </summary>
    protected override bool playForbitAction()
    {
        if (base.playForbitAction())
        {
            m_bAudioStateBk = GetComponent<AudioSource>().enabled;
            GetComponent<AudioSource>().enabled = false;
        }

        return true;
    }

    protected override void resumeAction()
    {
        base.resumeAction();

        // With global audio off, the source stays disabled rather than taking the saved state.
        if (AudioController.GetInstance().AudioOpen)
            GetComponent<AudioSource>().enabled = m_bAudioStateBk;

    }

    private IEnumerator UpdatePerSecond(float fSec)
    {
        while (true)
        {
            if (!m_bForbitAction && m_trans && !m_bJumpIng)
            {
                // Runs every fSec seconds instead of every frame; only idle or walking fish
                // re-check the player, and a jumping fish is left to its arc.
                if (m_eRoleState == eRoleState.E_NORMAL ||
                    m_eRoleState == eRoleState.E_WALK)
                {
                    // m_bJudgedPursuit is only ever set to true, so after the first sighting a
                    // fish back in NORMAL or WALK swims straight on at half pursuit speed instead
                    // of pursuing again.
                    if (m_bJudgedPursuit)
                    {
                        SetState(eRoleState.E_WALK);
                        resumeMove();
                        // For example, a pursuit speed of 4 gives a horizontal speed of 2, signed
                        // by facing.
                        float f = m_fSpeedXPursuit / 2.0f;
                        if (m_eDirection == GlobalDefine.eDirection.E_DIRE_L)
                            m_rigiSelf.velocity = new Vector2(-f, 0);
                        else
                            m_rigiSelf.velocity = new Vector2(f, 0);

                        // Clears the tilt that pursuit left on the visual.
                        m_transIdle.localEulerAngles = new Vector3(m_transIdle.localEulerAngles.x, m_transIdle.localEulerAngles.y, 0);

                        m_anim.SetInteger("state", (int)eRoleState.E_WALK);

                        GetComponent<AudioSource>().enabled = false;
                    }
                    else
                    {
                        float playerCenterX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
                        float playerCenterY = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;

                        // The alert area is a square with strict bounds, not a circle: with range
                        // 5 and the player at (10, 0), the fish needs x in (5, 15) and y in (-5,
                        // 5).
                        if (m_trans.position.x < playerCenterX + m_fAlertRange &&
                            m_trans.position.x > playerCenterX - m_fAlertRange &&
                            m_trans.position.y < playerCenterY + m_fAlertRange &&
                            m_trans.position.y > playerCenterY - m_fAlertRange)
                        {
                            m_bJudgedPursuit = true;

                            SetState(eRoleState.E_PURSUIT);

                            if (AudioController.GetInstance().AudioOpen)
                                GetComponent<AudioSource>().enabled = true;

                        }
                        else
                        {
                            SetState(eRoleState.E_WALK);
                            resumeMove();
                            m_anim.SetInteger("state", (int)eRoleState.E_WALK);

                            GetComponent<AudioSource>().enabled = false;
                        }
                    }
                }
            }
            yield return new WaitForSeconds(fSec);
        }
    }

    /// <summary>
    /// Attacks only once m_fAtkSpaceTime has passed since the last attack start, while the player
    /// is in range and the fish is not in HIT.
    /// </summary>
    void checkAttack()
    {
        if (Time.time - m_fTimeAtkBeg >= m_fAtkSpaceTime &&
          m_bInAtkRange && m_eRoleState != eRoleState.E_HIT)
            SetState(eRoleState.E_ATTACK);
    }

    /// <summary>
    /// Moves the transform straight at the player by s split across the axes by Manhattan distance.
    /// For example, dx = 3, dy = -1 and s = 0.2 give d = 4 and a step of (-0.15, +0.05).
    /// </summary>
    private void executePursuit()
    {
        checkAttack();

        if (m_bInAtkRange || m_bJumpIng)
        {
            //do nothing
        }
        else
        {
            float x = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
            float y = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;

            // Velocity is zeroed so physics does not add to the direct transform step.
            m_rigiSelf.velocity = new Vector2(0, 0);

            if ((m_eDirection == GlobalDefine.eDirection.E_DIRE_R && m_trans.position.x > x) ||
            m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_trans.position.x < x)
                ChangeDirection();

            float dx = m_trans.position.x - x;
            float dy = m_trans.position.y - y;

            float d = Mathf.Abs(dy) + Mathf.Abs(dx);

            float s = m_fSpeedXPursuit * Time.deltaTime;
            m_trans.position -= new Vector3(dx * s / d, dy * s / d, 0);

            m_anim.speed = 1.5f;

            // The visual is tilted while chasing; UpdatePerSecond and death reset it to zero.
            setEulerAnglesZ(m_transIdle);
        }
    }

    /// <summary>
    /// Only called while jumping; off ground and stairs it lowers y velocity by m_fGravityValue per
    /// second.
    /// </summary>
    protected override void simulateGravity()
    {
        if (m_ePosState == RoleColliderController.ePosState.E_ON_THE_GROUND
            || m_ePosState == RoleColliderController.ePosState.E_ON_THE_STAIR)
        {
        }
        else
        {
            float newVY = m_rigiSelf.velocity.y - Time.deltaTime * m_fGravityValue;

            m_rigiSelf.velocity = new Vector2(m_rigiSelf.velocity.x, newVY);
        }
    }

    void setEulerAnglesZJump()
    {
        // Skipped when stationary, since the sum below would be zero.
        if (m_rigiSelf.velocity.x != 0 || m_rigiSelf.velocity.y != 0)
        {
            float fSpeedSum = Mathf.Abs(m_rigiSelf.velocity.x) + Mathf.Abs(m_rigiSelf.velocity.y);
            // Maps velocity to a tilt: straight up gives -90, level gives 0, and vx = 3 with vy =
            // 1 gives -22.5.
            float fRotate = -90f * m_rigiSelf.velocity.y / fSpeedSum;

            m_transIdle.localEulerAngles = new Vector3(m_transIdle.localEulerAngles.x, m_transIdle.localEulerAngles.y, fRotate);
        }
    }

    void LateUpdate()
    {
        if (m_bForbitAction == false)
        {
            if (m_eRoleState == eRoleState.E_PURSUIT)
                executePursuit();
            else if (m_eRoleState == eRoleState.E_WALK)
                checkAttack();
        }

        if (m_bJumpIng)
        {
            // The jump tilt is skipped once dead, so the zero tilt set below holds.
            if (m_eRoleState != eRoleState.E_DIED)
                setEulerAnglesZJump();

            simulateGravity();
        }

        if (m_eRoleState == eRoleState.E_DIED)
        {
            m_transIdle.localEulerAngles = new Vector3(m_transIdle.localEulerAngles.x, m_transIdle.localEulerAngles.y, 0);


            // The flag makes the death sound play once instead of every frame.
            if (m_bDiedAudio == false)
            {
                m_bDiedAudio = true;

                AudioController.GetInstance().PlayEffect(70, 1f);

                GetComponent<AudioSource>().enabled = false;
            }
        }

        CheckDesSelf();
    }

    bool m_bDiedAudio = false;

    void OnTriggerStay2D(Collider2D other)
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Non-trigger colliders are ignored, so only trigger volumes start or end jumps or mark
        // attack range.
        if (!other.isTrigger)
            return;

        checkSkillTriggerEnter(other);

        if (m_bJumpIng == false)
        {
            TerrForbitSwim terrForbitSwim = other.GetComponent<TerrForbitSwim>();

            if (terrForbitSwim != null)
            {
                m_bJumpIng = true;

                // The launch velocity uses the offset to the player: x is that offset, plus 1 when
                // the player is to the right; y is half of gravity plus the height offset. With
                // gravity 10 and the player 3 right and 2 up, it is (4, 6).
                Vector2 v = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position - m_trans.position;
                if (v.x > 0)
                    v.x = v.x + 1;
                m_rigiSelf.velocity = new Vector2(v.x, (m_fGravityValue + v.y) * 0.5f);

                AudioController.GetInstance().PlayEffect(18, 1f);

                GetComponent<AudioSource>().enabled = false;
            }
        }
        else
        {
            TerrBase terrBase = other.GetComponent<TerrBase>();

            // A jumping fish lands only on a water terrain trigger and then goes back to walking.
            if (terrBase != null && terrBase.TerrType == TerrBase.eTerrType.E_TERR_WATER)
            {
                m_bJumpIng = false;

                SetState(eRoleState.E_WALK);

                resumeMove();
            }
        }

        // Only the player's child named PLAYER_BODY marks the player as in attack range;
        // OnTriggerExit2D clears it.
        if (other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform)
        {
            if (other.name == GlobalDefine.PLAYER_BODY)
                m_bInAtkRange = true;
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!other.isTrigger)
            return;

        if (other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform)
        {
            if (other.name == GlobalDefine.PLAYER_BODY)
                m_bInAtkRange = false;
        }
    }
}
