/*
 * Marks a spawned pickup with its type and item id, and destroys its GameObject 15 seconds after
 * Start unless it is flagged as permanent.
 */
using UnityEngine;
using System.Collections;

public class PropBase : MonoBehaviour {

	public enum ePropType
	{
		E_PROP_HUOYAN = 0,
		E_PROP_HP,
		E_PROP_KILL,
		E_PROP_COLLECT,
		E_PROP_WEAPON,
		E_PROP_SHIELD,
		E_PROP_GHOST,
		E_PROP_DOOR,
		E_PROP_FLUSH,
		E_PROP_DING,
	}
	
	public ePropType PropType
	{
		get{	return m_ePropType;}
		set{	m_ePropType = value;}
	}
	
	public int PropId
	{
		get{	return m_nPropId;}
		set{	m_nPropId = value;}
	}
	
	public bool IsForeverExist
	{
		get{	return m_bForeverExist;}
		set{	m_bForeverExist = value;}
	}
	
	private ePropType m_ePropType;
	private int m_nPropId;
	private bool m_bForeverExist = false;
	// Use this for initialization
	void Start () {
		// IsForeverExist must be set before Start runs, as PropGenMgr does right after
		// AddComponent, or the timeout is still scheduled.
		if(!m_bForeverExist)
			StartCoroutine (DelayDestroy(15.0f));
	}
	
	IEnumerator DelayDestroy(float fSec)
	{
		yield return new WaitForSeconds (fSec);
		Object.Destroy (this.gameObject);
	}
}
