/*
 * A bomb-carrying flying monster that drops its bomb on a player passing below it, reacts to hits,
 * and on death detonates any bomb it still holds. LateUpdate runs the attack check each frame
 * unless the monster is forbidden, hit or dead. Whether the bomb child object is active is the
 * shared "still armed" flag: playAttack clears it, and playHit and checkDiedAnimEnd branch on it.
 * Each bomb is cloned from an inactive template that CreateBombAttack loads once and then keeps in
 * ObjCacheMgr.
 */
using UnityEngine;
using System.Collections;

public class BirdBombController : MonsterBase
{
    /// <summary>
    /// Found in Start via the FindObj component in the children. Its active state tells whether the
    /// bird still carries its bomb.
    /// </summary>
    private GameObject m_gameObjBombRes;
    /// <summary>
    /// The drop window is this many units to each side of the bird. With a value of 1 and the bird
    /// at x=5, a player at x=5.8 qualifies and one at x=6.2 does not.
    /// </summary>
    private float m_fHalfBombWidth = 1;
    private Transform m_transIdle;
    private bool m_bDiedAudio = false;

    /// <summary>
    /// Faces right and mirrors the local scale x only when the direction's x is positive. Otherwise
    /// the prefab's default facing and scale are kept.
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

    void OnDestroy()
    {
        removeListener();
    }

    /// <summary>
    /// Started by name from CreateBombAttack. It waits one frame, then enables the new bomb's
    /// AudioSource, but only if game audio is switched on.
    /// </summary>
    private IEnumerator delayPlayBombMuisc(GameObject objBomb)
    {
        yield return null;
        if (galvaTra.Audio.AudioController.GetInstance().AudioOpen)
        {
            if (objBomb != null)
            {
                AudioSource audioEft = objBomb.GetComponent<AudioSource>();
                if (audioEft != null)
                {
                    audioEft.enabled = true;
                }
            }
        }
    }

    protected override IEnumerator playHitEffect()
    {
        yield return base.playHitEffect();
        // The hit reaction runs only after the base effect finishes, and only while actions are
        // not forbidden.
        if (!m_bForbitAction)
        {
            StartCoroutine(playHit());
        }
    }

