/*
 * Base for recycled stage items in a horizontal scroller. Start clamps the stage count to the
 * unlocked range, lets the subclass set m_v2ItemSize through initData, derives the jump thresholds
 * and shows the first stage. Each frame Update measures how far the item has drifted within the
 * scroll view. Past the threshold it moves its stage id by 3 and reloads content through
 * ChangeStage, then snaps the item to that stage's slot.
 */
using UnityEngine;

class DynamicScrollItem : MonoBehaviour {
	public int m_nStageId = 0;
	private int m_nStageNum = 0;
	
	public bool m_bShowWait = false;
	
	protected Transform m_trans;
	private Transform m_transSR;
	private float m_fInitLocalPosX = 0.0f;
		
	protected Vector2 m_v2ItemSize;
	private float m_fAddSpace = 0;	//判定阈值
	private float m_fLimitSpace = 0;	//调整安全线
		
	// Use this for initialization
	void Start () {
		m_trans = transform;
		m_transSR = m_trans.parent.parent;
		m_fInitLocalPosX = m_trans.parent.GetChild(0).localPosition.x;
		
		m_nStageNum = PlayerDataMgr.GetInstance().MaxUnLockStageId;
		// When every stage is unlocked, m_bShowWait adds one extra slot past the last stage.
		if (m_nStageNum >= GlobalDefine.N_STAGE_NUM)
		{
			if (m_bShowWait)
				m_nStageNum = GlobalDefine.N_STAGE_NUM + 1;
			else
				m_nStageNum = GlobalDefine.N_STAGE_NUM;
		}
		
		
		// initData must run before the thresholds are computed, because it is what sets
		// m_v2ItemSize.
		initData();
		
		m_fAddSpace = 3 * m_v2ItemSize.x;	//判定阈值
		// Example: an item width of 600 gives m_fAddSpace 1800 and m_fLimitSpace 902.
		m_fLimitSpace = m_fAddSpace / 2 + 2;	//调整安全线：一般情况最多错位两个格子中的一半
		
		ChangeStage(m_nStageId);
	}
	
	protected virtual void initData()
	{}
	
	protected virtual void ChangeStage(int nStageId, float fX = -1f)
	{}
	
	// Update is called once per frame
	void Update () {
		//需要判定mapItem在父节点下的相对横坐标nSRDis，调整时同时改变mapItem屏幕内节点和mapItem总童工、类容id，并调整mapItem位置
		float fSRPosX = m_transSR.InverseTransformPoint(m_trans.position).x;	//父节点锚点在某节点下坐标
		float fSRDis = fSRPosX - m_transSR.localPosition.x;	//当前父节点往左位置：负值
		
		
		int nTemp;
		// A drift far to the left moves the item to a later stage, but never past m_nStageNum.
		if (fSRDis < -m_fLimitSpace)
		{
			nTemp = m_nStageId + 3;
			if (nTemp <= m_nStageNum)
			{
				m_nStageId = nTemp;
				ChangeStage(m_nStageId, m_trans.localPosition.x);
			}
		}
		else if (fSRDis > m_fLimitSpace)
		{
			nTemp = m_nStageId - 3;
			// Stage ids start at 1, so a backward step that would reach 0 or less is skipped.
			if (nTemp > 0)
			{
				m_nStageId = nTemp;
				ChangeStage(m_nStageId, m_trans.localPosition.x);
			}
		}
		
		// The slot is (id - 1) widths from the first sibling. Example: stage 4, width 600, first
		// sibling at 0 gives x = 1800.
		m_trans.localPosition = new Vector3((m_nStageId - 1) * m_v2ItemSize.x + m_fInitLocalPosX, m_trans.localPosition.y, m_trans.localPosition.z); //调整
	}
}
