/*
 * Implements a projectile that moves at the fixed velocity given to Create and is removed once it
 * travels a full camera width or height away from the camera. With m_bMonster true it freezes its
 * velocity and particles on pause events. With m_bMonster false it hits non-player monster roles
 * that it touches. Create subscribes to the static events and OnDestroy unsubscribes.
 */
using UnityEngine;
using galvaTra.Audio;

public class TrapDrop : MonoBehaviour
{
    private Transform m_trans;   
    private Rigidbody2D m_rigi;
    private Vector2 m_v2VelocityBK;

    /// <summary>
    /// Overwritten by the Create argument, which defaults to the same E_DIED.
    /// </summary>
    public GlobalDefine.eHurtType m_eHurtType = GlobalDefine.eHurtType.E_DIED;
    public int m_nAttack = 1;

    /// <summary>
    /// The field initializer reads the PlayerDataMgr camera size when the component is constructed;
    /// the range is the full size, not 0.7 as in TrapBomb.
    /// </summary>
    private Vector2 m_v2DestroyRange = new Vector2(PlayerDataMgr.GetInstance().CameraWidth, PlayerDataMgr.GetInstance().CameraHeight);

    public bool m_bMonster = true;

    private ParticleSystem[] m_psArr = null;

    public void Create(Vector3 v3Pos, Vector2 v2Speed, GlobalDefine.eHurtType eType = GlobalDefine.eHurtType.E_DIED)
    {
        if (m_trans == null) m_trans = transform;
        if (m_rigi == null) m_rigi = GetComponent<Rigidbody2D>();
        // Create may run before Start, so components and the particle list are cached here if
        // missing.
        if (m_psArr == null) m_psArr = GetComponentsInChildren<ParticleSystem>();        

        m_trans.position = v3Pos;
        m_eHurtType = eType;
        m_rigi.velocity = new Vector2(v2Speed.x, v2Speed.y);

        // Subscribing here rather than in Start means an object never passed to Create gets no
        // pause events.
        PlayerController.OnNotifyMonsterPause += new PlayerController.NotifyMonsterPauseHandler(OnNotifyMonsterPause);
        PlayerController.OnNotifyMonsterResume += new PlayerController.NotifyMonsterResumeHandler(OnNotifyMonsterResume);
    }

	void Start ()
    {
        m_trans = transform;
        m_rigi = GetComponent<Rigidbody2D>();
        m_psArr = GetComponentsInChildren<ParticleSystem>();
    }

    void OnDestroy()
    {
        PlayerController.OnNotifyMonsterPause -= new PlayerController.NotifyMonsterPauseHandler(OnNotifyMonsterPause);
        PlayerController.OnNotifyMonsterResume -= new PlayerController.NotifyMonsterResumeHandler(OnNotifyMonsterResume);
    }

    private void OnNotifyMonsterPause()
    {
        if (!m_bMonster) return;

        // Particles are paused only together with a nonzero velocity; an object that is already
        // still is left as is.
        if (m_rigi.velocity.x != 0 || m_rigi.velocity.y != 0)
        {
            m_v2VelocityBK = m_rigi.velocity;
            m_rigi.velocity = new Vector2(0.0f, 0.0f);
            for (int i = 0; i < m_psArr.Length; i++)
            {
                m_psArr[i].Pause();
            }
        }
    }

    private void OnNotifyMonsterResume(int nValue)
    {
        if (!m_bMonster) return;

        // Resume restores the saved velocity and plays every particle system, whether or not the
        // pause had stopped it.
        m_rigi.velocity = m_v2VelocityBK;
        for (int i = 0; i < m_psArr.Length; i++)
        {
            m_psArr[i].Play();
        }
    }

    void Update()
    {
        // 销毁控制
        if ((m_rigi.velocity.x < 0 && m_trans.position.x < Camera.main.transform.position.x - m_v2DestroyRange.x)
            || (m_rigi.velocity.x > 0 && m_trans.position.x > Camera.main.transform.position.x + m_v2DestroyRange.x)
            || (m_rigi.velocity.y < 0 && m_trans.position.y < Camera.main.transform.position.y - m_v2DestroyRange.y)
            || (m_rigi.velocity.y > 0 && m_trans.position.y > Camera.main.transform.position.y + m_v2DestroyRange.y)
            )
        {
            // Removal counts only travel away from the camera, in either axis.
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // 怪物碰撞
        if (!m_bMonster)
        {
            RoleBase role = other.GetComponent<RoleBase>();
            // Only roles outside the player camp, of monster type and with a
            // RoleColliderController, are hit; other colliders are ignored.
            if (role != null && role.CampeType != GlobalDefine.eCampType.E_CAMP_PLAYER)
            {
                if (role.RoleType == RoleBase.eRoleType.E_MONSTER)
                {
                    RoleColliderController RoleControl = role.GetComponent<RoleColliderController>();
                    if (RoleControl)
                    {
                        RoleControl.Hit(0);
                    }
                }
            }
        }        
    }
}
