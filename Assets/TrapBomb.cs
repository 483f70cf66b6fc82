/*
 * Implements a bomb that falls under gravity applied by hand each frame and explodes on touching
 * ground terrain or the terrain the player currently stands on. It is destroyed 0.3 seconds after
 * exploding, or when it travels away from the camera beyond 0.7 of the camera size. Create sets
 * the position and gravity, and Start caches the child objects and the removal range. The bomb
 * listens to PlayerController's static pause and resume events to freeze and restore its velocity.
 */
using UnityEngine;
using System.Collections;

public class TrapBomb : MonoBehaviour 
{
    private Camera m_cameraMain;   
    private Transform m_trans;
    private Rigidbody2D m_rigi;
    private float m_fGravityValue;
    /// <summary>
    /// Distance from the camera centre beyond which a bomb moving farther away is removed.
    /// </summary>
    private Vector2 m_v2DestroyRange;
     
    private GameObject m_objBombEffect;
    private GameObject m_objBombRes;
    /// <summary>
    /// Velocity saved at pause and restored at resume.
    /// </summary>
    private Vector2 m_v2VelocityBK;
    private bool m_bPauseIng = false;

    public int m_nAttack = 1;

    public void Create(Vector3 v3Pos, float fGravityValue)
    {
        // Create may run before Start, so components are fetched here if not yet cached.
        if (m_trans == null) m_trans = transform;
        if (m_rigi == null) m_rigi = GetComponent<Rigidbody2D>();

        m_trans.position = v3Pos;

        // Subtracted from vertical velocity every frame, so a positive value pulls the bomb down.
        m_fGravityValue = fGravityValue;
    }

	void Start ()
    {
        m_trans = transform;
        m_rigi = GetComponent<Rigidbody2D>();

        m_objBombRes = m_trans.Find("Plane01").gameObject;
        m_objBombEffect = m_trans.Find("E_baozha").gameObject;

        m_cameraMain = Camera.main;
        // For example, CameraWidth 20 gives a removal distance of 14 units to the left or right of
        // the camera centre.
        m_v2DestroyRange = new Vector2(PlayerDataMgr.GetInstance().CameraWidth * 0.7f, PlayerDataMgr.GetInstance().CameraHeight * 0.7f);

        // The events are static, so OnDestroy removes these handlers and the events no longer call
        // into a destroyed bomb.
        PlayerController.OnNotifyMonsterPause += new PlayerController.NotifyMonsterPauseHandler(OnNotifyMonsterPause);
        PlayerController.OnNotifyMonsterResume += new PlayerController.NotifyMonsterResumeHandler(OnNotifyMonsterResume);
    }

    void OnDestroy()
    {
        PlayerController.OnNotifyMonsterPause -= new PlayerController.NotifyMonsterPauseHandler(OnNotifyMonsterPause);
        PlayerController.OnNotifyMonsterResume -= new PlayerController.NotifyMonsterResumeHandler(OnNotifyMonsterResume);
    }

    private void OnNotifyMonsterPause()
    {
        // A zero velocity is not stored, so a second pause cannot overwrite the saved velocity
        // with zero; gravity stays off until the resume.
        if (m_rigi.velocity.x != 0 || m_rigi.velocity.y != 0)
        {
            m_v2VelocityBK = m_rigi.velocity;
            m_rigi.velocity = new Vector2(0.0f, 0.0f);
        }
        m_bPauseIng = true;
    }

    private void OnNotifyMonsterResume(int nValue)
    {
        m_rigi.velocity = m_v2VelocityBK;
        m_bPauseIng = false;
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
            // Only travel away from the camera counts; after an explosion the velocity is zero, so
            // the coroutine does the removal.
            Destroy(gameObject);
        }
        else
            simulateGravity();
    }

    void simulateGravity()
    {
        // Gravity stops once the bomb has exploded, because the intact model is hidden then,
        // and while paused.
        if (m_objBombRes.activeSelf && !m_bPauseIng)
        {
            // 拉力公式 V = V0 - t * g
            float fAddValue = m_rigi.velocity.y - Time.deltaTime * m_fGravityValue;
            m_rigi.velocity = new Vector2(m_rigi.velocity.x, fAddValue);
        }
    }

    IEnumerator delayDestroy()
    {
        yield return new WaitForSeconds(0.3f);
        Destroy(gameObject);
    }

    public void TriggerBomb()
    {
        // An active intact model marks an unexploded bomb, so triggering again does nothing.
        if (m_objBombRes.activeSelf)
        {
            m_objBombEffect.SetActive(true);
            m_objBombRes.SetActive(false);
            m_rigi.velocity = new Vector2(0.0f, 0.0f);
            // The trigger collider grows to 2 by 2 units for the 0.3 seconds before removal.
            GetComponent<BoxCollider2D>().size = new Vector2(2.0f, 2.0f);

            // Started by name, so the coroutine method must keep the name delayDestroy.
            StartCoroutine("delayDestroy");

            galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace((int)AudioTableDefine.E_AUDIOEFFECT.HITBOMB, m_trans.position);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // 主角碰撞
        if (m_objBombRes.activeSelf) // 炸弹没爆炸时
        {
            TerrBase terr = other.GetComponent<TerrBase>();
            // Explodes on ground-type terrain, or on whatever collider the player's controller
            // reports as its current standing terrain.
            if((terr != null && terr.TerrType == TerrBase.eTerrType.E_TERR_GROUND) 
                || PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().IsCurStandTerr(other))
            {
                TriggerBomb();
            }
        }    
    }
}
