/*
 * Drives a ram hazard. Every Animator under the parent is disabled at Start and all are enabled
 * together after m_fAnimSpeed seconds; the monster pause and resume notifications stop and restart
 * them. The Animator on the active object is read each Update to play a sound once per completed
 * animation loop. While the player's body overlaps the trigger, each frame whose loop phase lies
 * between 0.35 and 0.74 calls Hit with m_nAttack; leaving the trigger or the reborn notification
 * ends this.
 */
using UnityEngine;
using System.Collections;

public class TerrRam : TerrBase {
	
	public int m_nAttack = 1;
	public float m_fAnimSpeed = (float)1.00;
	public bool m_bHorizon = true;
	private Transform m_trans;
	private Transform m_transBody;
	
	private bool m_bIsInHurt = false;
	
	private int m_nCurNor = -1;
    private Animator[] m_animArr;
    private Animator m_anim;
    // Use this for initialization
	void Start () 
	{
		m_trans = transform;
        // The body collider is looked up under a sibling named ram, falling back to the parent's
        // second child; one of them must hold a BoxCollider2D.
        BoxCollider2D body = m_trans.parent.Find("ram").GetComponentInChildren<BoxCollider2D>();
        if (body == null)
            body = m_trans.parent.GetChild(1).GetComponentInChildren<BoxCollider2D>();
        m_transBody = body.transform;

        // 动画组件是冗余队列, 同时仅有一个启用
        m_animArr = m_trans.parent.GetComponentsInChildren<Animator>();
        for (int i = 0; i < m_animArr.Length; ++i)
        {
            // When several are active, the last one in the array is kept.
            if (m_animArr[i].gameObject.activeSelf) m_anim = m_animArr[i];
            m_animArr[i].enabled = false;
        }

        // A zero delay skips the coroutine, leaving every Animator disabled until a resume
        // notification.
        if( m_fAnimSpeed != (float)0.00)
		    StartCoroutine ("delayStartAnim", m_fAnimSpeed);
        
		PlayerController.OnNotifyReborn += new PlayerController.NotifyRebornHandler(OnNotifyReborn);
		PlayerController.OnNotifyMonsterPause += new PlayerController.NotifyMonsterPauseHandler(OnNotifyMonsterPause);
		PlayerController.OnNotifyMonsterResume += new PlayerController.NotifyMonsterResumeHandler(OnNotifyMonsterResume);
    }
	
	void OnDestroy()
	{
		PlayerController.OnNotifyReborn -= new PlayerController.NotifyRebornHandler(OnNotifyReborn);
		PlayerController.OnNotifyMonsterPause -= new PlayerController.NotifyMonsterPauseHandler(OnNotifyMonsterPause);
		PlayerController.OnNotifyMonsterResume -= new PlayerController.NotifyMonsterResumeHandler(OnNotifyMonsterResume);
	}
	
	IEnumerator delayStartAnim(float fSec )
	{
		yield return new WaitForSeconds (fSec);

        for (int i = 0; i < m_animArr.Length; ++i)
        {
            m_animArr[i].enabled = true;
        }
	}
	

    void OnNotifyMonsterPause()
    {
	    for (int i = 0; i < m_animArr.Length; ++i)
	    {
		    m_animArr[i].enabled = false;
	    }
    }

    void OnNotifyMonsterResume(int nValue)
    {
	    for (int i = 0; i < m_animArr.Length; ++i)
	    {
		    m_animArr[i].enabled = true;
	    }
    }
	
	void OnNotifyReborn(int nValue)
	{
		m_bIsInHurt = false;
	}

    // Update is called once per frame
    void Update()
    {
        AnimatorStateInfo stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
		// m_nCurNor starts at -1 so the first frame (time near 0) differs by 1 and plays the
		// sound; afterwards it holds the completed loop count, e.g. 2.1 against 2 does nothing,
		// 3.0 plays.
		if( Mathf.Abs(stateInfo.normalizedTime - m_nCurNor) >= (float)1.00 )
		{
			m_nCurNor = (int)stateInfo.normalizedTime;
            galvaTra.Audio.AudioController.GetInstance().PlayEffectSpace(44, m_trans.position);
        }

        if(m_bIsInHurt)
        {
		    // The remainder is the phase within the current loop, so damage is dealt on every
		    // frame inside the window, not once per swing.
		    float fNor = stateInfo.normalizedTime % (float)1.00;
		    if(fNor > (float)0.35 && fNor < (float)0.74)
		    {
			    PlayerDataMgr.GetInstance().Hit(m_nAttack);
		    }
        }
    }
	
	void OnTriggerEnter2D(Collider2D other) {
		if(other.name == GlobalDefine.PLAYER_BODY && other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform
			)
		{
			m_bIsInHurt = true;
		}
	}
	
	void OnTriggerExit2D(Collider2D other) {
		if(other.name == GlobalDefine.PLAYER_BODY && other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform
			)
		{
			m_bIsInHurt = false;
		}
	}
}
