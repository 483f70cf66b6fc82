/*
 * A spring pad that launches the player toward the fixed point m_v2PosDst when the player's body
 * trigger enters it while the player is not dead and not on the ground. On entry it sets shared
 * flags in PlayerDataMgr, zeroes the player's velocity and starts delayAddForce. That coroutine
 * holds the double-jump animation on its first frame for one frame and then applies the force. The
 * pad also plays its own Jump animation and a sound when it has a child Animator.
 */
using UnityEngine;
using System.Collections;

public class TerrElastic : TerrBase
{

    public Vector2  m_v2PosDst;

    public float m_fForce;

    public bool m_bForbitOperate = true;

    public bool m_bStopElastic = false;

    Animator m_anim = null;

    void Start()
    {
       m_anim = GetComponentInChildren<Animator>();
    }
    IEnumerator delayAddForce(Rigidbody2D rigi, Vector2 v2Force)
    {
        PlayerController pc = PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>();
        pc.SetRoleState(RoleBase.eRoleState.E_DJUMP);
        Animator anim = pc.transform.Find("Body/Idle").GetComponent<Animator>();
        anim.Play("DJump", 0, 0);
        anim.Update(0);
        anim.enabled = false;
        
        // Waiting one frame puts the force after the velocity reset in OnTriggerEnter2D, and the
        // disabled animator holds the pose sampled by Update(0) in the meantime.
        yield return null;

        rigi.AddForce(v2Force);
        anim.enabled = true;
    }
	void OnTriggerEnter2D(Collider2D other) 
	{
        
        PlayerController pc = PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>();
        if (pc.GetRoleState() != RoleBase.eRoleState.E_DIED && pc.PosState != RoleColliderController.ePosState.E_ON_THE_GROUND && other.name == GlobalDefine.PLAYER_BODY && other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform && other.isTrigger)
		{

            if (m_bStopElastic && !PlayerDataMgr.GetInstance().ForbitOperate)
                return;

            PlayerDataMgr.GetInstance().IsElasticState = true;
            if (m_bForbitOperate)
            {
                PlayerDataMgr.GetInstance().ForbitOperate = true;
                PlayerDataMgr.GetInstance().ForbitGravity = true;
            }
            else
            {
                PlayerDataMgr.GetInstance().ForbitOperate = false;
                PlayerDataMgr.GetInstance().ForbitGravity = false;
            }


            float fX = m_v2PosDst.x - other.transform.position.x;
            float fY = m_v2PosDst.y - other.transform.position.y;
            // The offset is divided by its Manhattan length, so the absolute force components sum
            // to m_fForce: a target 3 right and 4 up gives (3/7, 4/7) of m_fForce.
            float fTotalLength = Mathf.Abs(fX) + Mathf.Abs(fY);

            Rigidbody2D rigi = other.transform.parent.GetComponent<Rigidbody2D>();
            rigi.velocity = new Vector2(0, 0);
            StartCoroutine(delayAddForce(rigi, new Vector2(fX * m_fForce / fTotalLength, fY * m_fForce / fTotalLength)));

            if (!m_bStopElastic )
            {
                if (fX > 0)
                    PlayerDataMgr.GetInstance().CurDir = PlayerDataMgr.ePlayerDirection.E_RIGHT;
                else
                    PlayerDataMgr.GetInstance().CurDir = PlayerDataMgr.ePlayerDirection.E_LEFT;
            }

            if (m_anim != null)
            {
                m_anim.Play("Jump", 0, 0);
                galvaTra.Audio.AudioController.GetInstance().PlayEffect(42, 1f);
            }
		}
	}
}
