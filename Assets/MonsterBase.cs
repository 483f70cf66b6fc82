/*
 * Runs a walking enemy on top of the shared collider base: Init loads stats for m_nMonsterId from
 * MonsterDataMgr, records the spawn position and starts walking, and after that SetState, Hit and
 * the static events wired by addListener steer it. A freeze sets m_bForbitAction and stops
 * velocity and the Animator. resumeAction lifts it, either directly or through the delayResume
 * coroutine after GlobalDefine.F_TIME_DING_EFFECT. Death is final for SetState: it drops props,
 * raises OnNotifyMonsterDied and, after the Died clip, destroys the object or, with m_bIsTerr,
 * only deactivates it so reFresh can revive it.
 */
using UnityEngine;
using System.Collections;
using selneRo.Script.Battle.Prop;

public class MonsterBase : RoleColliderController 
{
    public int m_nMonsterId = 1;
    /// <summary>
    /// True while frozen; playForbitAction refuses to freeze again until resumeAction clears it.
    /// </summary>
    public bool m_bForbitAction = false;

	protected Vector2				m_v2Speed;
	/// <summary>
	/// Seconds taken from the monster data's fAtkTime, measured against m_fTimeAtkBeg.
	/// </summary>
	protected float                 m_fAtkSpaceTime = 0;
	/// <summary>
	/// Set in Init to 0.81 plus half the box height, so with a box height of 1.2 it is 1.41.
	/// </summary>
	protected float                 m_fColliderSpace = 0;
    /// <summary>
    /// Reset by both Hit and resumeAction, so a hit or the end of a freeze restarts the attack
    /// wait.
    /// </summary>
    protected float                 m_fTimeAtkBeg = 0;

    protected float					m_fAlertRange;
    protected GlobalDefine.eDirection m_eDirection = GlobalDefine.eDirection.E_DIRE_L;
    protected Animator              m_anim;
    /// <summary>
    /// When set, the monster is deactivated instead of destroyed and is revived on player rebirth.
    /// </summary>
    protected bool                  m_bIsTerr = false;
    /// <summary>
    /// Downward speed lost per second in simulateGravity.
    /// </summary>
    protected float                 m_fGravityValue = 40f;
    private float m_fHitTimeBeg = 0;
    /// <summary>
    /// Local position captured in Init and restored by reFresh.
    /// </summary>
    private Vector3 m_v3PosInit;
    /// <summary>
    /// Marks a skill freeze, so a plain resume notification leaves the monster frozen until
    /// delayResume ends it.
    /// </summary>
    private bool m_bSkillEffect = false;
    protected float m_fSpeedXPursuit;
    protected bool m_bInAtkRange = false;
    protected GameObject m_objEffectDing = null;
    /// <summary>
    /// While set, resumeAction returns at once and the monster stays frozen.
    /// </summary>
    protected bool m_bForceForbit = false;
    public delegate void NotifyMonsterDiedHandler(int monsterId,Vector3 v3Pos);
    /// <summary>
    /// Static, so every subscriber hears about every monster's death, with its id and a point half
    /// the box height above its pivot.
    /// </summary>
    public static event NotifyMonsterDiedHandler OnNotifyMonsterDied;
    
    public void SetMonsterId(int nValue)
    {
        m_nMonsterId = nValue;
    }
    /// <summary>
    /// The events are static and keep this instance referenced, so every addListener call needs a
    /// matching removeListener before the object goes away.
    /// </summary>
    protected void addListener()
    {
        PlayerController.OnNotifyReborn += OnNotifyPlayerReborn;
        BossRhino.OnNotifyBossDiedStart += OnNotifyBossDiedStart;
        BossSnake.OnNotifyBossDiedStart += OnNotifyBossDiedStart;
        BossLeopard.OnNotifyBossDiedStart += OnNotifyBossDiedStart;
        BossHunshi.OnNotifyBossDiedStart += OnNotifyBossDiedStart;
        PlayerController.OnNotifyMonsterPause += OnNotifyMonsterPause;
        PlayerController.OnNotifyMonsterResume += OnNotifyMonsterResume;
        PlayerController.OnNotifyMonsterDing += OnNotifyMonsterDing;
    }
    protected void removeListener()
    {
        PlayerController.OnNotifyReborn -= OnNotifyPlayerReborn;
        BossRhino.OnNotifyBossDiedStart -= OnNotifyBossDiedStart;
        BossSnake.OnNotifyBossDiedStart -= OnNotifyBossDiedStart;
        BossLeopard.OnNotifyBossDiedStart -= OnNotifyBossDiedStart;
        BossHunshi.OnNotifyBossDiedStart -= OnNotifyBossDiedStart;
        PlayerController.OnNotifyMonsterPause -= OnNotifyMonsterPause;
        PlayerController.OnNotifyMonsterResume -= OnNotifyMonsterResume;
        PlayerController.OnNotifyMonsterDing -= OnNotifyMonsterDing;
    }

