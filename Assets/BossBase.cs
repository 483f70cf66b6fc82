/*
 * When a given point lies off screen, raises the static OnNotifyWarn event, shared by all
 * subscribers, passing the point's y, a 0.5 value and its side relative to the player.
 */
using UnityEngine;

public class BossBase : MonsterBase 
{
    public delegate void NotifyWarnHandler(float fPosX, float fSec, GlobalDefine.eDirection eDire);

    public static event NotifyWarnHandler OnNotifyWarn;


    protected void noitfyWarn(Vector2 v2Pos)
    {
        Vector2 v2 = (Vector2)Camera.main.WorldToScreenPoint(v2Pos);
        if(v2.x > Screen.width || v2.y > Screen.height || v2.x < 0 || v2.y < 0)
        {
            if(OnNotifyWarn != null)
            {
                // A point exactly at the player's x counts as left.
                GlobalDefine.eDirection eDire = v2Pos.x > PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x ? GlobalDefine.eDirection.E_DIRE_R : GlobalDefine.eDirection.E_DIRE_L;
                OnNotifyWarn(v2Pos.y, 0.5f, eDire);
            }
        }

    }
}
