using UnityEngine;

public class FollowTargetPos : MonoBehaviour {
	public Transform m_Target;
	
	private Transform m_trans;
	// Use this for initialization
	void Start () {
		m_trans = transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Copies the target's world position each frame and ignores its rotation.
		m_trans.position = m_Target.position;
	}
}
