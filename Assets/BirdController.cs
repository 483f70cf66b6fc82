/*
 * A chasing flying monster. A coroutine polls the player's position every fSec seconds and
 * switches between walking and pursuit. In pursuit, LateUpdate steers it toward the player each
 * frame and enters attack once the player's body is within its trigger and the attack interval has
 * passed. m_bInAtkRange is set by the trigger enter and exit handlers. playAttack and playHit read
 * it, as does the pursuit step. SetAIType picks between repeated chasing and a single dash: after
 * its first pursuit, an attack-once bird flies off diagonally and stops chasing. A swimming player
 * suspends the polling, and a swimming or dead player ends any pursuit.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class BirdController : MonsterBase
{
    #region Variables
    private float m_fRandomSpace;
    /// <summary>
    /// Becomes true the first time the player enters the alert box. For an attack-once bird, this
    /// switches the next poll to the fly-away branch.
    /// </summary>
    private bool m_bJudgedPursuit = false;
    private Transform m_transIdle;
    /// <summary>
    /// When true, attacks and hits end in walking. When false, they return to pursuit.
    /// </summary>
    private bool m_bAttackOnce;
    private bool m_bDiedAudio = false;
    /// <summary>
    /// The AudioSource on this object, enabled by executePursuit once the bird is on screen with
    /// audio on.
    /// </summary>
    private AudioSource m_asAttackEffect = null;
    #endregion
    #region Methods

    public override void Create(Vector3 v3Pos, Vector2 v2Direction)
    {
        if (m_trans == null)
            m_trans = transform;
        m_trans.localPosition = v3Pos;
        // Faces right and mirrors the scale x only when the direction's x is positive. The bird
        // then starts in the walk state.
        if (v2Direction.x > 0)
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

    public void SetAIType(bool bAttackOnce)
    {
        m_bAttackOnce = bAttackOnce;
    }

    /// <summary>
    /// Sets the forced-forbid flag before the base forbid action runs. Resume clears the flag
    /// before resuming.
    /// </summary>
    public void Forbit()
    {
        m_bForceForbit = true;
        playForbitAction();
    }

    public void Resume()
    {
        m_bForceForbit = false;
        resumeAction();
    }

    private IEnumerator playAttack()
    {
        // The hit lands only if the player is still inside the attack trigger. The attack time is
        // then restarted, which executePursuit uses to space attacks.
        if (m_bInAtkRange)
        {
            m_fTimeAtkBeg = Time.time;
            if (PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState() != eRoleState.E_DIED && !m_bForbitAction)
            {
                PlayerDataMgr.GetInstance().Hit(m_nAttack);
            }
        }
        // Waits one frame before choosing the next state from the AI type.
        yield return null;

        //根据AI，决定是继续攻击还是停止攻击
        if (m_bAttackOnce)
            SetState(eRoleState.E_WALK);
        else
            SetState(eRoleState.E_PURSUIT);
    }

    protected override IEnumerator playHitEffect()
    {
        yield return base.playHitEffect();
        if (!m_bForbitAction)
        {
            StartCoroutine(playHit());
        }
    }

    private IEnumerator playHit()
    {
        // The Hit clip restarts from time 0, and Update(0f) applies it immediately, so the state
        // read below is already Hit.
        m_anim.Play("Hit", 0, 0f);
        m_anim.Update(0f);
        SetState(eRoleState.E_HIT);
        galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace((int)eSoundEffect.E_EFFECT_BIRD_HIT, m_trans.position);
        if (!m_bForbitAction)
        {
            //等待动画播放结束
            AnimatorStateInfo anInfo = m_anim.GetCurrentAnimatorStateInfo(0);

            // Waits frame by frame until the Hit clip has played to its end.
            while (true)
            {
                yield return null;
                anInfo = m_anim.GetCurrentAnimatorStateInfo(0);
                if (anInfo.IsName("Hit") && anInfo.normalizedTime >= 1.0f)
                {
                    break;
                }
            }
        }

        if (m_bAttackOnce)
            SetState(eRoleState.E_WALK);
        else
            SetState(eRoleState.E_PURSUIT);
    }
    void Start()
    {
        Init();

        m_transIdle = m_trans.GetChild(0);

        m_asAttackEffect = GetComponent<AudioSource>();
        // Set here but never read.
        m_fRandomSpace = UnityEngine.Random.Range(0, 0.3f);

        addListener();

        StartCoroutine(UpdatePerSecond(0.1f));
    }

    /// <summary>
    /// Despite the name, the interval is fSec, which is 0.1 seconds as started from Start. While
    /// the player swims, it only yields a frame at a time and makes no decisions.
    /// </summary>
    IEnumerator UpdatePerSecond(float fSec)
    {
        while (true)
        {
            if (PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState() != eRoleState.E_SWIM)
            {//玩家在“游泳”状态时不做判断
                if (!m_bForbitAction && m_trans)
                {
                    // Decisions are made only from the normal or walk states, so an ongoing
                    // pursuit, attack or hit is left to run.
                    if (m_eRoleState == eRoleState.E_NORMAL || m_eRoleState == eRoleState.E_WALK)
                    {
                        //单纯的攻击，如在岩石中的水翼鱼，做的一次性的飞鱼      
                        if (m_bAttackOnce && m_bJudgedPursuit)
                        {
                            SetState(eRoleState.E_WALK);
                            resumeMove();
                            // The bird flies off diagonally upward at half pursuit speed. With a
                            // pursuit speed of 4 and facing left, the velocity is (-2, 2).
                            float fSpeedXPursuit = m_fSpeedXPursuit / 2;
                            if (m_eDirection == GlobalDefine.eDirection.E_DIRE_L)
                                m_rigiSelf.velocity = new Vector2(-fSpeedXPursuit, fSpeedXPursuit);
                            else
                                m_rigiSelf.velocity = new Vector2(fSpeedXPursuit, fSpeedXPursuit);
                            m_transIdle.localEulerAngles = new Vector3(m_transIdle.localEulerAngles.x, m_transIdle.localEulerAngles.y, 0);
                            m_anim.SetInteger("state", (int)eRoleState.E_WALK);
                        }
                        else
                        {
                            //普通的水翼作，有一片的追逐的范围，在这个范围内循环跳跃
                            float fPosX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
                            float fPosY = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;
                            // The alert area is a square box around the player. With an alert
                            // range of 3 and the player at (10, 0), the bird must be strictly
                            // within x 7..13 and y -3..3.
                            if (m_trans.position.x < fPosX + m_fAlertRange &&
                                m_trans.position.x > fPosX - m_fAlertRange &&
                                m_trans.position.y < fPosY + m_fAlertRange &&
                                m_trans.position.y > fPosY - m_fAlertRange)
                            {
                                //急性追击
                                m_bJudgedPursuit = true;
                                SetState(eRoleState.E_PURSUIT);
                            }
                            else
                            {
                                SetState(eRoleState.E_WALK);
                                resumeMove();
                                m_anim.SetInteger("state", (int)eRoleState.E_WALK);
                            }
                        }
                    }
                }
                yield return new WaitForSeconds(fSec);
            }
            else
                yield return null;
        }
    }


    //追击模式
    void executePursuit()
    {
        Vector2 vecCamera;
        // The attack sound is enabled once, the first time the pursuing bird is on screen with
        // audio on. It is never disabled here.
        if (!m_asAttackEffect.enabled)
        {
            vecCamera = Camera.main.WorldToScreenPoint(m_trans.position);
            if (vecCamera.x < Screen.width && vecCamera.y < Screen.height && vecCamera.x > 0 && vecCamera.y > 0)
            {
                if (galvaTra.Audio.AudioController.GetInstance().AudioOpen)
                    m_asAttackEffect.enabled = true;
            }
        }

        //当玩家转为游泳态时，Monster进入追逐休眠状态
        if (PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState() == eRoleState.E_SWIM ||
            PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState() == eRoleState.E_DIED)
        {
            // Pursuit ends back in walking, with the tilt cleared, normal animation speed and an
            // upward push of 5.
            SetState(eRoleState.E_WALK);
            resumeMove();
            m_transIdle.localEulerAngles = new Vector3(m_transIdle.localEulerAngles.x, m_transIdle.localEulerAngles.y, 0);
            m_anim.speed = 1;
            m_rigiSelf.velocity = new Vector2(m_rigiSelf.velocity.x, 5);
            return;
        }

        float fPosX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
        float fPosY = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;

        // Computed here but never read.
        float wSpaceX = m_boxSelf.size.x * m_trans.localScale.x / 2;

        // An attack starts only while the player is in the trigger, the attack interval has passed
        // since m_fTimeAtkBeg, and the bird is not being hit.
        if (m_bInAtkRange && Time.time - m_fTimeAtkBeg >= m_fAtkSpaceTime && m_bInAtkRange && m_eRoleState != eRoleState.E_HIT)
            SetState(eRoleState.E_ATTACK);

        if (!m_bInAtkRange)
        {
            // Outside attack range, the motion comes from Translate rather than physics, so the
            // velocity is zeroed first.
            m_rigiSelf.velocity = new Vector2(0, 0);
            if (m_eDirection == GlobalDefine.eDirection.E_DIRE_R && m_trans.position.x > fPosX ||
                m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_trans.position.x < fPosX)
                ChangeDirection();
            // The horizontal target is pulled 0.3 units short of the player, so the bird aims to
            // stop just beside them.
            float vecX = fPosX - m_trans.position.x;
            if (vecX > 0)
                vecX -= 0.3f;
            else
                vecX += 0.3f;
            float vecY = fPosY - m_trans.position.y;
            // The step is spread by the sum of the absolute offsets. With vecX=3, vecY=-1 and
            // dis=0.1, the move is (0.075, -0.025).
            float total = Mathf.Abs(vecY) + Mathf.Abs(vecX); ;
            float dis = m_fSpeedXPursuit * Time.deltaTime;
            m_trans.Translate(new Vector3(vecX * dis / total, vecY * dis / total, 0));
            // The animation plays faster while chasing, and the body is tilted toward the movement
            // by setEulerAnglesZ.
            m_anim.speed = 1.5f;
            setEulerAnglesZ(m_transIdle);
        }
    }

    #endregion

    #region Events And Callbacks

    void LateUpdate()
    {
        if (!m_bForbitAction)
        {
            if (m_eRoleState == eRoleState.E_PURSUIT)
            {
                executePursuit();
            }
        }
        // While dead, the tilt is flattened, gravity is simulated and the death sound plays once.
        // CheckDesSelf runs only while alive.
        if (m_eRoleState == eRoleState.E_DIED)
        {
            m_transIdle.localEulerAngles = new Vector3(m_transIdle.localEulerAngles.x, m_transIdle.localEulerAngles.y, 0);
            simulateGravity();

            if (!m_bDiedAudio)
            {
                m_bDiedAudio = true;
                galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace((int)eSoundEffect.E_EFFECT_BIRD_DIE, m_trans.position);
            }
        }
        else
            CheckDesSelf();
    }

    void OnTriggerStay2D(Collider2D other)
    {
        // Contact handling is passed to the base class only after death.
        if (m_eRoleState == eRoleState.E_DIED)
            base.OnTriggerStay2D(other);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.isTrigger) return;
        if (m_eRoleState == eRoleState.E_DIED)
            base.OnTriggerEnter2D(other);

        checkSkillTriggerEnter(other);
        // Only the player's collider named PLAYER_BODY that is a direct child of the player object
        // sets attack range. Exit clears it the same way.
        if (other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform && other.name == GlobalDefine.PLAYER_BODY)
        {
            m_bInAtkRange = true;

        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!other.isTrigger) return;
        if (m_eRoleState == eRoleState.E_DIED)
            base.OnTriggerExit2D(other);

        if (other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform && other.name == GlobalDefine.PLAYER_BODY)
        {
            m_bInAtkRange = false;
        }
    }
    #endregion
}
