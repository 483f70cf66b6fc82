/*
 * Replays the target's pose several frames late. Each frame it records the target's position and
 * rotation. Once m_nDelayCount entries exist, it applies the oldest entry, shifted +1 on z, and
 * drops that entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class FollowTarget : MonoBehaviour {
	public Transform m_Target;
	
	public int m_nDelayCount = 3;
	
	List<TargetPosInfo> m_listTargetHisPos = new List<TargetPosInfo>();
	
	private Transform m_trans = null;
	
	// Use this for initialization
	void Start () {
		m_trans = transform;
	}
	
	// Update is called once per frame
	void Update () {
		TargetPosInfo info = new TargetPosInfo();
		info.v3Pos = m_Target.position;
		info.v3EulerAngles = m_Target.eulerAngles;

		m_listTargetHisPos.Add(info);
		
		// Example: with a count of 3, nothing moves on frames 1 and 2. Frame 3 applies the pose
		// from frame 1, and after that the list holds two entries between frames.
		if (m_listTargetHisPos.Count >= m_nDelayCount)
		{
			m_trans.position = m_listTargetHisPos[0].v3Pos + new Vector3(0.0f, 0.0f, 1.0f);
			m_trans.eulerAngles = m_listTargetHisPos[0].v3EulerAngles;
			m_listTargetHisPos.RemoveAt(0);
		}
	}
	
	/// <summary>
	/// One recorded frame of the target's world position and Euler angles.
	/// </summary>
	public class TargetPosInfo{
		public Vector3 v3Pos;
		public Vector3 v3EulerAngles;
	}
}
