/*
 * Spawns falling rocks from this object's position on a fixed timer. Update starts warnAndCreate
 * when more than m_fActionRate seconds have passed since the last start. That coroutine raises
 * OnNotifyWarn, waits m_fWarnSec, and clones a cached TrapRock template, creating and caching the
 * template on first use. It then calls Create with the attack, gravity and HP hurt type.
 */
using System.Collections;
using UnityEngine;

using selneRo;

namespace selneRo.Script.Battle.Terr
{
    public class TerrAutoDropRock : TerrBase
    {
        Transform m_trans;
        public float m_fActionRate = 2;

        public int m_nAttack = 1;

        /// <summary>
        /// Because this starts at 0, the first drop happens once Time.time passes m_fActionRate.
        /// </summary>
        float m_fLastActionTime = 0;

        public float m_fWarnSec = 1;

        public float m_fGravity = 40.0f;

        public string[] m_strTrapNameArr = new string[]{
		    "RockFall"
	    };

        // 警告委托
        public delegate void NotifyWarnHandler(float fPosX, float fSec, GlobalDefine.eDirection eDire);
        public static event NotifyWarnHandler OnNotifyWarn;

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
            if (OnNotifyWarn != null) OnNotifyWarn(m_trans.position.x, m_fWarnSec, GlobalDefine.eDirection.E_DIRE_U);

            yield return new WaitForSeconds(m_fWarnSec);
            // Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
            // Length-1 and the array must hold at least one name.
            int nIdx = Random.Range(0, m_strTrapNameArr.Length);
            string strName = "prefab/trap/" + m_strTrapNameArr[nIdx];
            GameObject obj = ObjCacheMgr.GetInstance().GetObject(strName) as GameObject;
            TrapRock trap = null;
            if (obj == null)
            {
                
                Object LoadObj = FS.Load(strName);

                
                obj = Object.Instantiate(LoadObj) as GameObject;
                obj.AddComponent<TrapRock>();
                // The template stays inactive in the cache, so each clone made from it also starts
                // inactive and is activated below.
                obj.SetActive(false);
                ObjCacheMgr.GetInstance().SetObject(strName, obj);
            }
            obj = GameObject.Instantiate(obj) as GameObject;
            obj.SetActive(true);
            trap = obj.GetComponent<TrapRock>();
            obj.transform.parent = m_trans.parent;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            float fStartPosY = m_trans.position.y;

            trap.Create(m_trans.position, m_nAttack, m_fGravity, GlobalDefine.eHurtType.E_HP);
	    }

	    void generateTrapDrop()
        {
		    StartCoroutine(warnAndCreate());
	    }
    }
}