    private IEnumerator playHit()
    {
        SetState(eRoleState.E_HIT);
        galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace((int)eSoundEffect.E_EFFECT_BIRD_HIT, m_trans.position);
        if (!m_bForbitAction)
        {
            //等待动画播放结束
            AnimatorStateInfo anInfo = m_anim.GetCurrentAnimatorStateInfo(0);

            // Polls every frame until the Hit state reaches the end of its clip. If the animator
            // never enters Hit, this loop does not exit.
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

        resumeMove();
        // A bird that still carries its bomb goes back to walking. One that has already dropped it
        // returns to the attack state.
        if (m_gameObjBombRes.activeSelf)
            SetState(eRoleState.E_WALK);
        else
            SetState(eRoleState.E_ATTACK);
    }

    void Start()
    {
        Init();

        // The first child is the visual body whose z rotation is reset while dying.
        m_transIdle = m_trans.GetChild(0);

        SetState(eRoleState.E_WALK);

        m_gameObjBombRes = GetComponentInChildren<FindObj>().gameObject;

        addListener();
    }


    protected override IEnumerator checkDiedAnimEnd()
    { 
        // Two waits happen in order: first until the body lands on the ground, then until the Died
        // clip has fully played.
        while (true)
        {
            if (m_ePosState == RoleColliderController.ePosState.E_ON_THE_GROUND)
            {
                break;
            }
            yield return null;
        }

        while (true)
        {
            AnimatorStateInfo anInfo = m_anim.GetCurrentAnimatorStateInfo(0);
            if (anInfo.IsName("Died") && anInfo.normalizedTime >= 1.0f)
            {
                //清楚遗留的炸弹 
                break;
            }
            yield return null;
        }

        // Keeps the corpse visible for another half second before any detonation and the destroy.
        yield return new WaitForSeconds(0.5f);

        if (m_gameObjBombRes.activeSelf)
        {
            // A bomb still carried at death is spawned where the bomb child sits, with zero speed.
            // It is triggered one frame after creation.
            GameObject objBomb = CreateBombAttack((Vector2)m_gameObjBombRes.transform.position, new Vector2(0, 0));
            TrapBomb bomb = objBomb.GetComponent<TrapBomb>();
            yield return null;
            bomb.TriggerBomb();
        }

        Destroy(this.gameObject);
    }

    void checkAttack()
    {
        if (m_gameObjBombRes.activeSelf)
        {
            //只能在自己看的到的范围内攻击
            Vector2 v2Pos = Camera.main.WorldToScreenPoint(m_trans.position);
            // The attack check runs only while the bird is strictly inside the screen, so a
            // position exactly on an edge does not count.
            if (v2Pos.x < Screen.width && v2Pos.y < Screen.height && v2Pos.x > 0 && v2Pos.y > 0)
            {
                //检测玩家是否靠近
                Vector2 playerPos = (Vector2)PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position;
                // The player must be lower than the bird and within m_fHalfBombWidth horizontally.
                if (playerPos.y < m_trans.position.y && Mathf.Abs(playerPos.x - m_trans.position.x) < m_fHalfBombWidth)
                {
                    playAttack();
                }
            }
        }
    }

    //执行攻击动画
    private void playAttack()
    {
        // Without this guard, a second call could drop a bomb the bird no longer carries.
        if (!m_gameObjBombRes.activeSelf) return;
        // The bomb starts with a slight downward speed of -0.01.
        CreateBombAttack((Vector2)m_gameObjBombRes.transform.position, new Vector2(0, -0.01f));
        m_gameObjBombRes.SetActive(false);

        // After the drop, the bird flies off horizontally at pursuit speed in the direction it
        // faces.
        if (m_eDirection == GlobalDefine.eDirection.E_DIRE_L)
            m_rigiSelf.velocity = new Vector2(-m_fSpeedXPursuit, 0);
        else
            m_rigiSelf.velocity = new Vector2(m_fSpeedXPursuit, 0);

        SetState(eRoleState.E_ATTACK);
    }

    private GameObject CreateBombAttack(Vector2 v2Pos, Vector2 v2Speed)
    {
        string strPath = "prefab/effect/bomb";
        // On the first use, the prefab is loaded, given a TrapBomb, deactivated and cached as a
        // template. Later calls reuse that template.
        GameObject objBomb = ObjCacheMgr.GetInstance().GetObject(strPath) as GameObject;
        TrapBomb bomb = null;
        if (objBomb == null)
        {
            Object pref = FS.Load(strPath);
            objBomb = Instantiate(pref) as GameObject;
            bomb = objBomb.AddComponent<TrapBomb>();
            objBomb.SetActive(false);
            ObjCacheMgr.GetInstance().SetObject(strPath, objBomb);
        }
        // Each bomb is an active clone of the cached template, so the inactive template stays in
        // the cache.
        objBomb = Object.Instantiate(objBomb) as GameObject;
        objBomb.SetActive(true);
        bomb = objBomb.GetComponent<TrapBomb>();

        // The bomb is parented next to the bird. Its local position is zeroed before bomb.Create
        // places it at v2Pos.
        objBomb.transform.parent = m_trans.parent;
        objBomb.transform.localPosition = new Vector3(0, 0, 0);
        // A left-facing bird turns the bomb 180 degrees around Y.
        if (m_eDirection == GlobalDefine.eDirection.E_DIRE_L)
            objBomb.transform.localEulerAngles = new Vector3(0, 180f, 0);
        else
            objBomb.transform.localEulerAngles = new Vector3(0, 0, 0);

        // Hands the bomb a gravity of 20 as its second Create argument.
        float fGravityValue = 20;
        bomb.Create(new Vector3(v2Pos.x, v2Pos.y, objBomb.transform.position.z), fGravityValue);
        // The bomb deals the bird's own attack value.
        bomb.m_nAttack = this.m_nAttack;

        StartCoroutine("delayPlayBombMuisc", objBomb);

        return objBomb;
    }

    private void LateUpdate()
    {
        if (!m_bForbitAction && 
            m_eRoleState != eRoleState.E_HIT && 
            m_eRoleState != eRoleState.E_DIED)
        {
            checkAttack();
        }

        if (m_bForbitAction)
        {
            // While forbidden, horizontal drift is stopped whenever the vertical velocity is
            // exactly zero.
            if (m_rigiSelf.velocity.y == 0)
                m_rigiSelf.velocity = new Vector2(0, 0);
        }

        if (m_eRoleState == eRoleState.E_DIED)
        {
            // While dead, the body's z tilt is flattened, gravity is simulated, and the death
            // sound plays once, guarded by m_bDiedAudio.
            m_transIdle.localEulerAngles = new Vector3(m_transIdle.localEulerAngles.x, m_transIdle.localEulerAngles.y, 0);
            simulateGravity();

            if (!m_bDiedAudio)
            {
                m_bDiedAudio = true;
                galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace((int)eSoundEffect.E_EFFECT_BIRD_DIE, m_trans.position);
            }

            simulateGravity();
        }

        // Runs every frame in every state, including death.
        CheckDesSelf();
    }

    void OnTriggerStay2D(Collider2D other)
    {
        // Contact handling is passed to the base class only once the bird is dead.
        if (m_eRoleState == eRoleState.E_DIED)
            base.OnTriggerStay2D(other);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Non-trigger colliders are ignored. The skill check runs in any state.
        if (!other.isTrigger) return;
        if (m_eRoleState == eRoleState.E_DIED)
            base.OnTriggerEnter2D(other);

        checkSkillTriggerEnter(other);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!other.isTrigger) return;
        if (m_eRoleState == eRoleState.E_DIED)
            base.OnTriggerExit2D(other);
    }
}
