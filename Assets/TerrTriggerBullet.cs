/*
 * Spawns a moving trap when the player enters this trigger. generateTrapDrop chooses a spawn point
 * one camera height above or below, or one camera width left or right, of this object by
 * m_eDirection, offset along that edge. The velocity of m_fTrapSpeed points back toward the
 * trigger. It raises OnNotifyWarn with the edge coordinate and delay and waits m_fDelayCreateTime.
 * It then clones a cached inactive template of the named trap prefab under this object's parent
 * and passes the position and velocity to its TrapDrop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TerrTriggerBullet : TerrBase {
	
	public string m_strTrapName = "trap_1_1";
	public float m_fDelayCreateTime = (float)0.5;
	public float m_fTrapSpeed = (float)3.0;
	public bool m_bIsRandomRange = false;
	public Vector2 m_v2RandomRange = new Vector2(0,0);
	
	public GlobalDefine.eDirection m_eDirection = GlobalDefine.eDirection.E_DIRE_U;

    private Transform m_trans;

    public static event NotifyWarnHandler OnNotifyWarn;
    public delegate void NotifyWarnHandler(float fPosX, float fSec, GlobalDefine.eDirection eDire);

    // Use this for initialization
    void Start () {
        m_trans = transform;
        // The speed is made non-negative because each direction case applies its own sign.
        m_fTrapSpeed = m_fTrapSpeed > 0 ? m_fTrapSpeed : -m_fTrapSpeed;
	}
	
	void OnTriggerEnter2D(Collider2D other) {
		// Any collider whose parent is the player object qualifies, and each entry starts its own
		// coroutine and trap.
		if(other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform
			)
		{
			// 提前警告
            StartCoroutine(generateTrapDrop(m_fDelayCreateTime));
		}
	}
	
	IEnumerator generateTrapDrop(float delaySec)
	{
        // With random range off, x is a fixed offset; with it on, the offset is drawn between x
        // and y, e.g. range (-2, 2) gives any value in that span.
        float offsetX = m_v2RandomRange.x;
        if (m_bIsRandomRange) offsetX = UnityEngine.Random.Range(m_v2RandomRange.x, m_v2RandomRange.y);

        float posY = 0;
        float posX = 0;
        float posWarn = 0;
        Vector2 v2Speed = new Vector2(0, 0);
        switch(m_eDirection)
        {
            case GlobalDefine.eDirection.E_DIRE_U:
                posY = m_trans.position.y + PlayerDataMgr.GetInstance().CameraHeight;
                posX = m_trans.position.x + offsetX;
                v2Speed = (new Vector2(0, -m_fTrapSpeed));
                // posWarn is the coordinate along the edge, passed to the warning listener.
                posWarn = posX;
                break;
            case GlobalDefine.eDirection.E_DIRE_D:
                posY = m_trans.position.y - PlayerDataMgr.GetInstance().CameraHeight;
                posX = m_trans.position.x + offsetX;
                v2Speed = (new Vector2(0, m_fTrapSpeed));
                posWarn = posX;
                break;
            case GlobalDefine.eDirection.E_DIRE_L:
                // For left and right the offset moves y, keeping it along the edge the trap comes
                // from.
                posY = m_trans.position.y + offsetX;
                posX = m_trans.position.x - PlayerDataMgr.GetInstance().CameraWidth;
                v2Speed = (new Vector2(m_fTrapSpeed, 0));
                posWarn = posY;
                break;
            case GlobalDefine.eDirection.E_DIRE_R:
                posY = m_trans.position.y + offsetX;
                posX = m_trans.position.x + PlayerDataMgr.GetInstance().CameraWidth;
                v2Speed = (new Vector2(-m_fTrapSpeed, 0));
                posWarn = posY;
                break;
        }

        if (OnNotifyWarn != null)
            OnNotifyWarn(posWarn, delaySec, m_eDirection);

		yield return new WaitForSeconds (delaySec);

		string path = "prefab/trap/" + m_strTrapName;
        // The cache holds one inactive template per path, built once from the object FS.Load
        // returns and given a TrapDrop; each trap is a fresh clone, and the template stays
        // inactive.
        GameObject objCache = ObjCacheMgr.GetInstance().GetObject(path) as GameObject;
        TrapDrop drop = null;
        if (objCache == null)
        {
            UnityEngine.Object obj = FS.Load(path);
            objCache = Instantiate(obj) as GameObject;
            drop = objCache.AddComponent<TrapDrop>();
            objCache.SetActive(false);
            ObjCacheMgr.GetInstance().SetObject(path, objCache);
        }
        objCache = Instantiate<GameObject>(objCache);
        objCache.SetActive(true);

        objCache.transform.parent = m_trans.parent;
		// Create then receives the world spawn position, keeping the instance's z, along with the
		// velocity and hurt type.
		objCache.transform.localPosition = new Vector3(0, 0, 0);

        drop = objCache.GetComponent<TrapDrop>();
        drop.Create(new Vector3(posX, posY, objCache.transform.position.z), v2Speed, GlobalDefine.eHurtType.E_DIED);
    }
}
