/*
 * Acts by m_eType when the player's trigger collider enters. E_NORMAL, once per instance, adds a
 * SpriteAction to m_objEffect, starts it toward m_v2GuideDst, stores it in PlayerDataMgr.m_saGuide
 * and blocks input for one second. The other types act on that stored guide: stop it, restart it,
 * or end it with m_strTriAnimName. Ending with an animation name also blocks input, which this
 * class does not release.
 */
using UnityEngine;
using System.Collections;
using selneRo.Script.Battle.Effect;

public class TerrTriggerSprite : TerrBase 
{
    public enum eTriggerType
    {
        E_NORMAL,        // 正常显示
        E_STOP,         // 背景停止
        E_END,          // 引导结束
        E_RESTART,      // 背景恢复
    }

	public GameObject m_objEffect;
    public eTriggerType m_eType = eTriggerType.E_NORMAL;

	public Vector2 m_v2GuideDst;

    public string m_strTriAnimName = "";    // 紧接着触发的剧情动画

    /// <summary>
    /// Keeps E_NORMAL from creating a second guide on later entries.
    /// </summary>
    private bool m_bTrigger = false;

	private Transform m_trans;
	// Use this for initialization
	void Start () 
	{
		m_trans = transform;
	}

	void OnDestroy()
	{
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform && other.isTrigger )
		{
            if (m_eType == eTriggerType.E_NORMAL && m_bTrigger == false)
            {
                m_bTrigger = true;
                if (m_eType == eTriggerType.E_NORMAL)
                    generateSprite();

                StartCoroutine("forbitOperate", 1.0f);
            }
            // 引导需要，卸载引导
            if (PlayerDataMgr.GetInstance().m_saGuide != null )
            {
                if (m_eType == eTriggerType.E_STOP)
                {
                    PlayerDataMgr.GetInstance().m_saGuide.PlayStop();
                }
                else if (m_eType == eTriggerType.E_RESTART)
                {
                    PlayerDataMgr.GetInstance().m_saGuide.PlayRestart();
                }
                else if (m_eType == eTriggerType.E_END && PlayerDataMgr.GetInstance().m_saGuide != null)
                {
                    PlayerDataMgr.GetInstance().m_saGuide.PlayEnd(m_strTriAnimName);

                    // With an empty name only the guide ends and input stays as it was.
                    if (m_strTriAnimName != "")
                        PlayerDataMgr.GetInstance().ForbitOperate = true;
                }
            }
		}
	}

    IEnumerator forbitOperate(float fSec)
    {
        PlayerDataMgr.GetInstance().ForbitOperate = true;
        yield return new WaitForSeconds(fSec);
        // Input is unblocked after the delay even if other code blocked it meanwhile.
        PlayerDataMgr.GetInstance().ForbitOperate = false;
    }

	private void generateSprite()
	{
		if (m_objEffect != null)
		{
			SpriteAction sa = m_objEffect.AddComponent<SpriteAction>();
			// 修改速度
			sa.StartGuide(m_v2GuideDst, new Vector2(m_trans.position.x+2, m_trans.position.y));

			// 保存，用于关闭
			PlayerDataMgr.GetInstance().m_saGuide = sa;
		}
	}
}
