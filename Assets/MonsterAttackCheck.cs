/*
 * While m_bEnable is set, damages the player by m_nAttack every frame this collider touches the
 * player's "Body2" collider, unless the parent MonsterBase is missing or frozen.
 */
using UnityEngine;

public class MonsterAttackCheck : MonoBehaviour
{
    public bool m_bEnable = false;
    public int m_nAttack = 0;

	void Start ()
    {
        m_colliderSelf = GetComponent<Collider2D>();

        m_mb = GetComponentInParent<MonsterBase>();
	}
	
	void Update ()
    {
        if (m_bEnable)
        {
            Transform playerBody2 = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.Find("Body2");

            if (m_colliderSelf.IsTouching(playerBody2.GetComponent<Collider2D>()) &&
                m_mb != null && !m_mb.m_bForbitAction)
            {
                PlayerDataMgr.GetInstance().Hit(m_nAttack);
            }
        }
    }

    Collider2D m_colliderSelf;
    MonsterBase m_mb;
}
