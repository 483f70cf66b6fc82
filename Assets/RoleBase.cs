/*
 * Base component for players and monsters, holding their current state, camp, role type, hit
 * points and attack.
 */
using UnityEngine;
public class RoleBase : MonoBehaviour
{
    public enum eRoleState
    {
        E_NORMAL = 0,
        E_ATTACK,
        E_DIED,
        E_PURSUIT,
        E_JUMP,
        E_WALK,
        E_CLIMB,
        E_LJUMP,
        E_DJUMP,
        E_FALL,
        E_HIT,
        E_CLIMB_IDLE,
        E_FREE,
        E_SWIM,
        E_SKILL,
        E_DROP,
    }

    public enum eRoleType
    {
        E_PLYAER = 0,
        E_MONSTER = 1,

    }

    /// <summary>
    /// Read-only here, so only derived classes change the state, through m_eRoleState.
    /// </summary>
    public eRoleState RoleState
    {
        get { return m_eRoleState; }
    }

    public GlobalDefine.eCampType CampeType
    {
        get { return m_eCampeType; }
        set { m_eCampeType = value; }
    }

    public eRoleType RoleType
    {
        get { return m_eRoleType; }
        set { m_eRoleType = value; }
    }

    public int Hp
    {
        get { return m_nHp; }
        set { m_nHp = value; }
    }

    protected eRoleState m_eRoleState = eRoleState.E_NORMAL;
    protected GlobalDefine.eCampType m_eCampeType = GlobalDefine.eCampType.E_CAMP_PLAYER;
    /// <summary>
    /// Hit points and attack both default to 1. Attack has no public accessor, so only subclasses
    /// read it.
    /// </summary>
    protected int m_nHp = 1;
    protected int m_nAttack = 1;

    protected eRoleType m_eRoleType = eRoleType.E_PLYAER;

}
