/*
 * Sets this object's Animator, which must be present, to play at m_fAnimSpeed on start; m_nAttack
 * is only stored.
 */
using UnityEngine;

namespace selneRo.Script.Battle.Terr
{
	public class TerrTrapFireSurround : TerrBase {
		
		public float m_fAnimSpeed = (float)1.00;
		public int m_nAttack = 1;
		
		private Transform m_trans;
		
		// Use this for initialization
		void Start () 
		{
			m_trans = transform;
			
			GetComponent<Animator>().speed = m_fAnimSpeed;
		}
	}
}
