/*
 * Controls a ship platform that carries a body. FollowMove stores the carried body, and on its
 * first call only it starts the ship at m_fSpeedX when m_bMoveSelf is set. Each LateUpdate, while
 * a body is carried and gravity is not forbidden, it adds m_fSpeedX to that body's velocity and
 * records the player position. The ship's own speed depends on its x distance from the camera: a
 * stopped ship restarts within one camera width, and a moving ship stops beyond two. That distance
 * also decides which ship tip is shown.
 */
using UnityEngine;
using selneRo.Script.Battle;

public class TerrShip : TerrBase {
	
	public float m_fSpeedX = 0;
	public bool m_bMoveSelf = true;
	
	private Transform m_trans;
	
	private Rigidbody2D m_rigiFollow = null;
    private Vector2 m_v2PosLast;
	private bool m_bFirstStart = true;
    private Rigidbody2D m_rigiSelf;

    private Vector3 m_v3PosDefault;
	// Use this for initialization
	void Start () 
	{
        m_trans = transform;
        m_v3PosDefault = m_trans.position;
        m_rigiSelf = GetComponent<Rigidbody2D>();
		
		TerrType = eTerrType.E_TERR_SHIP;
	}

	void OnDestroy()
	{
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		
        if(m_rigiFollow != null && !PlayerDataMgr.GetInstance().ForbitGravity)
		{
			float fx = m_trans.position.x - m_v2PosLast.x;
            // The addition is repeated on every frame the body is carried, not set once.
            m_rigiFollow.velocity += new Vector2(m_fSpeedX, 0);

            m_v2PosLast = m_trans.position;

            PlayerDataMgr.GetInstance().Record(PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position,
                RoleBase.eRoleState.E_NORMAL, 0);
		}

	    float fDisToCamera = m_trans.position.x - Camera.main.transform.position.x;
	    // A stopped ship restarts only after the first FollowMove; a moving one passes false to
	    // ShowTips beyond one width ahead and true beyond one width behind.
	    if (m_rigiSelf != null && m_rigiSelf.velocity.x == 0) {
		    // 船能往回行驶
		    // 船已经行驶出范围外
		    if (fDisToCamera < PlayerDataMgr.GetInstance().CameraWidth &&
		        m_bFirstStart == false &&
		        m_bMoveSelf) {
			    m_rigiSelf.velocity = new Vector2(m_fSpeedX, 0);
		    }
	    }
	    else {
		    if (fDisToCamera > PlayerDataMgr.GetInstance().CameraWidth * 2 && m_bMoveSelf) {
			    m_rigiSelf.velocity = new Vector2(0, 0);
		    }

		    // 船提示框
		    if (fDisToCamera > PlayerDataMgr.GetInstance().CameraWidth) {
			    ShipTagMgr.GetInstance().ShowTips(false);
		    } else if (fDisToCamera < -PlayerDataMgr.GetInstance().CameraWidth) {
			    ShipTagMgr.GetInstance().ShowTips(true);
		    } else {
				ShipTagMgr.GetInstance().StopTips();
		    }
	    }
	}
	
	public void FollowMove(Rigidbody2D rigi)
	{
        m_rigiFollow = rigi;
        m_v2PosLast = m_trans.position;
		
		if(m_bFirstStart)
		{
			m_bFirstStart = false;
			if(m_bMoveSelf)
			{
                if (m_trans != null)
                    m_rigiSelf.velocity = new Vector2(m_fSpeedX, 0);
                else
                    m_rigiSelf.velocity = new Vector2(0, 0);
			}
		}
	}
}
