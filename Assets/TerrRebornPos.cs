/*
 * Carries a position, a role state and a reborn level; no behaviour.
 */
using UnityEngine;

public class TerrRebornPos : TerrBase {
	
	public Vector2 m_v2Pos;
	
	public RoleBase.eRoleState m_eRoleState = RoleBase.eRoleState.E_NORMAL;
	
	public int m_nRebornLevel = 0;
}
