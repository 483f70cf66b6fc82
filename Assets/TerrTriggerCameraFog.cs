/*
 * Sends a fog intensity to OnNotifyCameraParam listeners based on how far the player's trigger
 * collider is below the top of this box, and on exit sends the maximum if the player left below
 * the box centre, otherwise 0.
 */
using UnityEngine;

public class TerrTriggerCameraFog : TerrBase
{
    public delegate void NotifyCameraParamHandler(float fValue);

    private Transform m_trans;
    // 对目标
    private BoxCollider2D m_boxSelf;
    /// <summary>
    /// Cached in Start from the collider size; later resizing is not picked up.
    /// </summary>
    private float m_fHalfBoxHeight;
    private float m_fBoxHeight;

    private float m_fMaxIntensity = GlobalDefine.F_FOG_SIZE;

    static public event NotifyCameraParamHandler OnNotifyCameraParam;         // 相机参数通知

    void Start()
    {
        m_trans = transform;
        m_boxSelf = GetComponent<BoxCollider2D>();
        m_fBoxHeight = m_boxSelf.size.y;
        m_fHalfBoxHeight = m_fBoxHeight * 0.5f;
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!(other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform && other.isTrigger))
            return;
		//1. 目标超出窗口时，重置为最大
        float fValue = 0;
        if (other.transform.position.y < m_trans.position.y)
            fValue = m_fMaxIntensity;
        if (OnNotifyCameraParam != null)
            OnNotifyCameraParam(fValue);
    }
    void OnTriggerStay2D(Collider2D other)
    {
        if (!(other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform && other.isTrigger))
            return;

		//2. 目标处于窗口做线性增强，抵达时调整最大

        float fValue = other.transform.position.y - m_trans.position.y;
        // Distance below the top edge: with height 4 and the player 1 below centre, fValue is -1,
        // fLength 3, and progress is 3/4 of the maximum.
        float fLength = m_fHalfBoxHeight - fValue;
        
        float fProgress = fLength * m_fMaxIntensity / m_fBoxHeight;
        // Only the upper bound is clamped; a position above the top edge would give a negative
        // value.
        fProgress = fProgress > GlobalDefine.F_FOG_SIZE ? GlobalDefine.F_FOG_SIZE : fProgress;
       

        if (OnNotifyCameraParam != null)
            OnNotifyCameraParam(fProgress);
    }
}
