/*
 * Each frame, shifts the Rigidbody2D passed to FollowMove by a speed in units per second unless
 * PlayerDataMgr forbids movement; at -3 and 60 fps that is 0.05 left per frame.
 */
using UnityEngine;

public class TerrFlow : TerrBase {

    public float m_fSpeedX = -3;

    public float m_fSpeedY = 0;


    
    private Rigidbody2D m_rigiFollow = null;

    
    private Transform m_trans;

	void Start()
	{
        m_trans = this.transform;
	}

	void Update()
	{
		if (m_rigiFollow!=null && !PlayerDataMgr.GetInstance().ForbitMove)
		{
			float fX = m_rigiFollow.position.x + m_fSpeedX * Time.deltaTime;
			float fY = m_rigiFollow.position.y + m_fSpeedY * Time.deltaTime;
			if(m_rigiFollow)
				m_rigiFollow.position = new Vector2(fX,fY);

		}
	}

	public void FollowMove(Rigidbody2D rigi)
	{
		m_rigiFollow = rigi;
	}
}
