/*
 * Background variant: each item is UI_SCALE.x wide and as tall as the screen's aspect ratio
 * requires, and its first child's Image shows the background sprite for the current stage id.
 */
using UnityEngine;

class DynamicScrollItemBg : DynamicScrollItem{
	
	protected override void initData()
	{
		base.initData();
		
		// Example: a 1920 x 1080 screen with a UI_SCALE.x of 1280 gives a height of 720.
		m_v2ItemSize = new Vector2(GlobalDefine.UI_SCALE.x, Screen.height * GlobalDefine.UI_SCALE.x / Screen.width);
		m_trans.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(m_v2ItemSize.x, m_v2ItemSize.y);
	}
	
	protected override void ChangeStage(int nStageId, float fX = -1.0f)
	{
		resetSprite(nStageId);
	}

	private void resetSprite(int nStageId)
	{
		// The path ends in the stage id, so a stage without a matching asset gives a null sprite.
		Sprite sprite = Resources.Load("Texture/stage_bg/bg_stage_" + nStageId, typeof(Sprite)) as Sprite;
		m_trans.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = sprite;
	}
}
