/*
 * Drives a spider monster that walks until the player comes near, then flies straight at the
 * player and, once close, shoots a projectile. Start must run first: it derives the attack range,
 * finds the shot bone and starts a polling coroutine that switches between walking and pursuit
 * every 0.1 s. LateUpdate reads the shared m_eRoleState each frame to run pursuit, apply gravity
 * after death, or check self-destruction. A pursuit that reaches attack range sets E_ATTACK; when
 * run as a coroutine, playAttack plays the attack animation, fires the shot partway through and
 * returns the spider to pursuit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpiderController : MonsterBase
{
    /// <summary>
    /// Stays 0 until Start sets it; while it is 0 the strict comparisons in executePursuit can
    /// never pass, so no attack is triggered.
    /// </summary>
    private float m_fAttackSpace = 0f;                            // 触发攻击范围的长度，上下作为触发攻击的范围
    private float m_fRandomSpace;
    /// <summary>
    /// Total speed of a shot, split so that the absolute x and y parts add up to this value.
    /// </summary>
    private float m_fShotSpeed = 10f;

    /// <summary>
    /// Holds each projectile clone made by CreateRangedAttack.
    /// </summary>
    private List<GameObject> m_listShot = new List<GameObject>();
    private Transform m_transIdle;
    private GameObject m_gameObjShotBone;

    /// <summary>
    /// The prefab faces left, so a rightward direction flips the X scale and records E_DIRE_R; the
    /// spider then starts walking.
    /// </summary>
    public override void Create(Vector3 v3Pos,Vector2 v2Direction)//默认向左
    {
        if (m_trans == null)
            m_trans = this.transform;

        m_trans.localPosition= v3Pos;

        if (v2Direction.x > 0)
        {
            m_eDirection = GlobalDefine.eDirection.E_DIRE_R;
            m_trans.localScale = new Vector3(-m_trans.localScale.x, m_trans.localScale.y, m_trans.localScale.z);
        }

        SetState(eRoleState.E_WALK);
    }

    void OnDestroy()//清除方法
    {
        removeListener();
    }

    GameObject CreateRangedAttack( Vector2 v2Pos,Vector2 v2Speed)
    {
        // On the first call the prefab is loaded, given a TrapDrop, deactivated and cached as a
        // template; later calls reuse that cached template.
        string strName = "prefab/effect/E_monster_21_Attack";

        GameObject pfabObj = ObjCacheMgr.GetInstance().GetObject(strName) as GameObject;
        TrapDrop cs = null;
        if (pfabObj == null)
        {
            UnityEngine.Object tmp = FS.Load(strName);
            pfabObj = Object.Instantiate(tmp) as GameObject;
            cs = pfabObj.AddComponent<TrapDrop>();
            pfabObj.SetActive(false);
            
            ObjCacheMgr.GetInstance().SetObject(strName, pfabObj);
        }

        // Each shot is a clone of the inactive template, so the template keeps its TrapDrop and
        // stays out of the scene.
        pfabObj =
           Object.Instantiate(pfabObj, v2Pos, pfabObj.transform.rotation) as GameObject;

        pfabObj.SetActive(true);
        cs = pfabObj.GetComponent<TrapDrop>();
        cs.m_nAttack = m_nAttack;
        // The shot is parented to the spider's grandparent, and its local position is zeroed
        // before TrapDrop.Create receives the spawn point with the clone's own z.
        pfabObj.transform.parent = this.m_trans.parent.parent;
        pfabObj.transform.localPosition = new Vector3(0, 0, 0);
        // A negative X scale means the spider was flipped to face right, so the shot is turned 180
        // degrees about Y.
        if (m_trans.localScale.x < 0)
            pfabObj.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
        else
            pfabObj.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        m_listShot.Add(pfabObj);
        cs.Create(new Vector3(v2Pos.x, v2Pos.y, pfabObj.transform.position.z),
                        v2Speed, GlobalDefine.eHurtType.E_HP);

        return  pfabObj;
    }

    private IEnumerator playAttack()
    {
       	// The target is sampled before the wind-up, so the shot aims at where the player stood
       	// when the attack began.
       	Vector2  v2ShotPos = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position;   
		
		/*射出方向纠正*/
        m_anim.Play("Attack", 0, 0f);
        // Update(0) applies Play at once, so the state read one frame later reports Attack.
        m_anim.Update(0);
		
		// 射击声音播放
		galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace(54, m_trans.position);
		
		yield return null;
		
		AnimatorStateInfo 				info 								= m_anim.GetCurrentAnimatorStateInfo(0);//获取当前状态
		
		// If the animator is not in Attack after that frame, no shot is fired and the spider goes
		// straight back to pursuit.
		if(info.IsName("Attack"))
		{
			// Waits until 60% of the attack clip has played before firing.
			do
			{
				info = m_anim.GetCurrentAnimatorStateInfo(0);
				yield return null;
			} while(info.normalizedTime < 0.6f);

	        float   fGapX = v2ShotPos.x - m_trans.position.x;
	        float   fGapY = v2ShotPos.y - m_trans.position.y;
	        // The distance is taken as |x| + |y|. For a gap of (3, -1), fGap is 4, and with speed
	        // 10 the shot velocity is (7.5, -2.5).
	        float   fGap = Mathf.Abs(fGapX) + Mathf.Abs(fGapY);

	        Vector2 v2SHotSpeed = new Vector2(
	                                    m_fShotSpeed * fGapX / fGap,
	                                    m_fShotSpeed * fGapY / fGap);

	        GameObject objTmp = CreateRangedAttack(m_gameObjShotBone.transform.position, v2SHotSpeed);

			// Waits for the clip to finish before returning to pursuit and Idle.
			do
			{
				info = m_anim.GetCurrentAnimatorStateInfo(0);
				yield return null;
			} while(info.normalizedTime < 1);
		}
		
        SetState(eRoleState.E_PURSUIT);

        m_anim.Play("Idle", 0, 0f);
        m_anim.Update(0);
    }

    protected override IEnumerator playHitEffect()
    {
		// While m_bForbitAction is set, the spider only blinks; otherwise the full hit animation
		// plays.
		if(m_bForbitAction)
		{
			// Hides and shows the first child in turn every F_HIT_TIME_SPLIT until F_HIT_TIME has
			// passed.
			float   fStartTime = Time.time;

			bool    bSwitch = false;
		
			Transform   transChild = m_trans.GetChild(0);
		
			while (Time.time - fStartTime < GlobalDefine.F_HIT_TIME)
			{
				setChildActive(transChild, bSwitch);

				bSwitch = !bSwitch;

				yield return new WaitForSeconds(GlobalDefine.F_HIT_TIME_SPLIT);
			}
		
			// The last toggle may leave the child hidden, so it is forced visible at the end.
			setChildActive(transChild, true);
		}
		else
		{
			StartCoroutine(playHit());
		}
    }

    /// <summary>
    /// Setting E_HIT takes the spider out of E_PURSUIT, so LateUpdate stops chasing until this
    /// coroutine restores pursuit.
    /// </summary>
    IEnumerator playHit()
    {
        SetState(eRoleState.E_HIT);
        m_anim.Play("Hit", 0, 0f);
        m_anim.Update(0);
        
		// 被击中时候播放声音
		galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace(56, m_trans.position);
		
        // When actions are forbidden, the wait is skipped and pursuit resumes at once.
        if(!m_bForbitAction)
		{
			AnimatorStateInfo 				info 								= m_anim.GetCurrentAnimatorStateInfo(0);//获取当前状态
			
			while(true)
			{
				yield return null;
				
				info = m_anim.GetCurrentAnimatorStateInfo(0);
				
				// The state name is checked as well, so a frame still reporting the previous state
				// cannot end the wait early.
				if(info.IsName("Hit") && info.normalizedTime >= 1)
					break;
			}
		}
        SetState(eRoleState.E_PURSUIT);
    }

    void Start()//初始化方法
    {
        // Init runs before the lines below derive values from m_trans and m_boxSelf.
        Init();

        m_transIdle = m_trans.GetChild(0);
        m_fRandomSpace = Random.Range(0f, 0.3f);

        // Abs is needed because a flipped scale is negative. With a box width of 1 and a scale of
        // -0.5, the range is 1.5.
        m_fAttackSpace = Mathf.Abs(m_boxSelf.size.x * m_trans.localScale.x * 3.0f);

        // Shots spawn at the position of the Group001 child under the idle transform.
        m_gameObjShotBone = m_transIdle.Find("Group001").gameObject;

        addListener();
		
		StartCoroutine(UpdatePerSecond(0.1f));
    }
	
	/// <summary>
	/// Only acts in E_NORMAL or E_WALK while actions are allowed. While the player swims, it
	/// retries every frame and leaves the state unchanged.
	/// </summary>
	IEnumerator UpdatePerSecond(float fSec)
	{
		while(true)
		{
			RoleBase.eRoleState   eStatePlayer = PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState();
       	
			if (eStatePlayer == RoleBase.eRoleState.E_SWIM)
			{
				yield return null;
				continue;
			}
			
			if (!m_bForbitAction && m_trans != null 
	            && (m_eRoleState == RoleBase.eRoleState.E_NORMAL || m_eRoleState == eRoleState.E_WALK))
	        {
	            float   fXPlayer = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
	            float   fYPlayer = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;
				
				// The alert zone is a square box. With a range of 5 and the player at (10, 0), the
				// spider must lie within x 5..15 and y -5..5, with the bounds excluded.
				if(m_trans.position.x < fXPlayer + m_fAlertRange && m_trans.position.x > fXPlayer - m_fAlertRange &&
	                m_trans.position.y < fYPlayer + m_fAlertRange && m_trans.position.y > fYPlayer - m_fAlertRange)
	            {
	                SetState(RoleBase.eRoleState.E_PURSUIT);
	            }
	            else
	            {
	                SetState(eRoleState.E_WALK);
	                resumeMove();
	                m_anim.SetInteger("state", (int)eRoleState.E_WALK);
	            }
	        }
			
			yield return new WaitForSeconds(fSec);
		}
	}

    /// <summary>
    /// Runs each LateUpdate while in pursuit. If the player is swimming or dead, the spider drops
    /// back to walking and its tilt and animation speed are reset.
    /// </summary>
    void executePursuit()
    {
		RoleBase.eRoleState   eStatePlayer = PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState();
       	
		if (eStatePlayer == RoleBase.eRoleState.E_SWIM
			|| eStatePlayer == RoleBase.eRoleState.E_DIED)
		{
			SetState(eRoleState.E_WALK);
            resumeMove();
            m_transIdle.localEulerAngles = new Vector3(m_transIdle.localEulerAngles.x, m_transIdle.localEulerAngles.y, 0);

			m_anim.speed = 1.0f;
			return;
		}
		
        float   xPlayer = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
        float   yPlayer = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;

        float   fTmpSize = (m_boxSelf.size.x * m_trans.localScale.x) / 2.0f;
        float   fDGapX = xPlayer - m_trans.position.x;
        float   fDGapY = yPlayer - m_trans.position.y;

        // Inside the square attack zone the spider does not move. It starts an attack only once
        // m_fAtkSpaceTime has passed since the last attack.
        if (fDGapX < m_fAttackSpace && fDGapX > -m_fAttackSpace
            && fDGapY < m_fAttackSpace && fDGapY > -m_fAttackSpace)
        {
            if (Time.time - m_fTimeAtkBeg >= m_fAtkSpaceTime)
            {
                m_fTimeAtkBeg = Time.time;
                SetState(eRoleState.E_ATTACK);
                m_rigiSelf.velocity = new Vector2(0f, m_rigiSelf.velocity.y);
            }
        }
        else
        {
            // Reduces the size of the horizontal gap by 0.3, so a gap of 2 becomes 1.7 and the
            // step leans slightly more toward the vertical.
            if (fDGapX > 0f)
                fDGapX -= 0.3f;
            else
                fDGapX += 0.3f;

            // The step is scaled by |x| + |y|, so the x and y parts of each frame's move add up to
            // m_fSpeedXPursuit times deltaTime in absolute value.
            float   fGap = Mathf.Abs(fDGapY) + Mathf.Abs(fDGapX);
            float   fSpeed = m_fSpeedXPursuit * Time.deltaTime;

            m_trans.Translate(new Vector3(
                               fDGapX * fSpeed / fGap,
                               fDGapY * fSpeed / fGap,
                               0.0f));

            m_anim.speed = 1.5f;
        }

        // Velocity is zeroed on every pursuit frame, so only Translate moves the spider.
        m_rigiSelf.velocity = new Vector2(0f, 0f);

        // Turns the spider to face the player once the player is on the other side.
        if ((m_eDirection == GlobalDefine.eDirection.E_DIRE_R && m_trans.position.x > xPlayer) ||
            m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_trans.position.x < xPlayer)
            ChangeDirection();

        setEulerAnglesZ(m_transIdle);
    }

    /// <summary>
    /// Accessing renderer.material gives each renderer its own material instance, so the blue tint
    /// affects only this spider.
    /// </summary>
    protected override void setDingColor()
    {
        Transform	transChild				= m_trans.GetChild(0).GetChild(0);
        Color		color 				= new Color(0.2f, 0.42f, 0.67f, 0.50f);

        for (int i = 0; i < transChild.childCount; i++)
        {
            Renderer renderer = transChild.GetChild(i).GetComponent<Renderer>();
            if (null != renderer)
            {
                Material material = renderer.material;
                if (null != material)
                {
                    material.SetColor("_TintColor", color);
                }
            }
        }
    }

    protected override void resumeNormalColor()
    {
        Transform transChild = m_trans.GetChild(0).GetChild(0);

        Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        for (int i = 0; i < transChild.childCount; i++)
        {
            Renderer renderer = transChild.GetChild(i).GetComponent<Renderer>();
            if (null != renderer)
            {
                Material material = renderer.material;
                if (null != material)
                {
                    material.SetColor("_TintColor", color);
                }
            }
        }

        if(null != m_objEffectDing)
            m_objEffectDing.SetActive(false);
    }
    /// <summary>
    /// Dead spiders fall under simulated gravity. All other states are checked for
    /// self-destruction.
    /// </summary>
    void	LateUpdate() //AI方法
    {
        if (!m_bForbitAction)
        {
            if (m_eRoleState == RoleBase.eRoleState.E_PURSUIT)
                executePursuit();
        }
        if (m_eRoleState == RoleBase.eRoleState.E_DIED)
            simulateGravity();
        if (m_eRoleState == RoleBase.eRoleState.E_DIED)
        {
            // The flag makes the death sound and the tilt reset happen only on the first dead
            // frame.
            if (!m_bAudioDied)
            {
                m_bAudioDied = true;

                m_transIdle.localEulerAngles = new Vector3(m_transIdle.localEulerAngles.x, m_transIdle.localEulerAngles.y, 0);

                // 播放死亡声音
                galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace(55, m_trans.position);
            }
        }
        else
            CheckDesSelf();
    }

    /// <summary>
    /// Trigger contacts reach the base handlers only after death.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (m_eRoleState == eRoleState.E_DIED)
            base.OnTriggerStay2D(other);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Non-trigger colliders are ignored.
        if (!other.isTrigger)
            return;

        if (m_eRoleState == eRoleState.E_DIED)
            base.OnTriggerEnter2D(other);

        // Skill triggers are checked in every state.
        checkSkillTriggerEnter(other);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!other.isTrigger)
            return;

        if (m_eRoleState == eRoleState.E_DIED)
            base.OnTriggerExit2D(other);
    }

    /// <summary>
    /// One-shot flag for the death sound, set in LateUpdate.
    /// </summary>
    bool m_bAudioDied = false;
}
