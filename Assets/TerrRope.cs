/*
 * Carries a followed rigidbody with this object; each LateUpdate shifts the body by how far this
 * transform moved since the last frame or since FollowMove reset the baseline, then resets it.
 */
using UnityEngine;

public class TerrRope : TerrBase {
	
	private Rigidbody2D m_rigiFollow = null;
    private Vector2 m_v2PosLast;

    private Transform m_trans;

    // Use this for initialization
    void Start () {
        m_trans = transform;
	}

    // Update is called once per frame
    void LateUpdate () 
	{
		
		if(m_rigiFollow != null)
		{
			float fx = m_trans.position.x - m_v2PosLast.x;
			float fy = m_trans.position.y - m_v2PosLast.y;
			
			if(m_rigiFollow)
				m_rigiFollow.position = new Vector3(m_rigiFollow.position.x + fx, m_rigiFollow.position.y + fy);
				
			m_v2PosLast = m_trans.position;
		}
		
	}
	
	public void FollowMove(Rigidbody2D rigi)
	{
        m_rigiFollow = rigi;
        m_v2PosLast = m_trans.position;
	}
}