    /// <summary>
    /// Only m_bIsTerr monsters come back on rebirth; others just forget that they were in attack
    /// range.
    /// </summary>
    protected virtual void OnNotifyPlayerReborn(int nLevel)
    {
        m_bInAtkRange = false;
        if (m_bIsTerr)
            reFresh();
    }
    //刷新
    void reFresh()
    {
        gameObject.SetActive(true);
        // Assigned directly because SetState ignores every change once the state is E_DIED.
        m_eRoleState = eRoleState.E_WALK;
        // Update(0) applies the Idle pose in this frame instead of the next.
        m_anim.Play("Idle", 0, 0);
        m_anim.Update(0f);

        m_trans.localPosition = m_v3PosInit;

        MonsterDataMgr.MonsterData data = MonsterDataMgr.GetInstance().GetMonsterData(m_nMonsterId);
        m_nHp = data.nHp;

        // A monster that died frozen comes back free, in its own colour.
        if (m_bForbitAction)
        {
            resumeAction();
            resumeNormalColor();
        }
        resumeMove();

        // Started by name, so the same name is needed to stop a copy that may still be running.
        StopCoroutine("UpdatePerSecond");
        StartCoroutine("UpdatePerSecond", 0.1f);
    }
    //显示定身特效
    void showDingEffect()
    {
        // The effect prefab is loaded and parented only once and is then just re-enabled on later
        // freezes.
        if (m_objEffectDing == null)
        {
            Object objEffectDing = Resources.Load("prefab/effect/E_dingshen");
            m_objEffectDing = Instantiate(objEffectDing) as GameObject;
            m_objEffectDing.transform.parent = m_trans;
			m_objEffectDing.transform.localPosition = new Vector3(0,0,-0.5f);
        }

            // Shows the body parts again in case the hit flash left them hidden.
            setChildActive(m_trans.GetChild(0), true);

        m_objEffectDing.SetActive(true);
    }

    //监听 定身
    void OnNotifyMonsterDing()
    {
        // Freezing first; m_bSkillEffect is then set even when the monster was already frozen by a
        // pause.
        playForbitAction();
        m_bSkillEffect = true;
        showDingEffect();
		// A new freeze restarts the timer, so an earlier one cannot end it early.
		StopCoroutine("delayResume");
		StartCoroutine("delayResume",GlobalDefine.F_TIME_DING_EFFECT);
    }

