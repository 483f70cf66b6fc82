/*
 * Starts one looping coroutine per entry of m_objArr on enable, and stops them all on disable.
 * Each loop waits, shows its object, waits again, hides it, then pauses for the rest of its cycle.
 * The three float arrays are read at the same index, so each must be at least as long as m_objArr.
 */
using UnityEngine;
using System.Collections;

public class AutoSAndHObj : MonoBehaviour {

	private Transform m_trans;
	
	public GameObject[] m_objArr;
	
	public float[] m_fDelayShowArr;
	public float[] m_fDelayHideArr;
	public float[] m_fDurationArr;
	
	void OnEnable()
	{
		m_trans = transform;
		
		for (int i = 0; i < m_objArr.Length; i++)
		{
			StartCoroutine("autoOpe", i);
		}
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
	}
	
	IEnumerator autoOpe(int nIndex)
	{
		while(true)
		{
			//延迟一段时间显示，持续一段时间，延迟一段时间隐藏，隔一段时间
			yield return new WaitForSeconds(m_fDelayShowArr[nIndex]);

			m_objArr[nIndex].SetActive(true);
			// The object stays visible for m_fDelayHideArr seconds.
			yield return new WaitForSeconds(m_fDelayHideArr[nIndex]);
			
			m_objArr[nIndex].SetActive(false);
			// The pause is whatever remains of the cycle. Example: duration 5, show delay 1,
			// visible 2 gives a 2 second pause, so each cycle lasts 5 seconds.
			yield return new WaitForSeconds(m_fDurationArr[nIndex] - m_fDelayShowArr[nIndex] - m_fDelayHideArr[nIndex]);
		}
	}
}
