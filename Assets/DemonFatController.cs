/*
 * A monster that chases the player and attacks either with a close strike or a charging skill,
 * driven by the state value kept on its base class. Start caches the two effect children and the
 * attack distances, then launches a polling coroutine that switches the monster to pursuit
 * whenever the player comes near. While in pursuit, Update runs executePursuit each frame, which
 * picks a jump, the skill or movement, or sets the attack state. The action coroutines shown end
 * by restoring the pursuit state. playHit stops them by name, so they must keep being started with
 * string names.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 胖妖魔类
/// </summary>
public class DemonFatController : MonsterBase
{
    public enum eDemonType
    {
        E_PURSUIT,              //追踪
        E_TRIGGER_RANGED,       //触发范围
    }
    /// <summary>
    /// The ranged type, which is the default, also sets m_bIsTerr in Start and is kept inside
    /// m_v2MoveRange by executePursuit and checkOutMoveRange; the pursuit type instead calls
    /// CheckDesSelf every frame outside the skill.
    /// </summary>
    public eDemonType m_eDemonType = eDemonType.E_TRIGGER_RANGED;//默认为触发范围类型
    /// <summary>
    /// When true, executePursuit skips the close-attack branch and ignores the two-second skill
    /// cooldown.
    /// </summary>
    public bool m_bOnlySkill = false;           //只有技能攻击
    GameObject m_gameObjAttackEffect = null;    //攻击闪烁效果物体
    GameObject m_gameObjSkillEffect = null;     //技能物体
    /// <summary>
    /// x is the left bound and y the right bound in world X; IsInMoveRange excludes both bounds.
    /// </summary>
    public Vector2 m_v2MoveRange;               //范围类型中的活动范围
    float m_fRandomSpace = 0f;                  //随机数间隔
    /// <summary>
    /// Set in Start as the half-size of the square around the monster in which a close attack
    /// starts; for example, box width 1 and scale x of -1.5 give 4.5.
    /// </summary>
    float m_fAttackSpace = 0;                   //攻击间隔
    /// <summary>
    /// Twice the attack distance, but it widens only the horizontal skill check; the vertical check
    /// still uses m_fAttackSpace.
    /// </summary>
    float m_fSkillSpace = 0;                    //技能攻击间隔
    float m_fMoveSpeedCollide = 0;              //技能释放时的碰撞速度
    /// <summary>
    /// Time.time when the last skill finished; because it starts at 0, the first skill becomes
    /// possible once Time.time passes 2.
    /// </summary>
    float m_fSkillTimeEnd = 0;                  //释放一次技能后间隔不可用
    MonsterAttackCheck m_pComAttack;            //普通攻击组件
    bool m_bDiedAudio = false;                  //死亡声音只播放一次
                                                //创建
    public override void Create(Vector3 v3Pos, Vector2 v2Direction)
    {
        // Caches the transform if it is not set yet, so positioning works before Start has run.
        if (m_trans == null)
            m_trans = transform;
        m_trans.localPosition = v3Pos;

        // Only a positive x flips the monster to face right by negating scale x; after that, a
        // negative localScale.x means facing right, which playSkill relies on.
        if (v2Direction.x > 0)
        {
            m_eDirection = GlobalDefine.eDirection.E_DIRE_R;
            m_trans.localScale = new Vector3(-m_trans.localScale.x, m_trans.localScale.y, m_trans.localScale.z);
        }
    }
    // Use this for initialization
    void Start()
    {
        // Runs before the code below reads m_boxSelf, m_trans and m_nAttack.
        Init();
        //随机时间值
        m_fRandomSpace = Random.Range(0.0f, 0.3f);

        //添加获取玩家位置监听
        addListener();
        //计算攻击间隔
        m_fAttackSpace = Mathf.Abs(m_boxSelf.size.x * m_trans.localScale.x * 3);
        m_fSkillSpace = m_fAttackSpace * 2;
        m_fMoveSpeedCollide = m_fSpeedXPursuit * 2;
        //开始碰撞协程
        StartCoroutine("UpdatePerSecond", 0.1f);

        //只有远距离触发攻击才会有攻守
        if (m_eDemonType == eDemonType.E_TRIGGER_RANGED)
            m_bIsTerr = true;

        //初始化技能碰撞盒子
        m_gameObjSkillEffect = m_trans.Find("E_monster_17_skill").gameObject;
        // Both named children must exist under the monster; their hit checks take this monster's
        // m_nAttack.
        m_gameObjSkillEffect.GetComponentInChildren<MonsterAttackCheck>().m_nAttack = m_nAttack;//赋值攻击力
        m_gameObjSkillEffect.SetActive(false);

        //初始化普通攻击碰撞盒子
        m_gameObjAttackEffect = m_trans.Find("E_monster_17_Attack").gameObject;
        m_pComAttack = m_gameObjAttackEffect.GetComponentInChildren<MonsterAttackCheck>();
        m_pComAttack.m_nAttack = m_nAttack;//赋值攻击力
        // The close hitbox stays off until playAttack enables it partway through the animation.
        m_pComAttack.m_bEnable = false;
        m_gameObjAttackEffect.SetActive(false);
    }

    void OnDestroy()
    {
        //移除获取玩家位置监听
        removeListener();
    }

    //玩家解除碰撞体
    bool checkTriggerJump()
    {
        // Returns true only when the player stands on something, the monster has a recorded
        // ground, that ground differs from the player's, and the vertical gap is more than two
        // thirds of the box height; for example, a box height of 3 needs a gap above 2.
        GameObject terrStand = PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetTerrStand();
        if (terrStand != null)
        {
            if (m_listLastColliderGround.Count > 0 &&
                m_listLastColliderGround[m_listLastColliderGround.Count - 1].gameObject != terrStand &&
                Mathf.Abs(m_trans.position.y - PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y) > m_boxSelf.size.y * 2.0f / 3.0f)
                return true;
        }

        return false;
    }

    //设置AI类型
    public void SetAIType(eDemonType eType)
    {
        m_eDemonType = eType;
    }

    //释放技能协程释放技能
    IEnumerator playSkill()
    {
        // The skill runs as a wind-up, a charge that lasts 1.5 s past the Skill clip, and a
        // wind-down; horizontal motion stops while falling continues.
        SetState(eRoleState.E_SKILL);
        m_anim.Play("Skill_Pre");
        // Update(0) applies Play at once, so the state read after the next yield is the new clip
        // and not the previous one.
        m_anim.Update(0);
        m_rigiSelf.velocity = new Vector2(0, m_rigiSelf.velocity.y);

        AnimatorStateInfo anim;
        // Leaves the loop when the wind-up finishes or the animator has moved to another state.
        while (true)
        {
            yield return null;
            anim = m_anim.GetCurrentAnimatorStateInfo(0);
            if (anim.IsName("Skill_Pre") && anim.normalizedTime < 1)
                continue;
            break;
        }
        galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace(50, m_trans.position);
        m_anim.Play("Skill");
        m_anim.Update(0);

        // The charge does not begin while actions are forbidden.
        while (m_bForbitAction)
        {
            yield return null;
        }
        m_gameObjSkillEffect.SetActive(true);
        // A negative scale means facing right, so the charge goes toward +x and the effect is
        // rotated and mirrored to match.
        if (m_trans.localScale.x < 0)
        {
            m_rigiSelf.velocity = new Vector2(m_fMoveSpeedCollide, 0);
            m_gameObjSkillEffect.transform.localEulerAngles = new Vector3(0, 90, 0);
            m_gameObjSkillEffect.transform.localScale = new Vector3(1, 1, -1);
        }
        else
        {
            m_rigiSelf.velocity = new Vector2(-m_fMoveSpeedCollide, 0);
            m_gameObjSkillEffect.transform.localEulerAngles = new Vector3(0, 270, 0);
            m_gameObjSkillEffect.transform.localScale = new Vector3(-1, 1, 1);
        }
        while (true)
        {
            yield return null;
            anim = m_anim.GetCurrentAnimatorStateInfo(0);
            if (anim.IsName("Skill") && anim.normalizedTime < 1)
                continue;
            break;
        }
        //技能生效时间1.5秒
        yield return new WaitForSeconds(1.5f);

        m_gameObjSkillEffect.SetActive(false);
        m_rigiSelf.velocity = new Vector2(0, m_rigiSelf.velocity.y);
        m_anim.Play("Skill_End", 0, 0f);
        m_anim.Update(0);
        while (true)
        {
            yield return null;
            anim = m_anim.GetCurrentAnimatorStateInfo(0);
            if (anim.IsName("Skill_End") && anim.normalizedTime < 1)
                continue;
            break;
        }
        while (m_bForbitAction)
        {
            yield return null;
        }
        SetState(eRoleState.E_PURSUIT);
        // The cooldown is stamped at the very end, so executePursuit's two seconds count from the
        // wind-down, not from the start.
        m_fSkillTimeEnd = Time.time;
        resumeMove();
    }
    IEnumerator playAttack()
    {
        m_anim.Play("Attack", 0, 0f);
        m_anim.Update(0);
        // The attack sound plays only while the player is alive.
        if (PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState() != eRoleState.E_DIED)
            galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace(51, m_trans.position);

        while (true)
        {
            yield return null;
            AnimatorStateInfo anim = m_anim.GetCurrentAnimatorStateInfo(0);
            if (anim.IsName("Attack"))
            {
                // The effect and its hit check are turned to opposite angles for each facing.
                if (m_eDirection == GlobalDefine.eDirection.E_DIRE_L)
                {
                    m_gameObjAttackEffect.transform.localEulerAngles = new Vector3(0, 270, 0);
                    m_pComAttack.transform.localEulerAngles = new Vector3(0, 90, 0);
                }
                else
                {
                    m_gameObjAttackEffect.transform.localEulerAngles = new Vector3(0, 90, 0);
                    m_pComAttack.transform.localEulerAngles = new Vector3(0, 270, 0);
                }
                m_gameObjAttackEffect.SetActive(true);
                // The state is read before the yield, so each test uses progress from the frame
                // before.
                while (true)
                {
                    anim = m_anim.GetCurrentAnimatorStateInfo(0);
                    yield return null;
                    if (anim.normalizedTime < 0.325f)
                        continue;
                    break;
                }
                // Damage is live from 32.5% of the clip until it ends.
                m_pComAttack.m_bEnable = true;
                while (true)
                {
                    anim = m_anim.GetCurrentAnimatorStateInfo(0);
                    yield return null;
                    if (anim.normalizedTime < 1f)
                        continue;
                    break;
                }
                m_pComAttack.m_bEnable = false;
                m_gameObjAttackEffect.SetActive(false);
            }
            // Also reached if Attack was not the current state one frame after Play, in which case
            // the hitbox is never shown.
            SetState(eRoleState.E_PURSUIT);
            break;
        }
    }

    IEnumerator playSkillHitEffect()
    {
        // Toggles the first child's visibility every F_HIT_TIME_SPLIT seconds, starting hidden,
        // for F_HIT_TIME seconds, and then leaves it visible.
        float time = Time.time;
        bool bActive = false;
        Transform effTrans = m_trans.GetChild(0);
        while (Time.time - time < GlobalDefine.F_HIT_TIME)
        {
            setChildActive(effTrans, bActive);
            bActive = !bActive;
            yield return new WaitForSeconds(GlobalDefine.F_HIT_TIME_SPLIT);
        }
        setChildActive(effTrans, true);
    }

    IEnumerator playHit()
    {
        //如果是技能攻击的时候，播放受击闪烁效果
        if (m_gameObjSkillEffect.activeSelf)
        {
            StartCoroutine("playSkillHitEffect");
        }
        else
        {
            //释放执行协程
            StopCoroutine("playAttack");
            StopCoroutine("playSkill");

            //释放执行协程如果不是强制停止状态就恢复速度
            if (!m_bForbitAction)
                m_anim.speed = 1.0f;

            //隐藏攻击释放效果
            m_gameObjSkillEffect.SetActive(false);
            m_gameObjAttackEffect.SetActive(false);

            SetState(eRoleState.E_HIT);
            m_anim.Play("Hit", 0, 0f);
            m_anim.Update(0);
            galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace(53, m_trans.position);

            // While actions are forbidden the hit clip is not waited on, so the state returns to
            // pursuit at once.
            if (!m_bForbitAction)
            {
                AnimatorStateInfo anim = m_anim.GetCurrentAnimatorStateInfo(0);
                while (anim.normalizedTime < 1)
                {
                    yield return null;
                    anim = m_anim.GetCurrentAnimatorStateInfo(0);
                }
            }

            SetState(eRoleState.E_PURSUIT);
        }

        yield return null;
    }

    /// <summary>
    /// Repeats every fSec seconds (0.1 from Start) until the object is destroyed.
    /// </summary>
    IEnumerator UpdatePerSecond(float fSec)
    {
        while (true)
        {
            if (!m_bForbitAction)
            {
                if (m_eRoleState == eRoleState.E_ATTACK ||
                m_eRoleState == eRoleState.E_WALK ||
                m_eRoleState == eRoleState.E_PURSUIT ||
                m_eRoleState == eRoleState.E_NORMAL
                )
                {
                    //只有已但敌人处于可移动和静止的时候才执行
                    if (m_ePosState == RoleColliderController.ePosState.E_ON_THE_GROUND)
                    {
                        //获取玩家坐标
                        Vector3 v3PlayerPos = new Vector3();
                        v3PlayerPos.x = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
                        v3PlayerPos.y = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;

                        // The detection box is m_fAlertRange wide on each side and
                        // m_fColliderSpace high on each side, with bounds excluded; for example,
                        // alert range 5 and player x 10 accept a monster x between 5 and 15.
                        if (m_trans.position.x < v3PlayerPos.x + m_fAlertRange &&
                            m_trans.position.x > v3PlayerPos.x - m_fAlertRange &&
                            m_trans.position.y < v3PlayerPos.y + m_fColliderSpace &&
                            m_trans.position.y > v3PlayerPos.y - m_fColliderSpace

                            )
                        {
                            SetState(eRoleState.E_PURSUIT);
                        }
                        else
                        {
                            // Outside the box, the doubled running speed set by executePursuit is
                            // undone, and a walking monster resumes its patrol.
                            m_anim.speed = 1.0f;
                            if (m_eRoleState == eRoleState.E_WALK)
                                resumeMove();
                        }
                    }
                }
            }

            yield return new WaitForSeconds(fSec);
        }
    }

    IEnumerator playJump()
    {
        // A dead monster does not jump.
        if (m_eRoleState == eRoleState.E_DIED)
            yield break;

        SetState(eRoleState.E_JUMP);
        m_anim.Play("Jump", 0, 0f);
        m_anim.Update(0);
        m_rigiSelf.velocity = new Vector2(0, m_rigiSelf.velocity.y);
        GameObject player = PlayerDataMgr.GetInstance().m_ObjPlayer;
        float yPush = 0;
        if(player != null)
        {
            // The launch aims at the player. Horizontally, the x gap is shrunk by 0.3 toward zero,
            // so a gap of 2 gives 1.7 and a gap of -2 gives -1.7. Vertically, the gap is used raw
            // when the player is lower; when the player is higher, it is raised by the box height
            // plus 0.517 times gravity, minus 1.5.
            float xPush = player.transform.position.x - m_trans.position.x;
            yPush = player.transform.position.y - m_trans.position.y;
            xPush = xPush > 0 ? xPush - 0.3f : xPush + 0.3f;
            yPush = yPush > 0 ? yPush + m_boxSelf.size.y + m_fGravityValue * 0.517f - 1.5f : yPush;
            m_rigiSelf.velocity = new Vector2(xPush, yPush);
            // Marks the monster airborne and clears the ground record, so checkTriggerJump stays
            // false until a new ground is recorded.
            m_ePosState = RoleColliderController.ePosState.E_NORMAL;
            m_listLastColliderGround.Clear();
        }
        //等待跳跃完成
        while (true)
        {
            AnimatorStateInfo anim = m_anim.GetCurrentAnimatorStateInfo(0);
            yield return null;
            if (anim.normalizedTime < 1f && anim.IsName("Jump"))
                continue;
            break;
        }

        // Zeroes both axes once the Jump clip ends or is left.
        m_rigiSelf.velocity = new Vector2(0, 0);
        if(m_eRoleState != eRoleState.E_DIED)
            SetState(eRoleState.E_PURSUIT);
    }

    //执行追踪
    void executePursuit()
    {
        float fX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
        float fY = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;
        float fColW = m_boxSelf.size.x * m_trans.localScale.x / 2f;
        //边上跑动时方向判定
        if ((m_eDirection == GlobalDefine.eDirection.E_DIRE_R &&
            m_trans.position.x > fX) ||
            (m_eDirection == GlobalDefine.eDirection.E_DIRE_L &&
            m_trans.position.x < fX)
            )
        {
            if (m_ePosState == RoleColliderController.ePosState.E_ON_THE_GROUND)
                ChangeDirection();
        }

        if (checkTriggerJump())
        {
            StartCoroutine("playJump");
        }
        else
        {
            //普通攻击检查
            if (m_trans.position.x + m_fAttackSpace > fX &&
                m_trans.position.x - m_fAttackSpace < fX &&
                m_trans.position.y + m_fAttackSpace > fY &&
                m_trans.position.y - m_fAttackSpace < fY &&
                !m_bOnlySkill)
            {
                // checkOutMoveRange sets m_fTimeAtkBeg to 0, letting the next attack fire
                // immediately.
                if (Time.time - m_fTimeAtkBeg >= m_fAtkSpaceTime)
                {
                    m_anim.speed = 1;
                    m_fTimeAtkBeg = Time.time;
                    SetState(eRoleState.E_ATTACK);
                    //停止移动
                    m_rigiSelf.velocity = new Vector2(0, m_rigiSelf.velocity.y);
                }
                return;
            }

            //技能攻击，时间超过2秒释放技能（如果已经攻击到了只可释放技能的将释放技能）
            if ((Time.time - m_fSkillTimeEnd > 2 || m_bOnlySkill) && (m_trans.position.x + m_fSkillSpace > fX &&
                m_trans.position.x - m_fSkillSpace < fX &&
                m_trans.position.y + m_fAttackSpace > fY &&
                m_trans.position.y - m_fAttackSpace < fY)
                && m_ePosState == RoleColliderController.ePosState.E_ON_THE_GROUND
                )
            {
                // Stopping first restarts the sequence from the wind-up if a copy is still
                // running; once playSkill sets the skill state, Update stops calling this method.
                StopCoroutine("playSkill");
                StartCoroutine("playSkill");
                return;
            }
            //范围攻击类型是否在范围之外
            if (m_eDemonType == eDemonType.E_TRIGGER_RANGED && !IsInMoveRange(fX))
            {
                return;
            }
            // Plays the animation at double speed while running; UpdatePerSecond resets it to 1
            // when the player leaves the detection box.
            m_anim.speed = 2;

            //执行追踪
            if (m_eDirection == GlobalDefine.eDirection.E_DIRE_L &&
                m_rigiSelf.velocity.x != -m_fSpeedXPursuit)
                m_rigiSelf.velocity = new Vector2(-m_fSpeedXPursuit, 0);
            else if (m_eDirection == GlobalDefine.eDirection.E_DIRE_R &&
                    m_rigiSelf.velocity.x != m_fSpeedXPursuit)
                m_rigiSelf.velocity = new Vector2(m_fSpeedXPursuit, 0);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_bForbitAction)
        {
            if (m_eRoleState == eRoleState.E_PURSUIT)
                executePursuit();
        }

        // Gravity is simulated every frame, whatever the state.
        simulateGravity();

        if (m_eRoleState != eRoleState.E_DIED)
        {
            // The pursuit type skips CheckDesSelf during the skill.
            if (m_eDemonType == eDemonType.E_PURSUIT && m_eRoleState != eRoleState.E_SKILL)
                CheckDesSelf();
            checkOutMoveRange();
        }
        else
        {
            // After death the effects are hidden every frame; m_bDiedAudio makes the death sound
            // play once.
            m_gameObjSkillEffect.SetActive(false);
            m_gameObjAttackEffect.SetActive(false);

            if(!m_bDiedAudio)
            {
                m_bDiedAudio = true;
                galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace(52, m_trans.position);
            }
        }
    }

    //是否在范围内
    bool IsInMoveRange(float fX)
    {
        // A point exactly on a bound counts as outside.
        if (fX > m_v2MoveRange.x && fX < m_v2MoveRange.y)
            return true;
        else
            return false;
    }

    //检查并翻转
    void checkOutMoveRange()
    {
        //范围移动类型
        if (m_eDemonType == eDemonType.E_TRIGGER_RANGED && m_eRoleState != eRoleState.E_ATTACK)
        {
            // Because && binds tighter than ||, each facing is checked against its own bound; the
            // monster turns back only when it has passed the edge it is moving toward.
            if (m_eDirection == GlobalDefine.eDirection.E_DIRE_R &&
                m_trans.position.x > m_v2MoveRange.y ||
                m_eDirection == GlobalDefine.eDirection.E_DIRE_L &&
                m_trans.position.x < m_v2MoveRange.x)
            {
                SetState(eRoleState.E_WALK);
                resumeMove();
                // Clearing the attack timer lets the next close attack start without waiting.
                m_fTimeAtkBeg = 0;
                ChangeDirection();
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Solid colliders are ignored here, including the base class handling.
        if (!other.isTrigger)
            return;

        base.OnTriggerEnter2D(other);

        //判断是否为第一次碰撞，是第一次碰撞就停止移动
        if (m_eRoleState != eRoleState.E_SKILL && m_listLastColliderGround.Count > 0 &&
            m_listLastColliderGround[m_listLastColliderGround.Count - 1] == other)
        {
            m_rigiSelf.velocity = new Vector2(0, 0);
        }
        //技能检查是否碰到了玩家
        checkSkillTriggerEnter(other);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        // Uses the same trigger-only filter as OnTriggerEnter2D before the base handling.
        if (!other.isTrigger)
            return;
        base.OnTriggerExit2D(other);
    }
}