    //监听暂停
    void OnNotifyMonsterPause()
    {
        playForbitAction();
    }
    //监听恢复
    void OnNotifyMonsterResume(int nHp)
    {
        // A pause is undone only if no freeze skill is still running.
        if (!m_bSkillEffect)
            resumeAction();

        // Zero means no damage, because Hit with 0 would use the player's own attack value.
        if (nHp != 0)
        {
            Hit(nHp);
        }
    }
    //监听boss死亡
    void OnNotifyBossDiedStart(int nLevel)
    {
        // Every listening monster dies as soon as any boss starts dying.
        SetState(eRoleState.E_DIED);
    }
    //播放受击特效
    protected virtual IEnumerator playHitEffect()
    {
        // Knockback of 3 units along x plus 8 upward, sent the way the player faces; the monster
        // is turned to face the player.
        float fForceX = 3f;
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

        m_rigiSelf.AddForce(new Vector2(fForceX, 8f), ForceMode2D.Impulse);
        // With the list empty, the next trigger exit drops the position state to E_NORMAL, so
        // gravity acts during the knockback.
        m_listLastColliderGround.Clear();

        float fTimeBeg = Time.time;
        bool bActive = false;
        Transform transChild = m_trans.GetChild(0);
        // Flicker: the first pass hides the body parts and each pass flips them every
        // F_HIT_TIME_SPLIT seconds until F_HIT_TIME has passed.
        while (Time.time - fTimeBeg < GlobalDefine.F_HIT_TIME)
        {
            setChildActive(transChild, bActive);
            bActive = !bActive;
            yield return new WaitForSeconds(GlobalDefine.F_HIT_TIME_SPLIT);
        }

        setChildActive(transChild, true);
    }
    //检测死亡动画是否结束
    protected virtual IEnumerator checkDiedAnimEnd()
    {
        while (true)
        {
            // Polls every frame until the Died clip has played through at least once.
            AnimatorStateInfo state = m_anim.GetCurrentAnimatorStateInfo(0);
            if (state.IsName("Died") && state.normalizedTime >= 1)
                break;

            yield return null;
        }
        yield return new WaitForSeconds(0.5f);

        // Pooled terrain monsters are only hidden so reFresh can bring them back.
        if (!m_bIsTerr)
            Destroy(gameObject);
        else 
            gameObject.SetActive(false);
    }
    
    //设置角色状态
    public virtual void SetState(eRoleState value)
    {
        // Once dead, every later state request is ignored, as is a request for the current state.
        if (m_eRoleState != eRoleState.E_DIED && m_eRoleState != value)
        {
            m_eRoleState = value;

            if (m_anim)
                m_anim.SetInteger("state", (int)value);
            
            switch (value)
            {
                case eRoleState.E_DIED:

                    // Ends the hit flicker, delayResume and any other running coroutine, so a
                    // dying monster cannot be unfrozen or flashed afterwards.
                    StopAllCoroutines();
                    setChildActive(m_trans.GetChild(0), true);

                    m_rigiSelf.velocity = new Vector2(0, 0);

                    //发送 奖励
                    PropGenMgr.GetInstance().KillMonsterDropProp(m_trans,m_nMonsterId);
                    // Restores playback in case the monster died frozen, so the Died clip actually
                    // advances.
                    m_anim.speed = 1f;
                    if (OnNotifyMonsterDied != null)
                        OnNotifyMonsterDied(m_nMonsterId,new Vector3(m_trans.position.x, m_trans.position.y + m_boxSelf.size.y / 2f * m_trans.localScale.y, m_trans.position.z));

                    // Started after StopAllCoroutines so that it is not cancelled with the others.
                    StartCoroutine("checkDiedAnimEnd");
                    break;
                case eRoleState.E_ATTACK:
                    StopCoroutine("playAttack");
                    StartCoroutine("playAttack");
                    break;
                case eRoleState.E_HIT:
                    StopCoroutine("playHitEffect");
                    StartCoroutine("playHitEffect");
                    break;
            }
        }
    }

