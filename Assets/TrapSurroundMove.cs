/*
 * Terrain piece that orbits the point where it was placed. Start records that point as the centre
 * and moves the piece m_fRadius along +x, since Cos(0) is 1 and Sin(0) is 0. Update then turns it
 * around the centre about z by m_fSurSpeed × deltaTime degrees, so the default 0.01 gives 0.01
 * degrees per second.
 */
using UnityEngine;

/// <summary>
/// 环绕移动地形
/// </summary>
public class TrapSurroundMove : TerrBase{    
    
    // 半径
    public float m_fRadius = 1.0f;
    // 环绕速度，1秒绕1度为单位
    public float m_fSurSpeed = 0.01f;  

    private Vector3 m_v3CenterPos;

    private Transform m_trans;

    void Start ()
    {
        m_trans = transform;        
        m_v3CenterPos = m_trans.position;

        float fCosValue = m_fRadius * Mathf.Cos(0);
        float fSinValue = m_fRadius * Mathf.Sin(0);
        m_trans.position = new Vector3(m_v3CenterPos.x + fCosValue, m_v3CenterPos.y + fSinValue, m_trans.position.z);
    }
	
    void Update ()
    {
        m_trans.RotateAround(m_v3CenterPos, new Vector3(0.0f, 0.0f, 1.0f), m_fSurSpeed * Time.deltaTime);
    }
}
