/*
 * Each time any trigger collider enters, the guide advances by a wait step, until m_nTriggerTimes
 * entries have been used.
 */
using UnityEngine;
using selneRo.Script.Battle.Guide;

public class TerrTriggerGuide : TerrBase {

    public int m_nTriggerTimes = 1;

    void OnTriggerEnter2D(Collider2D other)
    {
		if (other.transform != null)     
		{

			if (other.isTrigger )
			{
				// 一定次数后，卸载
				if (m_nTriggerTimes > 0)
				{
					m_nTriggerTimes--;
					GuideMgr.GetInstance().NextGuide(GuideMgr.eGuideStep.E_STEP_WAIT);
				}
			}
		}
    }
}
