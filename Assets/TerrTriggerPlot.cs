/*
 * When the player's trigger collider enters, blocks player input, stops the camera following the
 * player and plays the stage animation m_strAnimName.
 */
using UnityEngine;

public class TerrTriggerPlot : TerrBase 
{
    public int m_nTriggerTimes = 1;
	public string m_strAnimName;
	private Transform m_trans;
	private int m_nTimes;
	// Use this for initialization
	void Start () 
	{
		m_trans = transform;
		// Counting works on a copy, so the configured value stays unchanged.
		m_nTimes = m_nTriggerTimes;
	}

	// 剧情触发
	void OnTriggerEnter2D(Collider2D other)
	{
		// A negative count is never decremented, so it fires on every entry; zero disables it.
		if (other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform && other.isTrigger && m_nTimes != 0)
		{
			if (m_nTimes > 0 )
				m_nTimes--;

			PlayerDataMgr.GetInstance().ForbitOperate = true;
			CameraController cameraController = Camera.main.GetComponent<CameraController>();
			cameraController.m_bFollowPlayer = false;
			PlayerDataMgr.GetInstance().PlayStageAnim(m_strAnimName);
		}
	}

}
