/*
 * Drives a demon enemy that watches for the player, chases them, jumps between platforms and fires
 * a pooled projectile partway through its attack animation. A coroutine loop running every 0.1
 * seconds switches the demon to pursuit when the player is inside its alert box. Update then
 * steers pursuit each frame, choosing between a jump, an attack or a run. The attack, hit and jump
 * coroutines time their steps off the Animator's normalized time and set the state back to pursuit
 * when they finish. The E_TRIGGER_RANGED type stays between the x bounds in m_v2MoveRange and
 * turns back at them, while E_PURSUIT also calls CheckDesSelf each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DemonThinController : MonsterBase
{
    public enum eDemonType
    {
        E_PURSUIT = 0,
        E_TRIGGER_RANGED = 1,
    }

    /// <summary>
    /// Defaults to the ranged type; Start reads this to set m_bIsTerr, so SetAIType must be called
    /// before Start for that flag to follow.
    /// </summary>
    public eDemonType m_eDemonType = eDemonType.E_TRIGGER_RANGED;

    private float m_fRandomSpace;
    /// <summary>
    /// x is the left bound and y the right bound; IsInMoveRange treats both as exclusive and
    /// checkOutMoveRange turns the demon around once it passes them.
    /// </summary>
    public Vector2 m_v2MoveRange;

    /// <summary>
    /// Base projectile velocity; playAttack negates x when localScale.x is positive, so with a
    /// positive scale the shot travels at -10 on x.
    /// </summary>
    private Vector2 m_v2ShotSpeed = new Vector2(10, 0);
    /// <summary>
    /// Half-size of the square attack zone around the demon, set in Start as six times the scaled
    /// box width; for example, width 0.5 and scale -1.2 give |0.5 × -1.2 × 6| = 3.6 world units
    /// each way.
    /// </summary>
    private float m_fAttackSpace;

    private List<GameObject> m_listShot = new List<GameObject>();

    private GameObject m_gameObjShotBone;
    private GameObject m_gameObjWeapon;

    /// <summary>
    /// Caches the transform here because Create may run before Start; a positive x direction sets
    /// E_DIRE_R and mirrors the sprite by negating localScale.x, while zero or negative x leaves
    /// direction and scale as they were.
    /// </summary>
    public override void Create(Vector3 v3Pos, Vector2 v2Direction)
    {
        if (m_trans == null)
            m_trans = transform;

        m_trans.localPosition = v3Pos;

        if (v2Direction.x > 0)
        {
            m_eDirection = GlobalDefine.eDirection.E_DIRE_R;
            m_trans.localScale = new Vector3(-m_trans.localScale.x, m_trans.localScale.y, m_trans.localScale.z);
        }
    }

    void Start()
    {
        Init();

        // Random value in [0, 0.3) stored here but never read.
        m_fRandomSpace = UnityEngine.Random.Range(0.0f, 0.3f);

        addListener();

        // The shot spawns at the first child that carries FindObj; the weapon object under Idle is
        // hidden while a shot is in flight.
        m_gameObjShotBone = GetComponentInChildren<FindObj>().gameObject;
        m_gameObjWeapon = m_trans.Find("Idle/Object002").gameObject;

        // Uses the scale at Start time, and Abs keeps the range positive even after Create
        // mirrored the sprite.
        m_fAttackSpace = Mathf.Abs(m_boxSelf.size.x * m_trans.localScale.x * 6);

        // Started by name so it runs on the 0.1-second interval passed as its argument.
        StartCoroutine("UpdatePerSecond", 0.1f);

        if (m_eDemonType == eDemonType.E_TRIGGER_RANGED)
            m_bIsTerr = true;
    }

    void OnDestroy()
    {
        removeListener();
    }

    /// <summary>
    /// Set on the first dead frame so the death sound plays only once.
    /// </summary>
    private bool m_bDiedAudio = false;

    void Update()
    {
        if (!m_bForbitAction)
        {
            if (m_eRoleState == eRoleState.E_PURSUIT)
            {
                executePursuit();
            }
        }

        simulateGravity();

        if(m_eRoleState != eRoleState.E_DIED)
        {
            if (m_eDemonType == eDemonType.E_PURSUIT)
                CheckDesSelf();

            checkOutMoveRange();
        }else{
            if (!m_bDiedAudio)
            {
                m_bDiedAudio = true;
                galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace(48, m_trans.position);
            }
        }
    }

    public void SetAIType(eDemonType eType)
    {
        m_eDemonType = eType;
    }

    /// <summary>
    /// The first call for the path loads the prefab, adds TrapDrop, deactivates it and stores it in
    /// ObjCacheMgr as a template; every call then clones the cached template and activates the
    /// clone.
    /// </summary>
    private GameObject CreateRangedAttack(Vector2 v2Pos, Vector2 v2Speed)
    {
        string strPath = "prefab/effect/E_demon_Attack";
        GameObject gameObj = ObjCacheMgr.GetInstance().GetObject(strPath) as GameObject;
        TrapDrop trapDrop = null;
        if (gameObj == null)
        {
            UnityEngine.Object prefab = FS.Load(strPath);
            gameObj = UnityEngine.Object.Instantiate(prefab) as GameObject;
            trapDrop = gameObj.AddComponent<TrapDrop>();
            gameObj.SetActive(false);
            ObjCacheMgr.GetInstance().SetObject(strPath, gameObj);
        }


        gameObj = UnityEngine.Object.Instantiate(gameObj, v2Pos, gameObj.transform.rotation) as GameObject;
        gameObj.SetActive(true);
        trapDrop = gameObj.GetComponent<TrapDrop>();
        trapDrop.m_nAttack = m_nAttack;
        // Parents the shot to the demon's grandparent and zeroes its local position;
        // TrapDrop.Create then receives the real spawn point in world x and y, keeping the clone's
        // z.
        gameObj.transform.parent = m_trans.parent.parent;
        gameObj.transform.localPosition = new Vector3(0, 0, 0);

        if (m_trans.localScale.x < 0)
            gameObj.transform.localEulerAngles = new Vector3(0, 180, 0);
        else
            gameObj.transform.localEulerAngles = new Vector3(0, 0, 0);

        m_listShot.Add(gameObj);
        trapDrop.Create(new Vector3(v2Pos.x, v2Pos.y, gameObj.transform.position.z), v2Speed, GlobalDefine.eHurtType.E_HP);
        return gameObj;
    }

    /// <summary>
    /// Plays Attack and calls Update(0) so the state applies before the one-frame wait; then it
    /// fires at 32.5% of the clip, restores the weapon at the end, and returns to pursuit and Idle.
    /// </summary>
    IEnumerator playAttack()
    {
        m_anim.Play("Attack");
        m_anim.Update(0.0f);

        galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace(47, m_trans.position);


        yield return null;

        AnimatorStateInfo stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
        // If the Animator did not enter Attack, no shot is fired, and the demon goes straight back
        // to pursuit.
        if (stateInfo.IsName("Attack"))
        {
            do
            {
                stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
                yield return null;
            }
            while (stateInfo.normalizedTime < 0.325f);

            m_gameObjWeapon.SetActive(false);
            Vector2 v2Speed = new Vector2(m_v2ShotSpeed.x, m_v2ShotSpeed.y);
            if (m_trans.localScale.x > 0)
                v2Speed.x = -v2Speed.x;
            GameObject attackObj = CreateRangedAttack(m_gameObjShotBone.transform.position, v2Speed);

            do
            {
                stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
                yield return null;
            }
            while (stateInfo.normalizedTime < 1.0f);


            m_gameObjWeapon.SetActive(true);
        }

        SetState(eRoleState.E_PURSUIT);

        m_anim.Play("Idle");
        m_anim.Update(0.0f);

        resumeMove();
    }

    IEnumerator playHit()
    {
        // A hit cancels an attack in progress, and shows the weapon that playAttack may have
        // hidden.
        StopCoroutine("playAttack");
        m_gameObjWeapon.SetActive(true);

        SetState(eRoleState.E_HIT);

        m_anim.Play("Hit", 0, 0.0f);

        galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace(49, m_trans.position);

        // When action is forbidden, the clip is not awaited and the state returns to pursuit at
        // once.
        if (!m_bForbitAction)
        {
            AnimatorStateInfo stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);

            // Requires both the Hit name and a normalized time of at least 1, so a frame still
            // blending into Hit does not end the wait early.
            while (!(stateInfo.IsName("Hit") && stateInfo.normalizedTime >= 1.0f))
            {
                stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
                yield return null;
            }
        }

        SetState(eRoleState.E_PURSUIT);
    }

    /// <summary>
    /// Each fSec seconds, a grounded demon in an idle, walk or pursuit state starts pursuit when
    /// the player is strictly within m_fAlertRange on x and m_fColliderSpace on y; a walking demon
    /// out of range resumes moving instead.
    /// </summary>
    IEnumerator UpdatePerSecond(float fSec)
    {
        while (true)
        {
            if (!m_bForbitAction)
            {
                if (m_eRoleState == eRoleState.E_NORMAL || 
                    m_eRoleState == eRoleState.E_WALK || 
                    m_eRoleState == eRoleState.E_PURSUIT || 
                    m_eRoleState == eRoleState.E_NORMAL)
                {
                    if (m_ePosState == ePosState.E_ON_THE_GROUND)
                    {  
                        float fPlayerX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
                        float fPlayerY = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;

                        if (m_trans.position.x < fPlayerX + m_fAlertRange && m_trans.position.x > fPlayerX - m_fAlertRange && 
                            m_trans.position.y < fPlayerY + m_fColliderSpace && m_trans.position.y > fPlayerY - m_fColliderSpace)
                        {
                            SetState(eRoleState.E_PURSUIT);
                        }
                        else
                        {
                            if (m_eRoleState == eRoleState.E_WALK)
                            {
                                resumeMove();
                            }
                        }
                    }
                }
            }

            yield return new WaitForSeconds(fSec);
        }
    }


    /// <summary>
    /// Both bounds are exclusive; with a range of (2, 8), x = 8 returns false.
    /// </summary>
    private bool IsInMoveRange(float fX)
    {
        if (fX > m_v2MoveRange.x && fX < m_v2MoveRange.y)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Jumps only when the player stands on terrain, the demon's latest ground contact is a
    /// different object, and the vertical gap exceeds two thirds of the box height; for example, a
    /// height of 1.5 needs a gap over 1.
    /// </summary>
    private bool checkTriggerJump()
    {
        GameObject groundObj = PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetTerrStand();
        if (groundObj != null)
        {
            if (m_listLastColliderGround.Count > 0 && m_listLastColliderGround[m_listLastColliderGround.Count - 1].gameObject != groundObj && Mathf.Abs(m_trans.position.y - PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y) > m_boxSelf.size.y * 2 / 3)
                return true;
        }

        return false;

    }

    /// <summary>
    /// Aims a velocity at the player, marks the demon airborne and clears its ground list, so
    /// checkTriggerJump stays false until a new ground contact is recorded.
    /// </summary>
    IEnumerator playJump()
    {
        if (m_eRoleState == eRoleState.E_DIED)
            yield break;

        SetState(eRoleState.E_JUMP);
        m_anim.Play("Jump", 0, 0.0f);
        m_anim.Update(0.0f);

        m_rigiSelf.velocity = new Vector2(0, m_rigiSelf.velocity.y);

        GameObject playerObj = PlayerDataMgr.GetInstance().m_ObjPlayer;
        float fSpeedJumpY = 0;
        if (playerObj != null)
        {
            float fSpeedJumpX = playerObj.transform.position.x - m_trans.position.x;
            fSpeedJumpY = playerObj.transform.position.y - m_trans.position.y;

            // x is shortened by 0.3 toward zero, so 4 becomes 3.7 and -4 becomes -3.7; an upward y
            // of 2, with box height 1 and gravity 3, becomes 2 + 1 + 1.551 - 1.5 = 3.051.
            fSpeedJumpX = fSpeedJumpX > 0 ? fSpeedJumpX - 0.3f : fSpeedJumpX + 0.3f;
            fSpeedJumpY = fSpeedJumpY > 0 ? fSpeedJumpY + m_boxSelf.size.y + m_fGravityValue * 0.517f - 1.5f: fSpeedJumpY;
            m_rigiSelf.velocity = new Vector2(fSpeedJumpX, fSpeedJumpY);

            m_ePosState = ePosState.E_NORMAL;
            m_listLastColliderGround.Clear();
        }

        AnimatorStateInfo stateInfo;
        do
        {
            stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
            yield return null;
        }
        while (stateInfo.normalizedTime < 1 && stateInfo.IsName("Jump"));

        m_rigiSelf.velocity = new Vector2(0, 0);
        if (m_eRoleState != eRoleState.E_DIED)
            SetState(eRoleState.E_PURSUIT);
    }

    /// <summary>
    /// Turns to face the player first, then picks in priority order: jump, attack if the player is
    /// inside the attack square and the m_fAtkSpaceTime cooldown since m_fTimeAtkBeg has passed,
    /// otherwise run.
    /// </summary>
    private void executePursuit()
    {
        float fPlayerX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
        float fPlayerY = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;
        float fHalfX = m_boxSelf.size.x * m_trans.localScale.x / 2;

        if ((m_eDirection == GlobalDefine.eDirection.E_DIRE_R && m_trans.position.x > fPlayerX) || (m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_trans.position.x < fPlayerX))
            ChangeDirection();

        if (checkTriggerJump())
        {
            StartCoroutine("playJump");
        }
        else
        {
            if (m_trans.position.x + m_fAttackSpace > fPlayerX && m_trans.position.x - m_fAttackSpace < fPlayerX &&
            m_trans.position.y + m_fAttackSpace > fPlayerY && m_trans.position.y - m_fAttackSpace < fPlayerY)
            {
                if ((Time.time - m_fTimeAtkBeg) >= m_fAtkSpaceTime)
                {
                    m_fTimeAtkBeg = Time.time;
                    

                    SetState(eRoleState.E_ATTACK);
                    m_rigiSelf.velocity = new Vector2(0.0f, m_rigiSelf.velocity.y);
                }
            }
            else
            {
                if (m_eDemonType == eDemonType.E_TRIGGER_RANGED)
                {
                    // A ranged demon does not chase a player outside its move range, and this
                    // return leaves its current velocity unchanged.
                    if (!IsInMoveRange(fPlayerX))
                        return;
                }

                // Velocity is written only when it differs, and the write zeroes y.
                if (m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_rigiSelf.velocity.x != -m_fSpeedXPursuit)
                {
                    m_rigiSelf.velocity = new Vector2(-m_fSpeedXPursuit, 0);
                }
                else if (m_eDirection == GlobalDefine.eDirection.E_DIRE_R && m_rigiSelf.velocity.x != m_fSpeedXPursuit)
                {
                    m_rigiSelf.velocity = new Vector2(m_fSpeedXPursuit, 0);
                }
            }
        }
    }

    /// <summary>
    /// Applies only to ranged demons that are not attacking, and checks only the bound on the side
    /// they face.
    /// </summary>
    void checkOutMoveRange()
    {
        if (m_eDemonType == eDemonType.E_TRIGGER_RANGED && m_eRoleState != eRoleState.E_ATTACK)
        {
            if ((m_eDirection == GlobalDefine.eDirection.E_DIRE_R && m_trans.position.x > m_v2MoveRange.y) || (m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_trans.position.x < m_v2MoveRange.x))
            {
                SetState(eRoleState.E_WALK);
                resumeMove();
                // Zeroing the attack timestamp makes Time.time - m_fTimeAtkBeg at least the
                // cooldown in most cases, so the next attack is not held back.
                m_fTimeAtkBeg = 0;

                ChangeDirection();
            }
        }
    }


    void OnTriggerEnter2D(Collider2D other)
    {
        // Non-trigger colliders are ignored here and in OnTriggerExit2D.
        if (!other.isTrigger)
            return;

        base.OnTriggerEnter2D(other);

        // After the base handles the contact, touching the latest recorded ground again stops the
        // demon completely.
        if (m_listLastColliderGround.Count > 0 && m_listLastColliderGround[m_listLastColliderGround.Count - 1] == other)
        {
            m_rigiSelf.velocity = new Vector2(0, 0);
        }

        checkSkillTriggerEnter(other);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!other.isTrigger)
            return;

        base.OnTriggerExit2D(other);
    }
}
