/*
 * Drives a tank monster that rolls horizontally toward its facing side from the moment Start puts
 * it in pursuit. Update sets the rolling velocity each frame unless actions are forbidden, applies
 * gravity every frame, and turns off the Weapon child's MonsterAttackCheck after death. That
 * weapon carries the tank's attack value, copied in Start. When hit, the tank blinks if actions
 * are allowed; otherwise it passes through E_HIT and back to pursuit.
 */
using UnityEngine;
using System.Collections;

public class TankController : MonsterBase {

    private float m_fRandomSpace;
    private MonsterAttackCheck m_mac;

    /// <summary>
    /// Uses the same left-facing flip as the spider but sets no state; Start switches the tank to
    /// pursuit.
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
    }

    void Start()//初始化方法
    {
        Init();
        m_fRandomSpace = Random.Range(0f, 0.3f);

        addListener();

        SetState(eRoleState.E_PURSUIT);

        // A child named Weapon with a MonsterAttackCheck must exist.
        m_mac = m_trans.Find("Weapon").GetComponent<MonsterAttackCheck>();
        m_mac.m_nAttack = m_nAttack;
    }

    void OnDestroy()//清除方法
    {
        removeListener();
    }

    /// <summary>
    /// When actions are forbidden, playHit sets E_HIT and then E_PURSUIT straight away, with no
    /// animation.
    /// </summary>
    protected override IEnumerator playHitEffect()//闪烁实现效果
    {
		
		if(!m_bForbitAction)
		{
				float   fStartTime = Time.time;

				bool    bSwitch = false;
			
				Transform   transChild = m_trans.GetChild(0);
			
				while (Time.time - fStartTime < GlobalDefine.F_HIT_TIME)
				{
					setChildActive(transChild, bSwitch);

					bSwitch = !bSwitch;

					yield return new WaitForSeconds(GlobalDefine.F_HIT_TIME_SPLIT);
				}
			
				setChildActive(transChild, true);
		}
		else
		{
			StartCoroutine(playHit());
		}
    }

    IEnumerator playHit()
    {
        SetState(eRoleState.E_HIT);
        SetState(eRoleState.E_PURSUIT);
        yield return null;
    }
    /// <summary>
    /// Velocity is set only when it differs from the pursuit speed for the current direction;
    /// otherwise the method returns early, so the sound plays only when the velocity is reset.
    /// </summary>
    void executePursuit()
    {
        float   xPlayer = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
        float   yPlayer = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y;

        float   fTmpSize = (m_boxSelf.size.x * m_trans.localScale.x) / 2.0f;
        // 移动
        if (m_eDirection == GlobalDefine.eDirection.E_DIRE_L && m_rigiSelf.velocity.x != -m_fSpeedXPursuit)
            m_rigiSelf.velocity = new Vector2(-m_fSpeedXPursuit, 0f);
        else if (m_eDirection == GlobalDefine.eDirection.E_DIRE_R && m_rigiSelf.velocity.x != m_fSpeedXPursuit)
            m_rigiSelf.velocity = new Vector2(m_fSpeedXPursuit, 0f);
        else
            return;
		
		// 攻击声音播放, only as the tank starts rolling or rolls on after a stop
		galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace(41, m_trans.position);
    }

    /// <summary>
    /// Gravity is applied in every state, including death.
    /// </summary>
    void Update()//AI方法
    {
        if (!m_bForbitAction)
        {
            if (m_eRoleState == RoleBase.eRoleState.E_PURSUIT)
                executePursuit();            

        }
        simulateGravity();

        if ((m_eRoleState == RoleBase.eRoleState.E_DIED))
            m_mac.m_bEnable = false;
        else
            CheckDesSelf();
    }

    /// <summary>
    /// Unlike the spider, the tank forwards trigger contacts to the base class in every state.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.isTrigger)
            return;

        base.OnTriggerEnter2D(other);
        checkSkillTriggerEnter(other);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!other.isTrigger)
            return;

        base.OnTriggerExit2D(other);
    }
}
