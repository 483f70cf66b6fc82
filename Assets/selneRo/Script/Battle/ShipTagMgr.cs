/*
 * Keeps one manager that shows a left or right tag object and hides both on request. ShowTips
 * activates one side only when nothing is already showing, and StopTips hides both sides and
 * clears the flag, so a second ShowTips is ignored until StopTips runs. Awake keeps the newest
 * instance and starts both sides hidden.
 */
using UnityEngine;
using System.Collections;

namespace selneRo.Script.Battle
{
    public class ShipTagMgr : MonoBehaviour
    {
        public GameObject m_gameobjLeft;
        public GameObject m_gameobjRight;

        private bool m_bShowIng = false;

        private static ShipTagMgr instance = null;
        /// <summary>
        /// Falls back to the scene's object when it has not run Awake yet.
        /// </summary>
        public static ShipTagMgr GetInstance()
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ShipTagMgr>(); 
            }

            return instance;
        }

        void Awake()
        {
            // Destroy(instance) removes the older ShipTagMgr component, not its GameObject.
            if (instance != null && instance != this)
                Destroy(instance);

            instance = this;
            m_gameobjLeft.SetActive(false);
            m_gameobjRight.SetActive(false);
        }

        /// <summary>
        /// Blinks the object 0.3 seconds on, 0.3 seconds off, until the coroutine is stopped.
        /// </summary>
        IEnumerator showTips(GameObject obj)
        {
            while(true){
                obj.SetActive(true);
                yield return new WaitForSeconds(0.3f);
                obj.SetActive(false);
                yield return new WaitForSeconds(0.3f);
            }
        }

        public void ShowTips(bool bLeft)
        {
            if (m_bShowIng)
                return;
            m_bShowIng = true;

            if (bLeft)
                m_gameobjLeft.SetActive(true);
            else
                m_gameobjRight.SetActive(true);
        }

        public void StopTips()
        {
            if (!m_bShowIng)
                return;
            m_bShowIng = false;

            m_gameobjLeft.SetActive(false);
            m_gameobjRight.SetActive(false);
        }
    }
}
