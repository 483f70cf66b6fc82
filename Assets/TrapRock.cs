/*
 * Implements a rock that plays its "In" animation and, once that clip has played through, falls
 * under gravity applied by hand. Its child visual spins every frame. On touching a landing terrain
 * type it stops, switches to "Idle" and plays a hit sound. It is removed when it travels a camera
 * width or height away from the camera. Create sets the position, attack, hurt type and gravity,
 * and starts the rock at rest.
 */
using UnityEngine;

public class TrapRock : MonoBehaviour {

    private Transform m_trans;  
    private Transform m_transIdle;
    private Rigidbody2D m_rigi;
    private Animator m_anim;

    public GlobalDefine.eHurtType m_eHurtType = GlobalDefine.eHurtType.E_HP;
    public int m_nAttack = 1;
    public float m_fGravity = 40.0f;
    /// <summary>
    /// Once true, gravity is never applied again; only a landing contact sets it.
    /// </summary>
    private bool m_bLanded = false;

    /// <summary>
    /// Read from the PlayerDataMgr singleton when the component is constructed.
    /// </summary>
    private Vector2 m_v2DestroyRange = new Vector2(PlayerDataMgr.GetInstance().CameraWidth, PlayerDataMgr.GetInstance().CameraHeight);

    public void Create(Vector3 v3Pos, int nAttack, float fGravity, GlobalDefine.eHurtType eType = GlobalDefine.eHurtType.E_HP)
    {
        if (m_trans == null) m_trans = transform;        
        if (m_rigi == null) m_rigi = GetComponent<Rigidbody2D>();

        m_trans.position = v3Pos;
        m_nAttack = nAttack;
        m_eHurtType = eType;        
        // Starting at rest means the fall comes only from the gravity that Update adds.
        m_rigi.velocity = new Vector2(0.0f, 0.0f);

        m_fGravity = fGravity;
    }

	// Use this for initialization
	void Start ()
    {
        m_trans = transform;
        m_transIdle = m_trans.GetChild(0);
        m_rigi = GetComponent<Rigidbody2D>();
        m_anim = m_transIdle.GetComponent<Animator>();
        m_anim.Play("In");
        // Updating with zero time applies the "In" pose at once instead of on the next frame.
        m_anim.Update(0.0f);
    }

    // Update is called once per frame
    void Update()
    {
        // 销毁控制
        if ((m_rigi.velocity.x < 0 && m_trans.position.x < Camera.main.transform.position.x - m_v2DestroyRange.x)
            || (m_rigi.velocity.x > 0 && m_trans.position.x > Camera.main.transform.position.x + m_v2DestroyRange.x)
            || (m_rigi.velocity.y < 0 && m_trans.position.y < Camera.main.transform.position.y - m_v2DestroyRange.y)
            || (m_rigi.velocity.y > 0 && m_trans.position.y > Camera.main.transform.position.y + m_v2DestroyRange.y)
            )
        {
            Destroy(gameObject);
            // Returning skips the gravity and spin below, since Destroy takes effect only at the
            // end of the frame.
            return;
        }

        // The rock starts falling only after the current animation has played through once, and
        // stops for good once it has landed.
        if (!m_bLanded && m_anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f)
        {
            // 拉力公式 V = V0 + t at = V0 - t * m_fGravity
            float fAddValue = m_rigi.velocity.y - Time.deltaTime * m_fGravity;
            m_rigi.velocity = new Vector2(m_rigi.velocity.x, fAddValue);
        }
        // Fixed 10 degrees per frame, not scaled by deltaTime, so the spin rate follows frame rate
        // (600 degrees a second at 60 fps), and it continues after landing.
        m_transIdle.localEulerAngles += new Vector3(0.0f, 0.0f, 10.0f);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // 撞墙停顿
        TerrBase terr = other.gameObject.GetComponent<TerrBase>();
        if(terr != null)
        {
            switch(terr.TerrType)
            {
                // Any of these terrain types ends the fall: velocity is cleared and m_bLanded
                // stops gravity.
                case TerrBase.eTerrType.E_TERR_GROUND:
                case TerrBase.eTerrType.E_TERR_STEP:                    
                case TerrBase.eTerrType.E_TERR_BROKEN_STEP:
                case TerrBase.eTerrType.E_TERR_PENDULUM:
                case TerrBase.eTerrType.E_TERR_ROTATION:
                case TerrBase.eTerrType.E_TERR_MOVE:
                case TerrBase.eTerrType.E_TERR_SHIP:
                    m_rigi.velocity = new Vector2(0.0f, 0.0f);
                    m_bLanded = true;
                    // Restarting at time 0 is harmless because m_bLanded already blocks the fall.
                    m_anim.Play("Idle", 0, 0.0f);
                    m_anim.Update(0.0f);

                    galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace((int)AudioTableDefine.E_AUDIOEFFECT.HITBOX, m_trans.position);

                    break;

                // 梯子
                case TerrBase.eTerrType.E_TERR_STAIR:
                    {
                    }
                    // Stairs, and terrain types not listed, leave the rock falling through.
                    break;
            }
        }
    }
}
