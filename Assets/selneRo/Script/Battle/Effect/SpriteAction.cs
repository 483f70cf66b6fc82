/*
 * Guide sprite that wanders near the player. Every second autoThink picks a fresh point near the
 * player, biased toward m_v2PosDst, and sets a velocity toward it. Update applies that velocity
 * and also carries the player's horizontal movement. StartGuide sets the destination and spawn
 * point. PlayEnd flies to the destination, plays the Out animation, then hides. PlayStop hides and
 * returns to the default position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace selneRo.Script.Battle.Effect{
	public class SpriteAction : MonoBehaviour {
		Transform m_trans = null;
		
		//目标相关
		private Vector2 m_v2PosDst;
		
		//自动随机运动
		private Vector3 m_v3PosDefault = Vector3.zero;
		private Vector3 m_v3PosMove = Vector3.zero;
		private Vector3 m_v3LastPlayerPos = Vector3.zero;
		bool m_bIsPlayEnd = false;
		
		void Awake () {
			m_trans = transform;
			// m_v2PosDst is still zero here, so the first placement is biased relative to the
			// origin.
			m_v3LastPlayerPos = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position;
			m_trans.position = getMoveDstPos();
		}
		
		void OnDestroy()
		{
		}
		
		void OnEnable()
		{
			// Once PlayEnd has run, re-enabling does not restart the wandering.
			if (!m_bIsPlayEnd)
				StartCoroutine("autoThink");
		}
		
		void OnDisable()
		{
			StopAllCoroutines();
		}
		
		public void StartGuide(Vector2 v2PosDst, Vector2 v2PosCreate)
		{
			gameObject.SetActive(true);
			
			m_v2PosDst = v2PosDst;
			m_trans.position = new Vector3(v2PosCreate.x, v2PosCreate.y, m_trans.position.z);
			
			m_v3PosDefault = m_trans.position;
			
			// SetActive above may already have started autoThink through OnEnable. Stopping first
			// leaves only one loop running.
			StopAllCoroutines();
			
			StartCoroutine("autoThink");
		}
		
		IEnumerator MoveToPosition(Vector3 target)
		{
			// MoveTowards lands exactly on the target, so the exact comparison ends the loop.
			// Speed is 2 units per second.
			while (transform.position != target)
			{
				transform.position = Vector3.MoveTowards(m_trans.position, target, 2 * Time.deltaTime);
				yield return null;
			}
		}
		
		public void PlayEnd(string strAnimName)
		{
			if (!gameObject.activeSelf)
				return;

			m_bIsPlayEnd = true;

			StopAllCoroutines();
			StartCoroutine(delayDestory(strAnimName));
		}
		
		IEnumerator delayDestory(string strAnimName)
		{
			// The Vector2 destination becomes a Vector3 with z 0.
			yield return StartCoroutine(MoveToPosition(m_v2PosDst));
			
			Animator anim = m_trans.GetChild(0).GetComponent<Animator>();
			anim.SetBool("Out", true);
			
			while (true)
			{
				AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);
				// The Out parameter takes the animator to the out state on a later frame, so this
				// waits until that state has started and played through.
				if (stateInfo.IsName("T_guihuo_out") && stateInfo.normalizedTime >= 1.0f)
				{
					break;
				}

				yield return null;
			}
			
			// Clearing the manager's guide reference happens only after the out animation has
			// finished.
			PlayerDataMgr.GetInstance().m_saGuide = null;
			
			// An empty name means no stage animation follows.
			if ("" != strAnimName)
			{
				Camera.main.GetComponent<CameraController>().m_bFollowPlayer = false;
				PlayerDataMgr.GetInstance().PlayStageAnim(strAnimName);
			}
			
			gameObject.SetActive(false);
		}
		
		public void PlayRestart()
		{
			// Refreshes the last player position so the player's travel while hidden is not added
			// in one jump by Update.
			m_v3LastPlayerPos = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position;
			gameObject.SetActive(true);
		}
		
		public void PlayStop()
		{
			if (!gameObject.activeSelf)
				return;

			gameObject.SetActive(false);
			m_trans.position = m_v3PosDefault;
		}
		
		IEnumerator autoThink()
		{
			while (true)
			{
				yield return new WaitForSeconds(1.0f);
				think();
			}
		}
		
		void Update () {
			if (!m_bIsPlayEnd)
			{
				Vector3 v3YYMove = m_v3PosMove * Time.deltaTime;
				// Only the player's x movement is carried over; y follows the sprite's own
				// velocity alone.
				m_trans.position = new Vector3(m_trans.position.x + PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x - m_v3LastPlayerPos.x + v3YYMove.x, m_trans.position.y + v3YYMove.y, m_trans.position.z);
			
				m_v3LastPlayerPos = PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position;
			}
		}
		
		Vector3 getMoveDstPos()
		{
			float fDorX = m_v2PosDst.x - m_trans.position.x;
			float fDorY = m_v2PosDst.y - m_trans.position.y;
			//x>0:小姐姐位于玩家右方
			float fDstXOff = Random.Range(2.5f, 4.5f);
			float fDstYOff = Random.Range(1f, 1.5f);
			float x;
			float y;
			// The larger random offset goes along the axis where the destination is farther.
			// Example: with the destination 10 right and 2 up, x = player x + 2.5 to 4.5 and y =
			// player y + 1 to 1.5.
			if (Mathf.Abs(fDorX) > Mathf.Abs(fDorY))
			{
				x = fDorX > 0 ? PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x + fDstXOff : PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x - fDstXOff;
				y = fDorY > 0 ? PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y + fDstYOff : PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y - fDstYOff;
			}
			else
			{
				x = fDorX > 0 ? PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x + fDstYOff : PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x - fDstYOff;
				y = fDorY > 0 ? PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y + fDstXOff : PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.y - fDstXOff;
			}
			
			return new Vector3(x, y, 0.0f);
		}
		
		void think()
		{
			// The velocity is the whole gap per second, so with Update's deltaTime the sprite
			// covers the gap in about one second, not counting player motion.
			m_v3PosMove = getMoveDstPos() - m_trans.position;
		}
	}
}