    //初始化
    protected void Init()
    {
        base.Init();

        m_eCampeType = GlobalDefine.eCampType.E_CAMP_ENEMY;
        m_eRoleType = eRoleType.E_MONSTER;

        // 0.81 plus half the box height; a box 2 units tall gives 1.81.
        m_fColliderSpace = 0.81f + m_boxSelf.size.y / 2f;

        m_anim = m_trans.GetChild(0).GetComponent<Animator>();

        // Spawn position for reFresh; Init must run after the object is placed.
        m_v3PosInit = m_trans.localPosition;

        MonsterDataMgr.MonsterData data = MonsterDataMgr.GetInstance().GetMonsterData(m_nMonsterId);
        m_v2Speed.x = data.fSpeedX;
        m_v2Speed.y = data.fForceY;
        m_fAlertRange = data.fAlertRange;
        m_fSpeedXPursuit = data.m_fPursuitSpeed;
        m_nHp = data.nHp;
        m_nAttack = data.nAttack;
        m_fAtkSpaceTime = data.fAtkTime;
        SetState(eRoleState.E_WALK);
        resumeMove();
    }
    //模拟重力
    protected virtual void simulateGravity()
    {
        // Only airborne monsters fall; with a 0.02 s frame the vertical speed drops by 0.8 each
        // frame.
        if (m_ePosState != RoleColliderController.ePosState.E_ON_THE_GROUND && m_ePosState != RoleColliderController.ePosState.E_ON_THE_STAIR)
        {
            float fFall = m_rigiSelf.velocity.y - Time.deltaTime * m_fGravityValue;
            m_rigiSelf.velocity = new Vector2(m_rigiSelf.velocity.x, fFall);
        }
    }
    //检测销毁自身
    protected void CheckDesSelf()
    {
        float fWidth = 2f * PlayerDataMgr.GetInstance().CameraWidth;
        // Removed only when more than two camera widths away and still moving further off, or more
        // than 100 units above or below the camera.
        if (m_trans.position.x > Camera.main.transform.position.x + fWidth && m_eDirection == GlobalDefine.eDirection.E_DIRE_R
            || m_trans.position.x < Camera.main.transform.position.x - fWidth && m_eDirection == GlobalDefine.eDirection.E_DIRE_L
            || Mathf.Abs(m_trans.position.y - Camera.main.transform.position.y) > 100f)
        {

            if (!m_bIsTerr)
                Destroy(gameObject);
            else 
                gameObject.SetActive(false);
        }
    }
    //更改 方向
    protected virtual void ChangeDirection()
    {
        if (m_eDirection == GlobalDefine.eDirection.E_DIRE_L)
            m_eDirection = GlobalDefine.eDirection.E_DIRE_R;
        else
            m_eDirection = GlobalDefine.eDirection.E_DIRE_L;

        // Positive x scale faces left and negative faces right; the sign is forced, so the
        // sprite's scale magnitude is kept.
        if (m_eDirection == GlobalDefine.eDirection.E_DIRE_L)
            m_trans.localScale = new Vector3(Mathf.Abs(m_trans.localScale.x),
                m_trans.localScale.y,
                m_trans.localScale.z);
        else
            m_trans.localScale = new Vector3(-Mathf.Abs(m_trans.localScale.x),
                m_trans.localScale.y,
                m_trans.localScale.z);

        // Reversing the horizontal velocity keeps the monster moving the way it now faces.
        m_rigiSelf.velocity = new Vector2(-m_rigiSelf.velocity.x, m_rigiSelf.velocity.y);
    }
    //继续移动
    protected virtual void resumeMove()
    {
        if (m_eRoleState != eRoleState.E_DIED)
        {
            // Vertical speed is reset to zero here, not kept.
            if (m_eDirection == GlobalDefine.eDirection.E_DIRE_L)
                m_rigiSelf.velocity = new Vector2(-m_v2Speed.x, 0);
            else
                m_rigiSelf.velocity = new Vector2(m_v2Speed.x, 0);
        }
    }

    //设定被定身的颜色
    protected virtual void setDingColor()
    {
        Transform transChild = m_trans.GetChild(0);
        // Tints every renderer directly under the first child through the _TintColor property;
        // deeper children are not reached.
        Color color = new Color(0.2f, 0.42f, 0.67f, 0.5f);
        for (int i = 0; i < transChild.childCount; ++i)
        {
            Renderer renderer = transChild.GetChild(i).GetComponent<Renderer>();
            if (renderer != null)
            {
                Material material = renderer.material;
                if (material != null)
                {
                    material.SetColor("_TintColor", color);
                }
            }
        }
    }
    //回复正常颜色
    protected virtual void resumeNormalColor()
    {
        Transform transChild = m_trans.GetChild(0);
        Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        for (int i = 0; i < transChild.childCount; ++i)
        {
            Renderer renderer = transChild.GetChild(i).GetComponent<Renderer>();
            if (renderer != null)
            {
                Material material = renderer.material;
                if (material != null)
                {
                    material.SetColor("_TintColor", color);
                }
            }
        }
        // Also hides the freeze effect, so this call alone ends the frozen look.
        if (m_objEffectDing != null)
            m_objEffectDing.SetActive(false);
    }

