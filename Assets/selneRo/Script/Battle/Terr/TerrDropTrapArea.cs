/*
 * Drops lethal traps at random spots across this object's box collider on a timer. As in
 * TerrAutoDropRock, each cycle warns listeners through its own OnNotifyWarn, waits m_fWarnSec and
 * clones a cached TrapDrop template. Here, though, the x position is picked before the warning and
 * reused for the drop, and Create receives a downward velocity instead of gravity.
 */
using System.Collections;
using UnityEngine;

using selneRo;

namespace selneRo.Script.Battle.Terr
{
    public class TerrDropTrapArea : TerrBase
    {
        Transform m_trans;
        public float m_fActionRate = 2;

        public float m_fDropSpeed = 3;

        float m_fLastActionTime = 0;

        public float m_fWarnSec = 1;

        // 警告委托
        public delegate void NotifyWarnHandler(float fPosX, float fSec, GlobalDefine.eDirection eDire);
        public static event NotifyWarnHandler OnNotifyWarn;

        public string[] m_strTrapNameArr = new string[]{
        "trap_1_1", "trap_1_2" };

        void Start()
        {
            m_trans = this.transform;
        }

        void Update()
        {
            float fTime = Time.time;
            if (fTime - m_fLastActionTime > m_fActionRate)
            {
                m_fLastActionTime = fTime;
                generateTrapDrop();
            }
        }

        IEnumerator warnAndCreate()
        {
            float fWidth = GetComponent<BoxCollider2D>().size.x / 2;
            // x is uniform across the collider's local width: at x 10 with size.x 4, it lies
            // between 8 and 12.
            float fPosX = Random.Range(m_trans.position.x - fWidth, m_trans.position.x + fWidth);

            if (OnNotifyWarn != null)
                OnNotifyWarn(fPosX, m_fWarnSec, GlobalDefine.eDirection.E_DIRE_U);

            yield return new WaitForSeconds(m_fWarnSec);
            int nIdx = Random.Range(0, m_strTrapNameArr.Length);
            string strName = "prefab/trap/" + m_strTrapNameArr[nIdx];
            GameObject obj = ObjCacheMgr.GetInstance().GetObject(strName) as GameObject;
            TrapDrop trap = null;
            if (obj == null)
            {
                
                Object LoadObj = FS.Load(strName);

                
                obj = Object.Instantiate(LoadObj) as GameObject;
                obj.AddComponent<TrapDrop>();
                obj.SetActive(false);
                ObjCacheMgr.GetInstance().SetObject(strName, obj);
            }
            obj = GameObject.Instantiate(obj) as GameObject;
            obj.SetActive(true);
            trap = obj.GetComponent<TrapDrop>();
            obj.transform.parent = m_trans.parent;
            obj.transform.localPosition = new Vector3(0,0,0);
            float fStartPosY = m_trans.position.y;
            float fSpeedY = -m_fDropSpeed;

            // The name at index 1 falls at 0.8 of the speed: with m_fDropSpeed 3 the velocity is
            // -2.4 instead of -3.
            if (nIdx == 1)
                fSpeedY *= 0.8f;
            // The trap starts at the chosen x, this object's y and the clone's z.
            trap.Create(new Vector3(fPosX, fStartPosY, obj.transform.position.z), new Vector2(0, fSpeedY), GlobalDefine.eHurtType.E_DIED);
	    }

        void generateTrapDrop()
        {
            StartCoroutine(warnAndCreate());
        }
    }
}
