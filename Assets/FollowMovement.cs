/*
 * Keeps this object at its starting position plus however far the target has moved since Start.
 * For a target other than the main camera, that displacement is measured in screen pixels. For the
 * camera itself it is in world units.
 */
using UnityEngine;

public class FollowMovement : MonoBehaviour {
	public Transform m_Target;
	
	public bool m_bForbitY = false;
	
	private Transform m_trans;
	private Vector3 m_v3TargetPosDef;
	private Vector3 m_v3SelfPosDef;
	
	// Use this for initialization
	void Start () {
		m_trans = transform;
		m_v3TargetPosDef = m_Target.position;
		m_v3SelfPosDef = m_trans.position;
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 v3TargetOff;
		if (m_Target != Camera.main.transform)
			v3TargetOff = Camera.main.WorldToScreenPoint(m_Target.position) - Camera.main.WorldToScreenPoint(m_v3TargetPosDef);
		else
			v3TargetOff = m_Target.position - m_v3TargetPosDef;
		
		// With m_bForbitY set, y stays at its start value and the two-argument Vector3 sets z to
		// 0.
		if (m_bForbitY)
			m_trans.position = new Vector3(m_v3SelfPosDef.x + v3TargetOff.x, m_v3SelfPosDef.y);
		else
			m_trans.position = m_v3SelfPosDef + v3TargetOff;
	}
}
