/*
 * Switches the object's local rotation and scale between a left pair and a right pair to match the
 * player's direction. It subscribes to PlayerDataMgr.OnNotifyChangeDire only while enabled, and it
 * applies the current direction as soon as it is enabled. Until SetRotate and SetScale are called,
 * every stored value is zero, so the object is drawn at zero scale.
 */
using UnityEngine;

namespace selneRo.Script.Battle.Effect{
	class AdjustPlayerDire : MonoBehaviour {
		private Vector3 m_v3LeftRotation = Vector3.zero;
		private Vector3 m_v3RightRotation = Vector3.zero;
		private Vector3 m_v3LeftScale = Vector3.zero;
		private Vector3 m_v3RightScale = Vector3.zero;
		
		private Transform m_trans = null;
		
		void Awake()
		{
			m_trans = transform;
		}
		
		public void SetRotate(Vector3 v3Left, Vector3 v3Right)
		{
			m_v3LeftRotation = v3Left;
			m_v3RightRotation = v3Right;
		}
		
		public void SetScale(Vector3 v3Left, Vector3 v3Right)
		{
			m_v3LeftScale = v3Left;
			m_v3RightScale = v3Right;
		}
		
		void OnEnable()
		{
			PlayerDataMgr.OnNotifyChangeDire += OnNotifyPlayerChangeDire;
			// Applies the current direction at once instead of waiting for the next change.
			OnNotifyPlayerChangeDire();		
		}
		
		void OnDisable()
		{
			// Unsubscribing keeps a disabled or destroyed object from receiving direction changes.
			PlayerDataMgr.OnNotifyChangeDire -= OnNotifyPlayerChangeDire;
		}
		
		void OnNotifyPlayerChangeDire()
		{
			if (m_trans != null)
			{
				// Any direction other than E_LEFT uses the right-side values.
				if (PlayerDataMgr.GetInstance().CurDir == PlayerDataMgr.ePlayerDirection.E_LEFT)
				{
					m_trans.localEulerAngles = m_v3LeftRotation;
					m_trans.localScale = m_v3LeftScale;
				}
				else
				{
					m_trans.localEulerAngles = m_v3RightRotation;
					m_trans.localScale = m_v3RightScale;
				}
			}			
		}
				
	}
}
