/*
 * Only exposes an attack value, m_nAttack, defaulting to 1.
 */
using UnityEngine;

namespace selneRo.Script.Battle.Terr
{
	public class TerrTrapHurt : TerrBase {
		
		public int m_nAttack = 1;
	}
}
