/*
 * A flying enemy that patrols, switches to pursuit when the player comes near, and attacks with
 * either a ranged shot or a dash, depending on the value set through SetAIType. Start caches child
 * objects, works out the attack square's size and starts a 0.1-second polling coroutine that moves
 * the enemy between walking and pursuit. While the state is pursuit, LateUpdate runs the per-frame
 * steering. The attack and hit coroutines play an animation, drive the body and then hand control
 * back by setting the pursuit state. Trigger callbacks keep m_bInAtkRange true while the player's
 * body collider overlaps this enemy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using galvaTra.Audio;

public class BirdMenController : MonsterBase
{

    public enum eActionType
    {
        E_BIRDMEN_SKILL_1,
        E_BIRDMEN_SKILL_RANGED,
    };

    /// <summary>
    /// Set once in Start to a random value between 0 and 0.3.
    /// </summary>
    private float m_fRandomSpace = 0f;
    private eActionType m_eActionType;
    
    private Transform m_transIdle = null;
    private GameObject m_gameObjWeapon = null;
    private GameObject m_gameObjShotBone = null;

    /// <summary>
    /// Half-side of the square around this enemy used by the ranged and dash range tests and by
    /// resumeMove; Start derives it from the collider width.
    /// </summary>
    private float m_fAttackSpace = 0;


    public override void Create(Vector3 v3Pos, Vector2 v2Direction)
    {
        // Create may run before anything else has filled m_trans, so it is cached here before use.
        if(m_trans == null) m_trans = transform;
        m_trans.localPosition = v3Pos;
        // Only a rightward direction changes anything: it records E_DIRE_R and mirrors the x
        // scale. A zero or negative x leaves the current direction and scale as they are.
        if(v2Direction.x > 0)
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


     public void SetAIType(eActionType type)
    {
        m_eActionType = type;
      
    }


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


    /// <summary>
    /// Restarts horizontal patrol velocity, with zero vertical velocity, only when the player is
    /// outside the m_fAttackSpace square on at least one axis. Inside the square, or once dead, the
    /// current velocity is left untouched.
    /// </summary>
    protected override void resumeMove()
    {
        if(m_eRoleState == eRoleState.E_DIED) return;

        float fPlayerPosX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
        float fPlayerPosY = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;
        // Example: with m_fAttackSpace 3 and this enemy at (0,0), a player at (2,4) is outside on
        // y, so the body moves at m_v2Speed.x in its facing direction.
        if(m_trans.position.x + m_fAttackSpace < fPlayerPosX
            ||  m_trans.position.x - m_fAttackSpace > fPlayerPosX
            ||  m_trans.position.y + m_fAttackSpace < fPlayerPosY
            ||  m_trans.position.y - m_fAttackSpace > fPlayerPosY)     
        {
            if(m_eDirection == GlobalDefine.eDirection.E_DIRE_L) m_rigiSelf.velocity = new Vector2(-m_v2Speed.x, 0);
            else m_rigiSelf.velocity = new Vector2(m_v2Speed.x, 0);
        }
    } 




    /// <summary>
    /// Runs one attack according to m_eActionType and ends by setting the pursuit state, so
    /// executePursuit takes over again on the next LateUpdate. The ranged branch fires one shot a
    /// quarter of the way into Attack1. The dash branch charges for 0.7 seconds and then flies back
    /// for one second.
    /// </summary>
    private IEnumerator playAttack()
    {
        //这一帧的动画
        if(m_eActionType == eActionType.E_BIRDMEN_SKILL_RANGED) 
        {
            // Calling Update(0) right after Play applies the new clip in this frame instead of
            // waiting for the animator's next update.
            m_anim.Play("Attack1", 0, 0f);
            m_anim.Update(0);
            AudioController.GetInstance().PlayEffectSpace((int)eSoundEffect.E_EFFECT_BOSSBIRD_SKILL_1, m_trans.position);

            yield return null;

            AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
            // If the animator is not in Attack1 after one frame, no shot is fired and the weapon
            // stays shown; the code goes straight to the pursuit hand-off.
            if(info.IsName("Attack1"))
            {
                // Each pass reads the state before yielding, so the loop ends on the frame after
                // normalizedTime reaches 0.25.
                do
                {
                    info = m_anim.GetCurrentAnimatorStateInfo(0);
                    yield return null;
                }
                while(info.normalizedTime < 0.25f);

                // The held weapon is hidden from the moment the shot leaves the shot bone until
                // Attack1 finishes.
                m_gameObjWeapon.SetActive(false);
                Vector2 v2Dis = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position - m_gameObjShotBone.transform.position;
                // The shot flies toward the player at m_fShotSpeed at any angle; at a zero
                // distance it stays where it is made.
                Vector2 v2ShotSpeed = v2Dis.normalized * m_fShotSpeed;
                GameObject obj = CreateRangedAttack(m_gameObjShotBone.transform.position, v2ShotSpeed);

                do
                {
                    info = m_anim.GetCurrentAnimatorStateInfo(0);
                    yield return null;
                }
                while(info.normalizedTime < 1f);

                m_gameObjWeapon.SetActive(true);
            }

            //进入攻击间隔
            SetState(eRoleState.E_PURSUIT);
            m_anim.Play("Idle", 0, 0f);
            m_anim.Update(0);
            
            float fPlayerPosX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
            float fPlayerPosY = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;
            if(m_trans.position.x + m_fAttackSpace < fPlayerPosX
                ||  m_trans.position.x - m_fAttackSpace > fPlayerPosX
                ||  m_trans.position.y + m_fAttackSpace < fPlayerPosY
                ||  m_trans.position.y - m_fAttackSpace > fPlayerPosY)     
            {
                resumeMove();
            }

        }  
        else if(m_eActionType == eActionType.E_BIRDMEN_SKILL_1)
        {
            m_anim.Play("Skill", 0, 0f);
            m_anim.Update(0);

            // Zeroing velocity leaves the charge to be driven only by the Translate calls below.
            m_rigiSelf.velocity = new Vector2(0, 0);
            
            yield return null;

            float fTargetPosX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
            float fTargetPosY = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;

            // The x gap is pulled 0.3 toward zero. Both gaps are then divided by the sum of their
            // absolute values, so the two rates' magnitudes add up to 1. Example: gaps of 3.3 and
            // 1 become 3 and 1, giving rates 0.75 and 0.25.
            float fDistanceX = fTargetPosX - m_trans.position.x;
            if (fDistanceX > 0)   fDistanceX -= 0.3f;
            else fDistanceX += 0.3f;

            float fDistanceY = fTargetPosY - m_trans.position.y;
            float fDistanceAbs = Mathf.Abs(fDistanceY) + Mathf.Abs(fDistanceX);
            float fRealSpeed = 0;
            float fDisXRate = fDistanceX / fDistanceAbs;
            float fDisYRate = fDistanceY / fDistanceAbs;

            // For 0.7 seconds, each frame moves m_fSpeedXPursuit × deltaTime × 1.5 split by those
            // rates. The local-axis steps therefore total about 1.05 × m_fSpeedXPursuit units,
            // whatever the distance to the player.
            float fStartTime = Time.time;
            while(Time.time - fStartTime < 0.7f)  
            {
                fRealSpeed = m_fSpeedXPursuit * Time.deltaTime * 1.5f;
                m_trans.Translate(new Vector3(fDisXRate * fRealSpeed, fDisYRate * fRealSpeed, 0));

                m_anim.speed = 1.5f;

                // While the player's body overlaps during the dash, Hit is called with m_nAttack
                // on every such frame, and the attack cooldown timer restarts each time.
                if(m_bInAtkRange)
                {
                    m_fTimeAtkBeg = Time.time;
                    if(PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState() != eRoleState.E_DIED 
                        && !m_bForbitAction)
                        PlayerDataMgr.GetInstance().Hit(m_nAttack);
                }
                
                yield return null;
            }

            // Zeroes the z rotation of the visual child before the ReFly clip starts.
            m_transIdle.localEulerAngles = new Vector3(m_transIdle.localEulerAngles.x, m_transIdle.localEulerAngles.y, 0);
            m_anim.Play("ReFly", 0, 0f);
            m_anim.Update(0);

            // For one second after the dash, the enemy first turns to face the player, then moves
            // away from it at 2 units/s horizontally and up at 3 units/s.
            fStartTime = Time.time;
            do
            {
                yield return null;

                fTargetPosX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
                if(m_eDirection == GlobalDefine.eDirection.E_DIRE_R && m_trans.position.x > fTargetPosX
                    ||  m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_trans.position.x < fTargetPosX)
                {
                    ChangeDirection();
                }

                if(m_eDirection == GlobalDefine.eDirection.E_DIRE_R)m_rigiSelf.velocity = new Vector2(-2, 3);
                else m_rigiSelf.velocity = new Vector2(2, 3);
            }
            while(Time.time - fStartTime < 1f);

            m_rigiSelf.velocity = new Vector2(0, 0);
            

            SetState(eRoleState.E_PURSUIT);
            m_anim.Play("Idle");
            m_anim.Update(0);
            
        }
    }


    /// <summary>
    /// Starts the base hit effect as its own coroutine only when m_bForbitAction is false; this
    /// override itself ends at once.
    /// </summary>
    protected override IEnumerator playHitEffect()
    {
        if(!m_bForbitAction) StartCoroutine(base.playHitEffect());

        yield break;
    }

    /// <summary>
    /// With actions forbidden, this only plays the Hit clip and sound and returns to pursuit.
    /// Otherwise the enemy is knocked back from the player until Hit finishes, then backs off for
    /// one more second under ReFly.
    /// </summary>
    private IEnumerator playHit()
    {
        //这一帧的动画
        m_anim.Play("Hit", 0, 0f);
        m_anim.Update(0);
        SetState(eRoleState.E_HIT);
        AudioController.GetInstance().PlayEffectSpace((int)eSoundEffect.E_EFFECT_BIRD_HIT, m_trans.position);
        if(m_bForbitAction)
        {
            SetState(eRoleState.E_PURSUIT);
            yield break;
        }

        AnimatorStateInfo info;

        

        float fTargetPosX = 0;

        info = m_anim.GetCurrentAnimatorStateInfo(0);
        // The loop also keeps running while the animator has not yet entered Hit. Each frame it
        // faces the player and sets a velocity of 2 units/s away from the player and 2 units/s up.
        do
        {
            yield return null;

            info = m_anim.GetCurrentAnimatorStateInfo(0);
            fTargetPosX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
            if(m_eDirection == GlobalDefine.eDirection.E_DIRE_R && m_trans.position.x > fTargetPosX
                ||  m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_trans.position.x < fTargetPosX)
            {
                ChangeDirection();
            }

            if(m_eDirection == GlobalDefine.eDirection.E_DIRE_R)m_rigiSelf.velocity = new Vector2(-2, 2);
            else m_rigiSelf.velocity = new Vector2(2, 2);
        }
        while(!info.IsName("Hit") || info.normalizedTime < 1);

        m_transIdle.localEulerAngles = new Vector3(m_transIdle.localEulerAngles.x, m_transIdle.localEulerAngles.y, 0);
        m_anim.Play("ReFly", 0, 0f);
        m_anim.Update(0);
        float fStartTime = Time.time;
        do
        {
            yield return null;

            fTargetPosX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
            if(m_eDirection == GlobalDefine.eDirection.E_DIRE_R && m_trans.position.x > fTargetPosX
                ||  m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_trans.position.x < fTargetPosX)
            {
                ChangeDirection();
            }

            if(m_eDirection == GlobalDefine.eDirection.E_DIRE_R)m_rigiSelf.velocity = new Vector2(-2, 2);
            else m_rigiSelf.velocity = new Vector2(2, 2);
        }
        while(Time.time - fStartTime < 1f);

        m_rigiSelf.velocity = new Vector2(0, 0);

        SetState(eRoleState.E_PURSUIT);

    }

    /// <summary>
    /// Enabled by executePursuit the first time the enemy is on screen while audio is on.
    /// </summary>
    private AudioSource m_asAttackEffect = null;
    /// <summary>
    /// Every projectile made by CreateRangedAttack is added to this list.
    /// </summary>
    private List<GameObject> m_listShot = new List<GameObject>();
    /// <summary>
    /// Length of the velocity vector given to each projectile.
    /// </summary>
    private float m_fShotSpeed = 15f;
    void Start()
    {
        Init();
        m_transIdle = m_trans.GetChild(0);
        m_asAttackEffect = m_trans.GetComponent<AudioSource>();

        m_fRandomSpace = Random.Range(0f, 0.3f);
        // Both lookups dereference their result, so Start throws if the Idle/Object003 path or a
        // FindObj child is absent.
        m_gameObjWeapon = m_trans.Find("Idle/Object003").gameObject;
        m_gameObjShotBone = GetComponentInChildren<FindObj>().gameObject;
        // Example: a collider width of 0.5 at x scale -1 gives 0.5 × -1 × 6 = -3, and Abs turns it
        // into 3.
        m_fAttackSpace = Mathf.Abs(m_boxSelf.size.x * m_trans.localScale.x * 6f);
        addListener();

        StartCoroutine(UpdatePerSecond(0.1f));


  
    }


    /// <summary>
    /// Loops for as long as the coroutine runs. While the player is swimming it waits frame by
    /// frame and changes no state.
    /// </summary>
    IEnumerator UpdatePerSecond(float fSec)
    {
        while(true)
        {
            while(PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState() == eRoleState.E_SWIM) yield return null;

            if(!m_bForbitAction && m_trans)
            {
                // Only the patrol states are changed here; attack, hit, pursuit and died are left
                // to their own code.
                if(m_eRoleState == eRoleState.E_NORMAL || m_eRoleState == eRoleState.E_WALK) 
                {
                    float fX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
                    float fY = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;
                    // The alert zone is a square of half-side m_fAlertRange with strict bounds, so
                    // a player exactly on its edge counts as outside.
                    if(m_trans.position.x < fX + m_fAlertRange && m_trans.position.x > fX - m_fAlertRange 
                        && m_trans.position.y < fY + m_fAlertRange&& m_trans.position.y > fY - m_fAlertRange )
                    {
                        SetState(eRoleState.E_PURSUIT);

                    }
                    else
                    {
                        SetState(eRoleState.E_WALK);
                        resumeMove();                       
                        // The animator plays the walk as the patrol animation.
                        m_anim.SetInteger("state", (int)eRoleState.E_WALK);
                    }
                }
            }

            yield return new WaitForSeconds(fSec);
        }         
    }



    /// <summary>
    /// ObjCacheMgr holds one inactive template per prefab path. When the cache has no entry, the
    /// prefab is loaded, given a TrapDrop and cached. Every call then clones that template, so each
    /// shot is a new instance.
    /// </summary>
    private GameObject CreateRangedAttack(Vector2 v2Pos, Vector2 v2Speed)
    {
        string strPrefabName = "prefab/effect/E_demon_Attack";
        GameObject gameObj = ObjCacheMgr.GetInstance().GetObject(strPrefabName) as GameObject;
        TrapDrop drop = null;
        if(gameObj == null)
        {
            Object objPrefab = FS.Load(strPrefabName);
            gameObj = Instantiate(objPrefab) as GameObject;

            drop = gameObj.AddComponent<TrapDrop>();
            gameObj.SetActive(false);

            ObjCacheMgr.GetInstance().SetObject(strPrefabName, gameObj);
           
        }
        gameObj = Instantiate(gameObj, v2Pos, gameObj.transform.rotation) as GameObject; 
        gameObj.SetActive(true);
        drop = gameObj.GetComponent<TrapDrop>();  

        drop.m_nAttack = m_nAttack;
        // Shots are parented to this enemy's grandparent, so they do not follow or mirror this
        // enemy; this needs the enemy to have a parent.
        gameObj.transform.parent = m_trans.parent.parent;
        gameObj.transform.localPosition = new Vector3(0, 0, 0);
        gameObj.transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);

        // Example: a speed of (0, 15) gives an atan2 of 90°, so z is set to 270°.
        float fAngle = Mathf.Atan2(v2Speed.y, v2Speed.x) * Mathf.Rad2Deg;
        gameObj.transform.localEulerAngles = new Vector3(0, 0, fAngle + 180);

        m_listShot.Add(gameObj);

        // Only x and y come from the shot bone; the clone keeps its own z.
        drop.Create(new Vector3(v2Pos.x, v2Pos.y, gameObj.transform.position.z), v2Speed, GlobalDefine.eHurtType.E_HP);

       

        return gameObj;
    }





    //追击时的逻辑
    private void executePursuit()
    {
        // Per-frame pursuit step, called from LateUpdate. The audio source is enabled once the
        // enemy's screen point lies strictly inside the screen while audio is on; it is not
        // disabled here.
        if(!m_asAttackEffect.enabled)
        {
            Vector2 v2 = (Vector2)Camera.main.WorldToScreenPoint(m_trans.position);
            if(v2.x < Screen.width && v2.y < Screen.height && v2.x > 0 && v2.y > 0)
            {
                if(AudioController.GetInstance().AudioOpen) m_asAttackEffect.enabled = true;
                
                
            }
        }
  

        RoleBase.eRoleState eState = PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState();
        // When the player swims or dies, pursuit is dropped: the enemy returns to walking, its
        // tilt and animation speed reset, and it is pushed up at 5 units/s while keeping its x
        // velocity.
        if(eState == eRoleState.E_SWIM || eState == eRoleState.E_DIED)
        {
            SetState(eRoleState.E_WALK);
            resumeMove();

            
            m_transIdle.localEulerAngles = new Vector3(m_transIdle.localEulerAngles.x, m_transIdle.localEulerAngles.y, 0);
            m_anim.speed = 1;
            m_rigiSelf.velocity = new Vector2(m_rigiSelf.velocity.x, 5f);
        }
        else
        {
            //停下来，朝目标方向攻击
            float fPlayerPosX = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
            float fPlayerPosY = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;

            float fDisPerBox = m_boxSelf.size.x * m_trans.localScale.x / 2f;

            bool bIn = false;
            // Both enum values take this branch, so the collider-based test in the else branch
            // applies only to any other value.
            if(m_eActionType == eActionType.E_BIRDMEN_SKILL_RANGED || m_eActionType == eActionType.E_BIRDMEN_SKILL_1)
            {
                // Inside the m_fAttackSpace square, an attack starts once m_fAtkSpaceTime has
                // passed since m_fTimeAtkBeg; the timer then restarts and horizontal motion stops.
                // Being in the square also sets bIn, which blocks the chase below even during the
                // cooldown.
                if(m_trans.position.x + m_fAttackSpace > fPlayerPosX 
                    && m_trans.position.x - m_fAttackSpace < fPlayerPosX
                    && m_trans.position.y + m_fAttackSpace > fPlayerPosY
                    && m_trans.position.y - m_fAttackSpace < fPlayerPosY)     
                {
                    bIn = true;
                    if(Time.time - m_fTimeAtkBeg >= m_fAtkSpaceTime)
                    {
                        m_fTimeAtkBeg = Time.time;
                        SetState(eRoleState.E_ATTACK);
                        m_rigiSelf.velocity = new Vector2(0, m_rigiSelf.velocity.y);
                    }
           
                }

        
            }
            else
            {
                if(m_bInAtkRange && Time.time - m_fTimeAtkBeg >= m_fAtkSpaceTime && m_bInAtkRange && m_eRoleState != eRoleState.E_HIT) SetState(eRoleState.E_ATTACK);
            }

            //转向
            if(m_eDirection == GlobalDefine.eDirection.E_DIRE_R && m_trans.position.x > fPlayerPosX || m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_trans.position.x < fPlayerPosX)
            {
                ChangeDirection();


            }

            //碰撞体没打到，则追击
            if(!m_bInAtkRange && !bIn)
            {
                m_rigiSelf.velocity = new Vector2(0, 0);

                float fDistanceX = fPlayerPosX - m_trans.position.x;
                if (fDistanceX > 0)   fDistanceX -= 0.3f;
                else fDistanceX += 0.3f;

                float fDistanceY = fPlayerPosY- m_trans.position.y;
                float fDistanceAbs = Mathf.Abs(fDistanceY) + Mathf.Abs(fDistanceX);

                float fRealSpeed = m_fSpeedXPursuit * Time.deltaTime;
                m_trans.Translate(new Vector3(fDistanceX * fRealSpeed / fDistanceAbs, fDistanceY * fRealSpeed / fDistanceAbs, 0));

                m_anim.speed = 1.5f;
            }
            
            setEulerAnglesZ(m_transIdle);
        }

    }


    void LateUpdate()
    {


         //控制移动
        if(!m_bForbitAction)
        {           
            if(m_eRoleState == eRoleState.E_PURSUIT)
            {
                //飞行怪
                executePursuit();
            }
        }


        // After death, every frame clears the tilt and applies simulateGravity. The death sound
        // and stopping playAttack happen once, guarded by m_bDiedAudio; living enemies go through
        // CheckDesSelf instead.
        if(m_eRoleState == eRoleState.E_DIED) 
        {
           m_transIdle.localEulerAngles = new Vector3(m_transIdle.localEulerAngles.x, m_transIdle.localEulerAngles.y, 0);
           simulateGravity();
           if(!m_bDiedAudio)
           {
                m_bDiedAudio = true;
                AudioController.GetInstance().PlayEffectSpace((int)eSoundEffect.E_EFFECT_BIRD_DIE, m_trans.position);
                // Stopping by name string affects only a coroutine that was started with that same
                // name string.
                StopCoroutine("playAttack");
           }
        }
        else CheckDesSelf();
        


      
    }


    void OnTriggerStay2D(Collider2D other)
    {
        if(m_eRoleState == eRoleState.E_DIED) base.OnTriggerStay2D(other);
    }


    bool m_bDiedAudio = false;
    /// <summary>
    /// Non-trigger colliders are ignored, and skill checks run in every state. The overlap flag is
    /// set only for a collider named GlobalDefine.PLAYER_BODY that is a direct child of the player
    /// object.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if(!other.isTrigger) return;

        if(m_eRoleState == eRoleState.E_DIED) base.OnTriggerEnter2D(other);

        checkSkillTriggerEnter(other);



        if(other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform)
        {
            if(other.name == GlobalDefine.PLAYER_BODY) m_bInAtkRange = true;
        }
    }

    /// <summary>
    /// Mirrors OnTriggerEnter2D, clearing m_bInAtkRange when that player body collider leaves.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {
        if(!other.isTrigger) return;

        if(m_eRoleState == eRoleState.E_DIED) base.OnTriggerExit2D(other);
        if(other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform)
        {
            if(other.name == GlobalDefine.PLAYER_BODY) m_bInAtkRange = false;
        }
    }   
}
