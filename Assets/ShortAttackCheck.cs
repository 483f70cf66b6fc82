/*
 * Lets the player's short-range attack damage monsters it overlaps. Both trigger callbacks run
 * checkAttack, which first checks the player's state. It then keeps only non-player-camp monsters
 * that have a RoleColliderController. checkEnableAttack makes the final facing check, and a hit
 * calls Hit(0) on that controller.
 */
using UnityEngine;

public class ShortAttackCheck : MonoBehaviour {
    private RoleColliderController m_rcController = null;

    public void SetCurRoleColliderController(RoleColliderController rcController)
    {
        m_rcController = rcController;
    }

    private bool checkEnableAttack(Collider2D other)
    {
        // While the player double-jumps or the swim speed effect is active, the facing test is
        // skipped and targets on either side can be hit.
        if(PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState() == RoleBase.eRoleState.E_DJUMP || 
            PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().m_gameObjSwimSpeedEffect.activeSelf == true)
        {
            return true;
        }
        else
        {
            // A positive delta means the target is to the player's right. For example, with the
            // player at x=5 and the target at x=3, delta is -2, so the hit counts only when facing
            // left. A delta of exactly 0 never counts.
            float delta = other.transform.position.x - PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;

            if ((PlayerDataMgr.GetInstance().CurDir == PlayerDataMgr.ePlayerDirection.E_LEFT && delta < 0)
                || (PlayerDataMgr.GetInstance().CurDir == PlayerDataMgr.ePlayerDirection.E_RIGHT && delta > 0))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    void checkAttack(Collider2D other)
    {
        RoleBase.eRoleState eState = PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState();

        // A forbidden-operation flag blocks attacks except during a double jump. A dead player
        // never attacks.
        if ((PlayerDataMgr.GetInstance().ForbitOperate == true && eState != RoleBase.eRoleState.E_DJUMP) || eState == RoleBase.eRoleState.E_DIED)
            return;
        
        RoleBase roleBase = other.GetComponent<RoleBase>();
        if (roleBase != null && roleBase.CampeType != GlobalDefine.eCampType.E_CAMP_PLAYER)
        {
            if (roleBase.RoleType == RoleBase.eRoleType.E_MONSTER)
            {
                RoleColliderController rcController = roleBase.GetComponent<RoleColliderController>();
                if (rcController != null && checkEnableAttack(other))
                {
                    rcController.Hit(0);
                }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other) {
        checkAttack(other);
    }

	/// <summary>
	/// This fires on every physics step while the overlap lasts, so the same monster can receive
	/// Hit(0) repeatedly.
	/// </summary>
	void OnTriggerStay2D(Collider2D other) {
        checkAttack(other);
	}
}
