/*
 * Interpolates the camera's move range between m_fLeftY and m_fRightY by the player's horizontal
 * position across this box and passes it to CameraController.ResetCameraMoveRange each frame the
 * player stays inside. On exit it snaps to the value for the side the player left by. A disabled
 * component ignores these events.
 */
using UnityEngine;

public class TerrTriggerCameraMove : TerrBase
{
    public float m_fLeftY;
    public float m_fRightY;
    private Transform m_trans;
    // 对目标
    private BoxCollider2D m_boxSelf;
    private float m_fHalfBoxWidth;
    private float m_fBoxWidth;

    // 插值
    private float m_fSpace;
    private float m_fMinY;
    private float m_fMaxY;

    // 相机控制器
    CameraController m_cameraController;

    void Start()
    {
        m_trans = transform;
        m_boxSelf = GetComponent<BoxCollider2D>();
        m_fBoxWidth = m_boxSelf.size.x;
        m_fHalfBoxWidth = m_fBoxWidth * 0.5f;
        // 插值计算
        m_fSpace = m_fRightY - m_fLeftY;
        if (m_fSpace > 0)
        {
            m_fMinY = m_fLeftY;
            m_fMaxY = m_fRightY;
        }
        else
        {
            m_fMinY = m_fRightY;
            m_fMaxY = m_fLeftY;
        }

        m_cameraController = Camera.main.GetComponent<CameraController>();
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!enabled ) return;
        if (!(other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform && other.isTrigger))
            return;
		//1. 目标超出窗口时，重置为最大
        float fRange = m_fLeftY;
        // Leaving exactly at the centre X counts as the left side.
        if (other.transform.position.x > m_trans.position.x)
            fRange = m_fRightY;
        m_cameraController.ResetCameraMoveRange(fRange);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!enabled)
        {
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (!enabled) return;

        if (!(other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform && other.isTrigger ))
            return;

		//2. 目标处于窗口做线性增强，抵达时调整最大
        float fValue = other.transform.position.x - m_trans.position.x;
        // Distance from the box's left edge.
        float fLength = m_fHalfBoxWidth + fValue;
        // E.g. width 10, left 2, right 6, player 1 right of centre: fLength 6, range 6 * 4 / 10 +
        // 2 = 4.4.
        float fRange = fLength * m_fSpace / m_fBoxWidth + m_fLeftY;
        // Clamped so a collider overhanging the edges cannot push the range past either end value.
        fRange = fRange > m_fMaxY ? m_fMaxY  : fRange;
        fRange = fRange < m_fMinY ? m_fMinY : fRange;

        m_cameraController.ResetCameraMoveRange(fRange);
    }
}
