/*
 * Moves a platform back and forth in a straight line between its starting position and the point
 * (m_fPosX, m_fPosY) at m_fSpeed units per second, and carries a followed rigidbody by the same
 * per-frame displacement. Start derives a velocity vector from the speed and the offset to the
 * target. LateUpdate translates along that vector, reversing and snapping to the endpoint once the
 * dominant axis reaches it. FollowMove sets the carried body and its position baseline, and the
 * player reborn notification clears it. A speed of zero leaves the platform still but still
 * carries the body.
 */
using UnityEngine;

public class TerrMove : TerrBase
{
	public float m_fPosX = 0f;
	public float m_fPosY = 0f;
	public float m_fSpeed = 0f;
    private Vector2 m_v2Pos;
    private Vector2 m_v2Speed;
    private bool m_bMoveX = true;
	
	private bool m_bIsForward = true;
    private Vector2 m_v2PosLast;

    private Transform m_trans;

    private Rigidbody2D m_rigiFollow = null;

    // Use this for initialization
    void Start()
    {
        m_trans = transform;
		
		TerrType = eTerrType.E_TERR_MOVE;
		
		if( m_fSpeed != 0)
        {
            m_v2Pos  = m_trans.position;
            float fx = m_fPosX - m_trans.position.x;
            float fy = m_fPosY - m_trans.position.y;
            // The axis with the larger distance gets the full speed and the other is scaled to
            // stay on the line, e.g. start (0,0), target (4,2) and speed 2 give velocity (2,1);
            // the divisor is nonzero because its absolute value exceeds the other's.
            if( Mathf.Abs(fx) > Mathf.Abs(fy) )
            {
                // isSameSign points the speed toward the target whatever sign m_fSpeed was given.
                m_v2Speed.x = isSameSign(m_fSpeed, fx)? m_fSpeed:-m_fSpeed;
                m_v2Speed.y = fy*m_v2Speed.x / fx;
                m_bMoveX = true;
            }
            else
            {
                m_v2Speed.y = isSameSign(m_fSpeed, fy) ? m_fSpeed : -m_fSpeed;
                m_v2Speed.x = fx * m_v2Speed.y / fy;
                m_bMoveX = false;
            }
		}

        PlayerController.OnNotifyReborn += new PlayerController.NotifyRebornHandler(OnNotifyReborn);
    }
	
	void OnDestroy()
	{
		PlayerController.OnNotifyReborn -= new PlayerController.NotifyRebornHandler(OnNotifyReborn);
	}
	
	void OnNotifyReborn(int nValue)
	{
		m_rigiFollow = null;
	}

	// Update is called once per frame
	void LateUpdate () 
	{  
        if (m_fSpeed != 0)
        {
            float xDelta = Time.deltaTime * m_v2Speed.x;
		    float yDelta = Time.deltaTime * m_v2Speed.y;
		    if (m_bIsForward ) 
		    {
			    // Only the dominant axis is tested, and the first frame it reaches or passes the
			    // target the position is snapped exactly onto it, so overshoot never builds up
			    // across trips.
			    if( (m_bMoveX && (( m_v2Speed.x > 0 && m_trans.position.x < m_fPosX) 
			        || (m_v2Speed.x < 0 && m_trans.position.x > m_fPosX))) 
                    || (!m_bMoveX && ( (m_v2Speed.y > 0 && m_trans.position.y < m_fPosY) 
                    || (m_v2Speed.y < 0 && m_trans.position.y > m_fPosY))))
			    {	
				    m_trans.Translate (new Vector2(xDelta, yDelta));
				
			    }
			    else
			    {
				    m_bIsForward = !m_bIsForward;
				    m_trans.position = new Vector3(m_fPosX, m_fPosY, m_trans.position.z);
			    }
			
		    }
		    else
		    {		
			    if((m_bMoveX && ((m_v2Speed.x > 0 && m_trans.position.x > m_v2Pos.x) || (m_v2Speed.x < 0 && m_trans.position.x < m_v2Pos.x)))
                    || (!m_bMoveX && ( (m_v2Speed.y > 0 && m_trans.position.y > m_v2Pos.y) 
			        || (m_v2Speed.y < 0 && m_trans.position.y < m_v2Pos.y))))
			    {
				    m_trans.Translate (new Vector2(-xDelta, -yDelta));
				    
			    }
			    else{
				    m_bIsForward = !m_bIsForward;
				    m_trans.position = new Vector3(m_v2Pos.x, m_v2Pos.y, m_trans.position.z);
			    }
			
		    }
        }

        // This runs after the platform's own step above, so the delta includes this frame's
        // movement; the baseline is then reset so each move is applied once.
        if (m_rigiFollow != null)
        {
            float fx = m_trans.position.x - m_v2PosLast.x;
            float fy = m_trans.position.y - m_v2PosLast.y;

            if (m_rigiFollow)
                m_rigiFollow.transform.position = new Vector3(m_rigiFollow.transform.position.x + fx, m_rigiFollow.transform.position.y + fy, m_rigiFollow.transform.position.z);

            m_v2PosLast = m_trans.position;
        }
	}
	
	bool isSameSign(float f1, float f2)
	{
		if(f1 > 0 && f2 > 0 || (f1 < 0 && f2 < 0)){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// m_trans must already be cached by Start, since the baseline is read from it.
	/// </summary>
	public void FollowMove(Rigidbody2D rigi)
	{
        m_rigiFollow = rigi;
        m_v2PosLast = m_trans.position;
	}
}
