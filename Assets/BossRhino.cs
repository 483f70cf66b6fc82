/*
 * A boss monster that sits idle until the loading panel's skip flag is set, then checks the
 * player's position every 0.1 seconds to decide when to start or give up a pursuit. While it is
 * pursuing, Update calls executePursuit each frame, which picks a timed charge skill, a melee
 * swing, a hammer throw (only below 70% HP), or a run toward the player. Each attack runs as a
 * coroutine that watches the Animator's normalizedTime to time its hit window and then returns to
 * pursuit. SetState is the gate for state changes, and once E_DIED is set no later change is
 * accepted. Death runs a slow-motion sequence and then raises the static events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using galvaTra.Audio;
public class BossRhino : BossBase
{
    /// <summary>
    /// Seconds between charge skills, compared in checkTriggerSkill.
    /// </summary>
    const float m_fTriggerSkillSpaceTime = 10f;
    /// <summary>
    /// Seconds between hammer throws, compared in checkTriggerRangedAttack.
    /// </summary>
    const float m_fRangedAttackSpaceTime = 3f;
    /// <summary>
    /// Hammer projectile velocity for a right-facing boss; rangedAttackShot negates x when the boss
    /// faces left.
    /// </summary>
    Vector2 m_v2HammerSpeed = new Vector2(20f, 0f);
    /// <summary>
    /// Cap on coexisting monsters that is handed to MonsterGenMgr while the boss is pursuing.
    /// </summary>
    public int m_nExistMonsterNum = 3;
    /// <summary>
    /// The player's x must lie strictly between x and y for pursuit to start, and Update turns the
    /// boss around when it moves past either bound.
    /// </summary>
    public Vector2 m_v2MoveRange;
    /// <summary>
    /// Replaces m_v2MoveRange on the first trigger, so the arena bounds can differ once the fight
    /// has begun.
    /// </summary>
    public Vector2 m_v2TriggerMoveRange;
    public float m_fDiedBgVolume = 0.2f;
    /// <summary>
    /// Ensures battle music, the HP panel and the range swap happen only on the first trigger.
    /// </summary>
    bool m_bFirstTrigger = false;
    float m_fMoveSpeedCollide;
    /// <summary>
    /// Zero means the skill timer has not been armed yet; the first eligible check stores the time
    /// instead of firing.
    /// </summary>
    float m_fTimeCollide = 0f;
    /// <summary>
    /// True only during the 1.5 s charge window; while it is set, trigger contacts with the player
    /// body deal damage.
    /// </summary>
    bool m_bSkillIng = false;
    /// <summary>
    /// Set once the first melee swing starts, and the charge skill cannot arm before that.
    /// </summary>
    bool m_bFirstAttack = false;
    float m_fTimeRangedAttack = 0f;
    /// <summary>
    /// HP below which hammer throws are allowed, 70% of starting HP by integer math, e.g. 15 gives
    /// 105/10 = 10.
    /// </summary>
    int m_nRangedAttackHp;
    MonsterAttackCheck m_pAttackCom;
    GameObject m_gameObjHammerBone;
    GameObject m_gameObjHammerRes;
    GameObject m_gameObjHammerShot;
    GameObject m_gameObjAttackEffect;
    GameObject m_gameObjSkillEffect;
    /// <summary>
    /// The sign of this child's localScale.z encodes facing: positive moves right and negative
    /// moves left, as used by resumeMove and ChangeDirection.
    /// </summary>
    Transform m_transIdle;
    Vector3 m_v3PosDefault;
    /// <summary>
    /// Saved AudioSource enabled state, muted while actions are forbidden and restored by
    /// resumeAction.
    /// </summary>
    bool m_bAudioStateBk;
    /// <summary>
    /// OnNotifyBossDiedStart fires when the death sequence begins; OnNotifyBossDied fires after the
    /// death animation, with time frozen.
    /// </summary>
    public delegate void NotifyBossDiedHandler(int monsterId);
    public static event NotifyBossDiedHandler OnNotifyBossDied;
    public static event NotifyBossDiedHandler OnNotifyBossDiedStart;

    void Start()
    {
        // Id 7 is used for the MonsterDataMgr HP lookup and for the prop drop on death.
        m_nMonsterId = 7;
        m_trans = this.transform;
        m_transIdle = m_trans.GetChild(0);
        Init();
        this.initData();
        // Charge speed is double the pursuit speed, e.g. a pursuit speed of 5 gives 10.
        m_fMoveSpeedCollide = m_fSpeedXPursuit * 2f;
        m_nRangedAttackHp = m_nHp * 7 / 10;
        // Before the skip flag is set the coroutine polls every 2 s; the 0.1 s interval applies
        // only afterwards.
        StartCoroutine(UpdatePerSecond(0.1f));
        m_v3PosDefault = m_trans.localPosition;
    }
    
    /// <summary>
    /// Resets the boss to E_NORMAL and caches its child objects. The Find paths and the
    /// MonsterAttackCheck and FindObj children must exist, or the lookups throw. The melee checker
    /// starts disabled with its parent hidden and takes the boss's attack value.
    /// </summary>
    public void initData() {
        if (m_trans == null)
            m_trans = this.transform;
        m_transIdle = m_trans.GetChild(0);
        SetState(RoleBase.eRoleState.E_NORMAL);
        m_pAttackCom = this.GetComponentInChildren<MonsterAttackCheck>();
        // The melee hit box is enabled only inside playAttack's 57% to 71% window.
        m_pAttackCom.m_bEnable = false;
        m_pAttackCom.m_nAttack = m_nAttack;
        m_pAttackCom.transform.parent.gameObject.SetActive(false);
        m_gameObjHammerBone = this.GetComponentInChildren<FindObj>().gameObject;
        m_gameObjHammerRes = m_trans.Find("Idle/Object013").gameObject;
        m_gameObjAttackEffect = m_trans.Find("E_Attack").gameObject;
        m_gameObjSkillEffect = m_trans.Find("E_Skill").gameObject;
        this.addListener();
    }

    /// <summary>
    /// When the base call reports that action has just been forbidden, saves and mutes the looping
    /// audio and stops any camera shake by passing a zero vector. Returns true either way.
    /// </summary>
    protected override bool playForbitAction()
    {
        if (base.playForbitAction())
        {
            m_bAudioStateBk = this.GetComponent<AudioSource>().enabled;
            this.GetComponent<AudioSource>().enabled = false;
            Camera.main.GetComponent<CameraController>().Shake(new Vector3(0f, 0f, 0f));
        }
        return true;
    }
    /// <summary>
    /// Audio is restored only when the global audio switch is on, so a muted game stays muted.
    /// </summary>
    protected override void resumeAction()
    {
        base.resumeAction();
        if (AudioController.GetInstance().AudioOpen)
            this.GetComponent<AudioSource>().enabled = m_bAudioStateBk;
    }
    void OnDestroy()
    {
        this.removeListener();
    }
    
    /// <summary>
    /// Plays the swing sound and waits one frame so the Animator reports the Attack state. It faces
    /// the slash effect the way the boss faces, enables damage from 57% to 71% of the clip, then
    /// waits to 90% before returning to pursuit. If the state is not Attack after that frame, it
    /// goes straight back to pursuit.
    /// </summary>
    IEnumerator playAttack()
    {
        galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace(7, m_trans.position);
        yield return null;
        // Marks the first attack so checkTriggerSkill can start arming its timer.
        m_bFirstAttack = true;
        AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
        if (info.IsName("Attack"))
        {
            if (m_transIdle.localScale.z > 0f)
                m_gameObjAttackEffect.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
            else
                m_gameObjAttackEffect.transform.localEulerAngles = new Vector3(0f, -90f, 0f);
            do
            {
                info = m_anim.GetCurrentAnimatorStateInfo(0);
                yield return null;
            }
            while (info.normalizedTime < 0.57f);
            m_pAttackCom.m_bEnable = true;
            m_gameObjAttackEffect.SetActive(true);
            do
            {
                info = m_anim.GetCurrentAnimatorStateInfo(0);
                yield return null;
            }
            while (info.normalizedTime < 0.71f);
            m_pAttackCom.m_bEnable = false;
            m_gameObjAttackEffect.SetActive(false);
            do
            {
                info = m_anim.GetCurrentAnimatorStateInfo(0);
                yield return null;
            }
            while (info.normalizedTime < 0.9);
        }
        this.SetState(RoleBase.eRoleState.E_PURSUIT);
    }
    /// <summary>
    /// Tints only the direct children of the idle transform through the _TintColor shader property.
    /// Reading renderer.material gives each renderer its own material instance.
    /// </summary>
    void setchildColor(Color color)
    {
        for (int i = 0; i < m_transIdle.childCount; ++i)
        {
            Renderer renderer = m_transIdle.GetChild(i).GetComponent<Renderer>();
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
    /// <summary>
    /// Replaces the base hit effect with a one-frame no-op; the tint flashing lives in playHit.
    /// </summary>
    protected override IEnumerator playHitEffect()
    {
        yield return null;
    }
    /// <summary>
    /// Alternates the red and default tints every F_HIT_TIME_SPLIT seconds until F_HIT_TIME has
    /// passed, and always ends on the default tint.
    /// </summary>
    IEnumerator playHit()
    {
        float time = Time.time;
        Color defColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        Color hitColor = new Color(0.5f, 0f, 0f, 0.5f);
        bool bHitColor = true;
        while (Time.time - time < GlobalDefine.F_HIT_TIME)
        {
            if (bHitColor)
                setchildColor(hitColor);
            else
                setchildColor(defColor);
            bHitColor = !bHitColor;
            yield return new WaitForSeconds(GlobalDefine.F_HIT_TIME_SPLIT);
        }
        setchildColor(defColor);
    }
    void setAnimSpeed(float fValue)
    {
        m_anim.speed = fValue;
    }

    /// <summary>
    /// Ignores the request if the boss is already dead or already in that state. Leaving pursuit
    /// resets the Animator speed to 1, because pursuit runs it at 2, and the Animator receives the
    /// new state as the "state" integer. Only E_DIED does extra work here.
    /// </summary>
    public override void SetState(RoleBase.eRoleState value)
    {
        if (m_eRoleState != RoleBase.eRoleState.E_DIED &&
            m_eRoleState != value)
        {
            if (m_eRoleState == RoleBase.eRoleState.E_PURSUIT)
            {
                this.setAnimSpeed(1f);
            }
            m_eRoleState = value;
            if (m_anim)
                m_anim.SetInteger("state", (int)value);
            switch (value)
            {
            case RoleBase.eRoleState.E_DIED:
                {
                    m_anim.Play("Died", 0, 0f);
                    m_gameObjAttackEffect.SetActive(false);
                    m_gameObjSkillEffect.SetActive(false);
                    // Stops the polling loop and every attack coroutine so nothing can change
                    // state after death; playAnimationDied is started only after this.
                    StopAllCoroutines();
                    setchildColor(new Color(0.5f, 0.5f, 0.5f, 0.5f));
                    // When the last contacted terrain is not ground, the position state is set to
                    // E_NORMAL so the death sequence waits for the boss to land.
                    if (m_listLastColliderGround.Count > 0 &&
                        m_listLastColliderGround[0].GetComponent<TerrBase>().TerrType != TerrBase.eTerrType.E_TERR_GROUND)
                        m_ePosState = RoleColliderController.ePosState.E_NORMAL;
                    m_rigiSelf.velocity = new Vector2(0f, 0f);

                    selneRo.Script.Battle.Prop.PropGenMgr.GetInstance().KillMonsterDropProp(m_trans, m_nMonsterId);
                    this.setAnimSpeed(1f);
                    StartCoroutine("playAnimationDied");
                }
                break;
            }
        }
    }
    /// <summary>
    /// After landing and a one-second wait, it locks player input and damage and then runs the game
    /// at 0.1 speed for one real second. It ramps the speed back to 1, waits for the Died clip to
    /// finish, freezes time at 0, and notifies listeners.
    /// </summary>
    IEnumerator playAnimationDied()
    {
        if (OnNotifyBossDiedStart != null)
            OnNotifyBossDiedStart(m_nMonsterId);
        this.GetComponent<AudioSource>().enabled = false;
        Camera.main.GetComponent<CameraController>().Shake(new Vector3(0f, 0f, 0f));
        AudioController.GetInstance().FadeOutBgMusic(m_fDiedBgVolume);
        AudioController.GetInstance().PlayEffectSpace(9, m_trans.position);
        do
        {
            yield return null;
        }
        while (m_ePosState != RoleColliderController.ePosState.E_ON_THE_GROUND);
        yield return new WaitForSeconds(1f);
        PlayerDataMgr.GetInstance().ForbitOperate = true;
        PlayerDataMgr.GetInstance().Immortal = true;
        // realtimeSinceStartup is used because scaled time crawls at timeScale 0.1.
        Time.timeScale = 0.1f;
        float time = Time.realtimeSinceStartup;
        AnimatorStateInfo info;
        do
        {
            info = m_anim.GetCurrentAnimatorStateInfo(0);
            yield return null;
        }
        while (Time.realtimeSinceStartup - time < 1f);
        // deltaTime is scaled, so the step grows with timeScale and the ramp is exponential: 0.1
        // to 1 at a rate of 0.9 per real second takes about ln(10)/0.9 ≈ 2.6 real seconds.
        while (Time.timeScale < 1f)
        {
            Time.timeScale += (0.9f * Time.deltaTime);
            yield return null;
        }
        Time.timeScale = 1f;
        // Also stops if the Animator has left the Died state, so a changed state cannot stall the
        // sequence.
        while (info.normalizedTime < 1f &&
                info.IsName("Died"))
        {
            yield return null;
            info = m_anim.GetCurrentAnimatorStateInfo(0);
        }
        // Time is frozen before OnNotifyBossDied is raised, and it stays at 0 unless a listener
        // changes it.
        Time.timeScale = 0f;
        if (OnNotifyBossDied != null)
            OnNotifyBossDied(m_nMonsterId);
        MonsterGenMgr.GetInstance().ResetMaxExistMonsterNum();
    }

    /// <summary>
    /// Bounds are exclusive: an x equal to either end counts as out of range.
    /// </summary>
    bool IsInRange(float fX)
    {
        if (fX > m_v2MoveRange.x &&
            fX < m_v2MoveRange.y)
            return true;
        return false;
    }

    /// <summary>
    /// Until the loading panel is skipped, it re-forbids action every 2 s. After that it resumes
    /// and polls only in the normal, walk or pursuit states.
    /// </summary>
    IEnumerator UpdatePerSecond(float fSec)
    {
        while (!PanelLoading.GetInstance().m_bIsClickSkip)
        {
            yield return new WaitForSeconds(2f);
            this.playForbitAction();
        }
        this.resumeAction();
        while (true)
        {
            if (!m_bForbitAction)
            {
                if (m_eRoleState == RoleBase.eRoleState.E_NORMAL ||
                   m_eRoleState == RoleBase.eRoleState.E_WALK ||
                    m_eRoleState == RoleBase.eRoleState.E_PURSUIT)
                {
                    float fX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
                    float fY = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;
                    // The player must be inside a square of half-size m_fAlertRange around the
                    // boss and inside the move range.
                    if (m_trans.position.x < fX + m_fAlertRange &&
                        m_trans.position.x > fX - m_fAlertRange &&
                        m_trans.position.y < fY + m_fAlertRange &&
                        m_trans.position.y > fY - m_fAlertRange &&
                        this.IsInRange(fX))
                    {
                        this.SetState(RoleBase.eRoleState.E_PURSUIT);
                        // Reapplied on every qualifying poll, not only on the first trigger.
                        MonsterGenMgr.GetInstance().SetMaxExistMonsterNum(m_nExistMonsterNum);
                        
                        if (!m_bFirstTrigger)
                        {
                            m_bFirstTrigger = true;
                            AudioController.GetInstance().PlayBattleBgMusic();
                            if (PanelHp.GetInstance() != null)
                                PanelHp.GetInstance().ShowPanel(this);
                            m_v2MoveRange = m_v2TriggerMoveRange;
                        }
                        // Half the scaled box width. For example, size 2 and scale 1 give 1, so a
                        // boss at x 0 moving left with the player at x 3 turns around.
                        float fMonsterX = m_boxSelf.size.x * m_trans.localScale.x / 2f;
                        if (m_trans.position.x + fMonsterX < fX &&
                            m_rigiSelf.velocity.x < 0f ||
                            m_trans.position.x - fMonsterX > fX &&
                            m_rigiSelf.velocity.x > 0f)
                        {
                            this.ChangeDirection();
                        }
                    }
                    else
                    {
                        // Only leaving the vertical band resets the fight, restoring full HP from
                        // data, walking, and the monster cap. A player who only leaves
                        // horizontally triggers nothing here.
                        if (m_trans.position.y > fY + m_fAlertRange ||
                           m_trans.position.y < fY - m_fAlertRange)
                        {
                            MonsterDataMgr.MonsterData monsterData = MonsterDataMgr.GetInstance().GetMonsterData(m_nMonsterId);
                            m_nHp = monsterData.nHp;
                            this.SetState(RoleBase.eRoleState.E_WALK);
                            this.resumeMove();

                            MonsterGenMgr.GetInstance().ResetMaxExistMonsterNum();
                        }
                    }
                }
            }
            yield return new WaitForSeconds(fSec);
        }
    }
    /// <summary>
    /// Turns only while grounded by negating the x velocity and mirroring the idle child's z scale,
    /// so facing and motion stay in step.
    /// </summary>
    protected override void ChangeDirection()
    {
        if (m_ePosState == RoleColliderController.ePosState.E_ON_THE_GROUND)
        {
            float fX = -m_rigiSelf.velocity.x;
            m_rigiSelf.velocity = new Vector2(fX, m_rigiSelf.velocity.y);
            m_transIdle.localScale = new Vector3(m_transIdle.localScale.x, m_transIdle.localScale.y, -m_transIdle.localScale.z);
        }
    }
    /// <summary>
    /// Sets the walk velocity from the facing sign with y set to 0. It does nothing while an attack
    /// or skill clip is still playing (normalizedTime up to 1) or once the boss is dead.
    /// </summary>
    protected override void resumeMove()
    {
        if (m_eRoleState != RoleBase.eRoleState.E_DIED)
        {
            AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
            if (!(info.IsName("Attack") || info.IsName("Skill") || info.IsName("Attack2")) || info.normalizedTime > 1f)
            {
                if (m_transIdle.localScale.z < 0f)
                    m_rigiSelf.velocity = new Vector2(-m_v2Speed.x, 0f);
                else
                    m_rigiSelf.velocity = new Vector2(m_v2Speed.x, 0f);
            }
        }
    }
    /// <summary>
    /// Returns false until the first melee swing. The first call after that arms the timer, and the
    /// call more than 10 s later returns true and re-arms, so the first charge comes at least 10 s
    /// after arming.
    /// </summary>
    bool checkTriggerSkill()
    {
        if (!m_bFirstAttack)
            return false;
        float fTime = Time.time;
        if (m_fTimeCollide == 0f)
            m_fTimeCollide = fTime;
        else if (fTime - m_fTimeCollide > m_fTriggerSkillSpaceTime)
        {
            m_fTimeCollide = fTime;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Plays the Skill_Pre wind-up to its end, then charges at m_fMoveSpeedCollide for 1.5 s with
    /// the effect, the camera shake and a shifted collider. It then restores everything and returns
    /// to pursuit unless the boss is dead.
    /// </summary>
    IEnumerator playSkill()
    {
        if (m_eRoleState == RoleBase.eRoleState.E_DIED)
            yield break;
        SetState(RoleBase.eRoleState.E_ATTACK);
        m_anim.Play("Skill_Pre", 0, 0f);
        // Animator.Update(0) applies the Play call immediately, so the next state query sees the
        // new clip.
        m_anim.Update(0f);
        m_rigiSelf.velocity = new Vector2(0f, m_rigiSelf.velocity.y);
        if (AudioController.GetInstance().AudioOpen)
            this.GetComponent<AudioSource>().enabled = true;
        yield return null;
        AnimatorStateInfo info;
        do
        {
            info = m_anim.GetCurrentAnimatorStateInfo(0);
            yield return null;
        }
        while (info.normalizedTime < 1.0f &&
               info.IsName("Skill_Pre"));
        m_anim.Play("Skill", 0, 0f);
        m_anim.Update(0f);
        m_gameObjSkillEffect.SetActive(true);
        Vector3 v3Shake = new Vector3(1f, 1.5f, 1f);
        Camera.main.GetComponent<CameraController>().Shake(v3Shake);
        m_bSkillIng = true;
        // Pushes the box offset toward the charge direction for the charge; it is set back to .33
        // afterwards.
        if (m_transIdle.localScale.z > 0f)
            m_boxSelf.offset = new Vector2(.9f, m_boxSelf.offset.y);
        else
            m_boxSelf.offset = new Vector2(-.61f, m_boxSelf.offset.y);
        if (m_transIdle.localScale.z < 0f)
        {
            m_rigiSelf.velocity = new Vector2(-m_fMoveSpeedCollide, 0f);
            m_gameObjSkillEffect.transform.localEulerAngles = new Vector3(0f, -90f, 0f);
        }
        else
        {
            m_rigiSelf.velocity = new Vector2(m_fMoveSpeedCollide, 0f);
            m_gameObjSkillEffect.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
        }
        // Update can clear m_bSkillIng and the effect earlier if the charge reaches a move-range
        // bound.
        yield return new WaitForSeconds(1.5f);

        m_gameObjSkillEffect.SetActive(false);
        this.GetComponent<AudioSource>().enabled = false;
        // Clearing the backup keeps a later resumeAction from turning the charge sound back on.
        m_bAudioStateBk = false;
        Camera.main.GetComponent<CameraController>().Shake(new Vector3(0f, 0f, 0f));
        m_boxSelf.offset = new Vector2(.33f, m_boxSelf.offset.y);
        m_bSkillIng = false;
        if (m_eRoleState != RoleBase.eRoleState.E_DIED)
            SetState(RoleBase.eRoleState.E_PURSUIT);
    }
    /// <summary>
    /// Uses the same arm-then-fire pattern as the skill timer with a 3 s gap, but only while HP is
    /// below the threshold.
    /// </summary>
    bool checkTriggerRangedAttack()
    {
        if (m_nHp < m_nRangedAttackHp)
        {
            float fTime = Time.time;
            if (m_fTimeRangedAttack == 0f)
                m_fTimeRangedAttack = fTime;
            else if (fTime - m_fTimeRangedAttack > m_fRangedAttackSpaceTime)
            {
                m_fTimeRangedAttack = fTime;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Waits until the Animator is in Attack2, then until 38% of it, and throws a hammer from the
    /// hammer bone. The held hammer mesh stays hidden until the thrown object is destroyed, which
    /// the Unity null check detects, and the boss then returns to pursuit.
    /// </summary>
    IEnumerator rangedAttackShot()
    {
        AnimatorStateInfo stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
        do
        {
            yield return null;
            stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
        } while (!stateInfo.IsName("Attack2"));
        do
        {
            stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
            yield return null;
        } while (stateInfo.normalizedTime < 0.38f);
        Vector2 v2Speed = m_v2HammerSpeed;
        if (m_transIdle.localScale.z < 0f)
            v2Speed.x = -v2Speed.x;
        GameObject objHammerShot = this.CreateRangedAttack(m_gameObjHammerBone.transform.position, v2Speed);
        m_gameObjHammerShot = objHammerShot;
        m_gameObjHammerRes.SetActive(false);
        do
        {
            yield return null;
        } while (objHammerShot != null);
        if (m_eRoleState != RoleBase.eRoleState.E_DIED)
            this.SetState(RoleBase.eRoleState.E_PURSUIT);
        m_gameObjHammerRes.SetActive(true);
    }
    /// <summary>
    /// Stops horizontally, enters E_ATTACK, starts Attack2 from frame zero with its sound, and
    /// leaves the throw timing to rangedAttackShot.
    /// </summary>
    void playRangedAttack()
    {
        if (m_eRoleState == RoleBase.eRoleState.E_DIED)
            return;
        this.setAnimSpeed(1f);
        m_rigiSelf.velocity = new Vector2(0f, m_rigiSelf.velocity.y);
        this.SetState(RoleBase.eRoleState.E_ATTACK);
        m_anim.Play("Attack2", 0, 0f);
        m_anim.Update(0f);
        AudioController.GetInstance().PlayEffect(8, 1f);
        StartCoroutine("rangedAttackShot");
    }
    /// <summary>
    /// Runs only when no attack or skill clip is mid-play. In order, it faces the player, stops
    /// within reach or else moves, then fires the charge skill if it is due, else a melee swing in
    /// reach, else a hammer throw if it is due, else runs.
    /// </summary>
    void executePursuit()
    {
        if (m_eRoleState == RoleBase.eRoleState.E_DIED)
            return;
        float fPosX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
        float fPosY = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;
        // Reach from the boss's centre, used on both axes. For example, box width 1.5 and scale 1
        // give 1.5*2-1 = 2.
        float fMonX = m_boxSelf.size.x * m_trans.localScale.x * 2f - 1f;
        AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);

        if (!(info.IsName("Attack") || info.IsName("Skill") || info.IsName("Skill_Pre") || info.IsName("Attack2")) ||
            info.normalizedTime > 1f)
        {
            if ((m_transIdle.localScale.z > 0f && m_trans.position.x > fPosX) ||
                 (m_transIdle.localScale.z < 0f && m_trans.position.x < fPosX))
            {
                this.ChangeDirection();
            }

            if (m_trans.position.x + fMonX > fPosX &&
                 m_trans.position.x - fMonX < fPosX)
            {
                m_rigiSelf.velocity = new Vector2(0f, m_rigiSelf.velocity.y);
            }
            else
            {
                this.resumeMove();
            }
            if (this.checkTriggerSkill())
            {
                StartCoroutine("playSkill");
            }
            else
            {
                //攻击范围
                if (m_trans.position.x + fMonX > fPosX &&
                    m_trans.position.x - fMonX < fPosX &&
                    m_trans.position.y + fMonX > fPosY &&
                    m_trans.position.y - fMonX < fPosY)
                {
                    m_rigiSelf.velocity = new Vector2(0f, m_rigiSelf.velocity.y);
                    SetState(RoleBase.eRoleState.E_ATTACK);
                    m_anim.Play("Attack", 0, 0f);
                    m_anim.Update(0f);
                    m_pAttackCom.m_bEnable = false;
                    // Restarting by name ensures that only one playAttack coroutine is running.
                    StopCoroutine("playAttack");
                    StartCoroutine("playAttack");
                    this.setAnimSpeed(1f);
                }
                else
                {
                    // The ranged timer is checked first, so it can re-arm even when Attack2 is
                    // already playing.
                    if (checkTriggerRangedAttack() &&
                        !info.IsName("Attack2"))
                    {
                        this.playRangedAttack();
                    }
                    else
                    {
                        // The run clip plays at double speed; SetState resets it to 1 when pursuit
                        // ends.
                        this.setAnimSpeed(2f);
                        // Pursuit velocity is applied only once the Run clip is actually playing,
                        // and only when it differs from the target.
                        if (info.IsName("Run"))
                        {
                            if (m_transIdle.localScale.z < 0f &&
                                m_rigiSelf.velocity.x != -m_fSpeedXPursuit)
                                m_rigiSelf.velocity = new Vector2(-m_fSpeedXPursuit, 0f);
                            else if (m_transIdle.localScale.z > 0f &&
                                m_rigiSelf.velocity.x != m_fSpeedXPursuit)
                                m_rigiSelf.velocity = new Vector2(m_fSpeedXPursuit, 0f);

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only the pursuit state has per-frame logic.
    /// </summary>
    void CheckRoleState()
    {
        switch (m_eRoleState)
        {
            case RoleBase.eRoleState.E_PURSUIT:
                {
                    this.executePursuit();
                }
                break;
        }
    }
    /// <summary>
    /// Stops entirely once the boss is dead. Gravity is simulated every frame, even while actions
    /// are forbidden.
    /// </summary>
    void Update()
    {
        if (m_eRoleState == RoleBase.eRoleState.E_DIED)
            return;
        if (m_bForbitAction == false ||
              m_eRoleState == RoleBase.eRoleState.E_DIED)
        {
            this.CheckRoleState();
        }
        this.simulateGravity();
        // Moving outward past a move-range bound cancels the charge, clears m_fTimeAtkBeg, turns
        // around and resumes walking. An attack in progress is cut to the Run clip.
        if ((m_rigiSelf.velocity.x > 0f && m_trans.position.x > m_v2MoveRange.y) ||
           (m_rigiSelf.velocity.x < 0f && m_trans.position.x < m_v2MoveRange.x))
        {
            m_gameObjSkillEffect.SetActive(false);
            m_bSkillIng = false;
            m_fTimeAtkBeg = 0f;
            ChangeDirection();
            resumeMove();
            if(m_eRoleState == RoleBase.eRoleState.E_ATTACK)
            {
                m_anim.Play("Run", 0, 0f);
            }
        }
    }

    /// <summary>
    /// Only during the charge, and only for the collider named PLAYER_BODY whose parent RoleBase is
    /// the player while actions are allowed. It is called from both Enter and Stay, so Hit(3)
    /// repeats on every Stay callback.
    /// </summary>
    void checkSkillCollider(Collider2D other)
    {
        if (m_bSkillIng)
        {
            if (other.name != GlobalDefine.PLAYER_BODY)
                return;
            RoleBase rb = other.GetComponentInParent<RoleBase>();
            if (rb)
            {
                if (rb.RoleType == RoleBase.eRoleType.E_PLYAER &&
                    !m_bForbitAction)
                {
                    PlayerDataMgr.GetInstance().Hit(3);
                }
            }
        }
    }
    /// <summary>
    /// On first use, loads the hammer prefab, adds TrapDrop, deactivates it and caches it as a
    /// template. Each call clones the template, so the clone already carries TrapDrop, then parents
    /// it beside the boss and flips it 180° for left facing. It launches the clone through
    /// TrapDrop.Create at the given position, keeping the clone's z, and raises a warning at that
    /// position.
    /// </summary>
    GameObject CreateRangedAttack(Vector2 v2Pos, Vector2 v2Speed)
    {
        string strPath = "prefab/effect/hammer";
        GameObject gameObj = ObjCacheMgr.GetInstance().GetObject(strPath) as GameObject;
        TrapDrop trapDrop = null;
        if (gameObj == null)
        {
            Object obj = FS.Load(strPath);
            gameObj = Instantiate(obj) as GameObject;
            trapDrop = gameObj.AddComponent<TrapDrop>();
            gameObj.SetActive(false);
            ObjCacheMgr.GetInstance().SetObject(strPath, gameObj);
        }
        gameObj = GameObject.Instantiate(gameObj);
        gameObj.SetActive(true);
		trapDrop = gameObj.GetComponent<TrapDrop>();
        gameObj.transform.parent = m_trans.parent;
        gameObj.transform.localPosition = new Vector3(0f, 0f, 0f);
        if (m_transIdle.localScale.z < 0f)
            gameObj.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
        else
            gameObj.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        trapDrop.Create(new Vector3(v2Pos.x, v2Pos.y,
            gameObj.transform.position.z), v2Speed, GlobalDefine.eHurtType.E_HP);
        noitfyWarn(v2Pos);
        return gameObj;
    }

    /// <summary>
    /// Ignores non-trigger colliders and every contact after death. Skill damage is checked before
    /// the base handling.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.isTrigger || m_eRoleState == RoleBase.eRoleState.E_DIED)
            return;
        checkSkillCollider(other);
        base.OnTriggerEnter2D(other);
        checkSkillTriggerEnter(other);
    }
    void OnTriggerStay2D(Collider2D other)
    {
        if (!other.isTrigger || m_eRoleState == RoleBase.eRoleState.E_DIED)
            return;
        checkSkillCollider(other);
        base.OnTriggerStay2D(other);
    }

    void OnTriggerExit2D(Collider2D other)
    {
		if (!other.isTrigger || m_eRoleState == RoleBase.eRoleState.E_DIED)
            return;
        base.OnTriggerExit2D(other);
    }
}
