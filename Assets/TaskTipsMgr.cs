/*
 * Shows floating progress text on a UI layer and pools the text objects. The first child of this
 * object is the template. ShowTips reuses a pooled copy or clones the template, and a coroutine
 * for each tip returns it to the pool when its animation ends. Tips tied to a world position are
 * projected to the screen again every frame in Update, so they follow that spot as the camera
 * moves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

//任务提示栏
public class TaskTipsMgr : MonoBehaviour {
	
	private static TaskTipsMgr instance = null;
	public static TaskTipsMgr GetInstance()
	{
		if(instance == null)
		{
			instance = new TaskTipsMgr();
		}
		return instance;
	}

	public class TipsInfo
	{
		public GameObject obj;
		public Vector3 v3WorldPos;
		public bool bWorld;
	}
	
	private List<GameObject> m_listTipsObjCache = new List<GameObject>();
	private List<TipsInfo> m_listTips = new List<TipsInfo>();	//已经展示的提示信息

	private Transform m_trans;
	void Awake()
	{
		// A newer instance replaces the older one and destroys its component, so GetInstance
		// returns the object that woke last.
		if (null != instance && this != instance)
			Destroy(instance);
		instance = this;
		m_trans = transform;
		m_listTipsObjCache.Add(m_trans.GetChild(0).gameObject);
	}

	//播放提示动画
	IEnumerator playTipsAnim(TipsInfo info)
	{
		while(true)
		{
			yield return null;
			//播放动画,动画结束后删除
			AnimatorStateInfo animationState = info.obj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
			// normalizedTime reaches 1 once layer 0's current state has played through. The tip
			// then goes back to the pool and leaves the update list.
			if(animationState.normalizedTime>=1f)
			{	
				info.obj.SetActive(false);
				m_listTipsObjCache.Add(info.obj);
				m_listTips.Remove(info);
				break;
			}
		}
	}

	//检测世界坐标
	void Update()
	{
		for(int i=0;i<m_listTips.Count;++i)
		{
			if(m_listTips[i].bWorld)
			{
				Vector3 v3 = Camera.main.WorldToScreenPoint(m_listTips[i].v3WorldPos);
				m_listTips[i].obj.transform.position = v3;
			}
		}
	}

	public void ShowTips( Vector3 v3ScreenPos, string strText)
	{
		GameObject objTextNode = null;
		// The pool's index 0 holds the template and is never removed. With [template, a], nCount
		// is 1 and a is reused; with [template], nCount is 0 and a clone of the template is made.
		int nCount = m_listTipsObjCache.Count-1;

    	if (nCount >0) {
			objTextNode = m_listTipsObjCache [nCount];
			m_listTipsObjCache.RemoveAt (nCount);
		} else {
			objTextNode = (GameObject)Instantiate(m_listTipsObjCache[0]);
		}

		Text text = objTextNode.transform.GetChild(0).GetComponent<Text>();
		text.text = strText;
		objTextNode.transform.SetParent(m_trans);
		objTextNode.transform.position = v3ScreenPos;

		objTextNode.SetActive(true);

		TipsInfo info = new TipsInfo();
		info.obj = objTextNode;
		info.bWorld = false;
		m_listTips.Add(info);

		StartCoroutine("playTipsAnim", info);
	}

	public void ShowTips(Vector3 v3WorldPos, int nCurNum,int nFullNum)
	{
		// A count already past the required number shows no tip.
		if(nCurNum > nFullNum)
			return;

		GameObject objTextNode = null;
		int nCount = m_listTipsObjCache.Count-1;
		
		if (nCount >0) {
			objTextNode = m_listTipsObjCache [nCount];
			m_listTipsObjCache.RemoveAt (nCount);
		} else {
			objTextNode = (GameObject)Instantiate(m_listTipsObjCache[0]);
		}
		Text text = objTextNode.transform.GetChild(0).GetComponent<Text>();
		text.text = nCurNum+"/"+nFullNum;
		objTextNode.transform.SetParent(m_trans);
		Vector3 v3 = Camera.main.WorldToScreenPoint(v3WorldPos);
		objTextNode.transform.position = v3;
		//界面缩放
		objTextNode.transform.localScale = new Vector3(1,1,1);
		
		objTextNode.SetActive(true);
		
		TipsInfo info = new TipsInfo();
		info.obj = objTextNode;
		info.v3WorldPos = v3WorldPos;
		info.bWorld = true;
		m_listTips.Add(info);
		
		StartCoroutine("playTipsAnim", info);
	}
}