    //禁止角色特效播放
    private void forbitEffect()
    {
        // Pauses every particle system under the monster, including inactive children's.
        var particleSystems = m_trans.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particleSystems.Length; i++)
        {
            particleSystems[i].Pause();
        }   
    }

    //播放禁止行动的动画
    protected virtual bool playForbitAction()
    {
        // Returns true only when this call froze the monster; a dead or already frozen monster is
        // left untouched.
        if (m_eRoleState != eRoleState.E_DIED && !m_bForbitAction)
        {
            m_bForbitAction = true;
            m_rigiSelf.velocity = new Vector2(0, 0);

            m_anim.speed = 0f;
            forbitEffect();
            return true;
        }

        return false;
        
    }

    //继续行动的动画
    protected virtual void resumeAction()
    {
        // A forced freeze blocks every resume path, including delayResume.
        if (m_bForceForbit)
            return;

    	// Restarting the attack timer here keeps the monster from attacking the instant a freeze
    	// ends.
    	m_fTimeAtkBeg = Time.time;
        m_bForbitAction = false;
        m_anim.speed = 1f;

        m_bSkillEffect = false;
        resumeMove();
        
    }
    //延时 继续
    IEnumerator delayResume(float fSec)
    {
        yield return new WaitForSeconds(fSec);

        resumeAction();
        resumeNormalColor();
    }
    //检测技能触发进入
    protected void checkSkillTriggerEnter(Collider2D other)
    {
        // A freeze skill matched by collider name: tint, freeze and restart the timer, so repeated
        // hits extend the freeze.
        if (other.name.Contains(GlobalDefine.STR_COLLIDER_DING))
        {
            playForbitAction();
            setDingColor();
            m_bSkillEffect = true;
            StopCoroutine("delayResume");
            StartCoroutine("delayResume", GlobalDefine.F_TIME_DING_EFFECT);
        }
        else
        {
            SkillBase skill = other.GetComponent<SkillBase>();
            if (skill)
            {
                if (skill.SkillType == SkillBase.eSkillType.E_SKILL_KILL)
                {
                    // Unfreezing before death restores colour and hides the freeze effect on the
                    // corpse.
                    resumeAction();
                    resumeNormalColor();
                    SetState(eRoleState.E_DIED);
                }
            }
        }
    }

    public override bool Hit(int nHp = 0)
    {
        // Zero means the player's current attack value.
        if (nHp == 0)
            nHp = PlayerDataMgr.GetInstance().Atk;

        // Hits closer together than the player's attack interval are ignored, as are hits on a
        // dead monster.
        if (Time.time - m_fHitTimeBeg < PlayerDataMgr.GetInstance().m_fTimeAtkSpace ||
            m_eRoleState == RoleBase.eRoleState.E_DIED)
            return false;
        else
        {
            m_fHitTimeBeg = Time.time;
            m_fTimeAtkBeg = m_fHitTimeBeg;

            // With 10 HP and 4 damage per hit: 6, then 2, then -2, and that third hit kills and
            // returns true.
            m_nHp -= nHp;

            if (m_nHp > 0)
            {
                StopCoroutine("playHit");
                StartCoroutine("playHit");
            }
            else
            {
                SetState(eRoleState.E_DIED);
                return true;
            }
        }
        return false;
    }
    //设置Euler.z
    protected void setEulerAnglesZ(Transform trans)
    {
        // The horizontal distance is made absolute, so the angle stays between -90 and 90 degrees
        // and depends only on height; a monster 3 right of and 3 above the player gets 45 degrees.
        Vector2 v2Player = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position;
        float fWidth = m_trans.position.x - v2Player.x;
        fWidth = fWidth < 0 ? -fWidth : fWidth;
        float fHeight = m_trans.position.y - v2Player.y;
        float fRotate = Mathf.Atan2(fHeight, fWidth) * 180 / Mathf.PI;
        trans.localEulerAngles = new Vector3(trans.localEulerAngles.x, trans.localEulerAngles.y, fRotate);
    }
}
