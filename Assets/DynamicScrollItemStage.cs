/*
 * Stage variant: each item is UI_SCALE.y tall and as wide as the screen's aspect ratio requires,
 * and stage changes go to the SetImageStageLan on the same object.
 */
using UnityEngine;

class DynamicScrollItemStage : DynamicScrollItem {
	
	protected override void initData()
	{
		base.initData();
		
		m_v2ItemSize = new Vector2(Screen.width * GlobalDefine.UI_SCALE.y / Screen.height, GlobalDefine.UI_SCALE.y);
	}
	
	protected override void ChangeStage(int nStageId, float fX = -1.0f)
	{
		this.GetComponent<SetImageStageLan>().SetStage(nStageId);
	}
}
