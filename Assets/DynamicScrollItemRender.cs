/*
 * Render variant with a fixed 600 x 340 item size that swaps the stage background sprite on m_sr.
 */
using UnityEngine;

class DynamicScrollItemRender : DynamicScrollItem{
	
	/// <summary>
	/// m_sr has to be assigned before Start, because the base Start calls ChangeStage at once.
	/// </summary>
	public SpriteRenderer m_sr = null;

	protected override void initData()
	{
		base.initData();
		
		m_v2ItemSize = new Vector2(600, 340);
	}
	
	protected override void ChangeStage(int nStageId, float fX = -1.0f)
	{
		resetRenderSprite(nStageId);
	}
	
	private void resetRenderSprite(int nStageId)
	{
		Sprite sprite = Resources.Load("Texture/stage_bg/bg_stage_" + nStageId, typeof(Sprite)) as Sprite;
		m_sr.sprite = sprite;
	}
}
