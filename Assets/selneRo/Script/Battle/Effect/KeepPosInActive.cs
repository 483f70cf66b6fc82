/*
 * Holds the object at the world position it had when enabled, so parent movement does not carry
 * it. On disable, it restores the local position recorded in Awake.
 */
using UnityEngine;

namespace selneRo.Script.Battle.Effect{
	class KeepPosInActive : MonoBehaviour {
		Vector3 m_v3LocalPos = Vector3.zero;
		Vector3 m_v3CurPos = Vector3.zero;
		Transform m_trans = null;
		
		void Awake()
		{
			m_trans = transform;
			m_v3LocalPos = m_trans.localPosition;
		}
	
		void OnEnable()
		{
			// This position is captured afresh on every enable.
			m_v3CurPos = m_trans.position;
		}
		
		void OnDisable()
		{
			m_trans.localPosition = m_v3LocalPos;
		}
		
		void Update()
		{
			if (gameObject.activeSelf)
				m_trans.position =m_v3CurPos;
		}
	}
}
