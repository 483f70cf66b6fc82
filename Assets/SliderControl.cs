/*
 * Drives a horizontal stage picker whose scrollbar value runs from 0 to 1, with one stop per
 * unlocked stage. Arrow clicks and drag release pick a stage, raise the selection event and set a
 * target value. Update then eases the scrollbar to the target and shows the start and right
 * buttons once it settles. Pressing start latches the picker, plays the button animation and loads
 * the chosen stage after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using galvaTra.Audio;

public class SliderControl : MonoBehaviour
{
    public delegate void NotifySelectStage(int nStageId);
    public static event NotifySelectStage OnNotifySelectStage;
    private const float MOVE_SPEED = 1f;
    private const float SMOOTH_TIME = 0.2f;

    public GameObject m_BtnStart;
    public GameObject m_BtnRight;
    public Scrollbar m_Scrollbar;
    public ScrollRect m_ScrollRect;
    public AudioSource m_asBg;
    public Vector2 m_v2ItemSize;
    /// <summary>
    /// Adds one stop past the last stage when every stage is unlocked; that stop never shows the
    /// start button.
    /// </summary>
    public bool m_bShowWait = false;
    private bool mNeedMove = false;
    private float mTargetValue;
    private float mMoveSpeed = 0;
    private int m_nMaxUnLockStageId;        //最大解锁关卡 从1开始
    private int m_nCurSelectStage = 1;      //当前选中的位置

    /// <summary>
    /// With 5 stops this is 0.5/4 = 0.125 and the full spacing is 0.25, so stop i sits at 0.25 × (i
    /// − 1), from 0 up to 1.
    /// </summary>
    private float m_fSpaceX;                //scroll bar 每个关卡所占百比的一半
    private float m_fSpaceX2;               //scroll bar 每个关卡所占百比

    /// <summary>
    /// Latched by the start click; after that, every input handler returns at once.
    /// </summary>
    private bool m_bStart = false;          //是否已经进入游戏
    private float m_fTimeBeg = 0f;
	
    void Start()
    {
        m_nMaxUnLockStageId = PlayerDataMgr.GetInstance().MaxUnLockStageId;
        
        // Caps the stop count at the stage count, or one more when the extra wait stop is on.
        if (m_nMaxUnLockStageId >= GlobalDefine.N_STAGE_NUM)
        {
            if (m_bShowWait) m_nMaxUnLockStageId = GlobalDefine.N_STAGE_NUM + 1;
            else m_nMaxUnLockStageId = GlobalDefine.N_STAGE_NUM;
        }


        Transform trans = transform.Find("Grid");
        // The grid is widened so that each stop has one item width.
        trans.GetComponent<RectTransform>().sizeDelta = new Vector2(m_v2ItemSize.x * m_nMaxUnLockStageId, m_v2ItemSize.y);
        m_fSpaceX = (float)0.5 / (m_nMaxUnLockStageId - 1);
        m_fSpaceX2 = m_fSpaceX * 2;

        if (PlayerDataMgr.GetInstance().CurStageId > GlobalDefine.N_STAGE_NUM) PlayerDataMgr.GetInstance().CurStageId = GlobalDefine.N_STAGE_NUM;

        //滚动到当前关卡
        if (m_nMaxUnLockStageId != 1)
        {
            m_nCurSelectStage = PlayerDataMgr.GetInstance().CurStageId;
            mTargetValue = m_fSpaceX2 * (m_nCurSelectStage - 1);
            mNeedMove = true;
            if (OnNotifySelectStage != null) OnNotifySelectStage(m_nCurSelectStage);
        }
            
        //关卡个数小于3 隐藏多余的格子
        if (m_nMaxUnLockStageId < 3)
        {
            // Hides grid children 2 and 1 that have no stage: one stop hides both, and two stops
            // hide only child 2.
            for (int i = 2; i > 0; i--)
            {
                if(i > (m_nMaxUnLockStageId - 1))
                    trans.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    public void OnDragBegin()
    {
        if (m_bStart) return;
        if (m_BtnStart != null)
        {
            if (m_nMaxUnLockStageId != 1)
                m_BtnStart.SetActive(false);
        }
    }

    public void OnPointerDown()
    {
        if (m_bStart) return;
        if (m_nMaxUnLockStageId == 1) return;
        // Stops the automatic easing so it doesn't fight the user's drag.
        mNeedMove = false;
    }

    public void OnPointerUp()
    {
        if (m_bStart) return;
        if (m_nMaxUnLockStageId == 1) return;
        // Snaps to the first stop whose value plus half a spacing is at or above the scrollbar
        // value. With spacing 0.25 and a value of 0.4, stop 3 is the first whose limit (0.625) is
        // reached, so the target becomes 0.5.
        for (int i = 1; i <= m_nMaxUnLockStageId; i++)
        {
            float fTempV = m_fSpaceX2 * (i - 1);
            if (m_Scrollbar.value <= fTempV + m_fSpaceX)
            {
                mTargetValue = fTempV;
                m_nCurSelectStage = i;
                if (OnNotifySelectStage != null) OnNotifySelectStage(m_nCurSelectStage);
                break;
            }
        }
        
        mNeedMove = true;
        // Resetting the speed and the time base starts the ease from rest.
        mMoveSpeed = 0;
        m_fTimeBeg = 0f;
    }


    public void OnClickLeft()
    {
        if (m_bStart) return;
        AudioController.GetInstance().PlayEffect(EffectType.EFFECT_CHUSHENG_B, 1);
        if (m_nCurSelectStage > 1)
        {
            m_nCurSelectStage--;

            if (OnNotifySelectStage != null) OnNotifySelectStage(m_nCurSelectStage);

            mTargetValue -= m_fSpaceX2;

            if (m_BtnStart != null)
                m_BtnStart.SetActive(false);
            mNeedMove = true;

        }
    }


    public void OnClickRight()
    {
        if (m_bStart) return;

        AudioController.GetInstance().PlayEffect(EffectType.EFFECT_CHUSHENG_B, 1);

        if (m_nCurSelectStage < m_nMaxUnLockStageId)
        {
            mTargetValue += m_fSpaceX2;
            m_nCurSelectStage++;


            if (OnNotifySelectStage != null) OnNotifySelectStage(m_nCurSelectStage);

            if (m_BtnStart != null)
                m_BtnStart.SetActive(false);
            mNeedMove = true;

        }
    }

    IEnumerator delayLoading(float fSec)
    {
        yield return new WaitForSeconds(fSec);
        // The chosen stage is stored only after the delay.
        PlayerDataMgr.GetInstance().CurStageId = m_nCurSelectStage;
        PanelLoading.GetInstance().ShowPanel();
    }

    public void OnClickStart()
    {
        if (m_bStart) return;
        m_bStart = true;
        m_ScrollRect.enabled = false;

        AudioController.GetInstance().PlayEffect(EffectType.EFFECT_BTN_START, 1);
        if (m_asBg != null) m_asBg.Stop();

        Animator btnAnim = m_BtnStart.GetComponent<Animator>();
        btnAnim.Play("BtnStart_01_Back", 0, 0f);
        btnAnim.Update(0f);
        // Started by name, with a 1.3 s delay before loading.
        StartCoroutine("delayLoading",1.3f);
    }

    void Update()
    {
        //自动滚动至目标位
        if (mNeedMove)
        {
            // Within 0.01 of the target, the value snaps exactly to the stop and easing ends.
            if (Mathf.Abs(m_Scrollbar.value - mTargetValue) < 0.01f)
            {
                m_Scrollbar.value = mTargetValue;
                mNeedMove = false;
                m_fTimeBeg = 0f;
                {
                    // The buttons come back only on a real stage, so the extra wait stop keeps
                    // them hidden.
                    if (m_nCurSelectStage <= GlobalDefine.N_STAGE_NUM)
                    {
                        if (m_BtnStart != null)
                            m_BtnStart.SetActive(true);

                        if (m_BtnRight != null)
                            m_BtnRight.SetActive(true);
                    }
                    
                }
            }
            else
            {
                float fTimeSpace = 0f;
                float fTimeCur = Time.realtimeSinceStartup;
                // The first frame of a move only records the time and passes a zero delta, so
                // nothing moves until a real interval exists.
                if (m_fTimeBeg != 0f)
                {
                    fTimeSpace = fTimeCur - m_fTimeBeg;
                }

                // The delta comes from realtimeSinceStartup, so the easing ignores the time scale;
                // speed is capped at 2 per second.
                float fVal = Mathf.SmoothDamp(m_Scrollbar.value, mTargetValue, ref mMoveSpeed, SMOOTH_TIME, 2f, fTimeSpace);

                m_fTimeBeg = fTimeCur;

                m_Scrollbar.value = fVal;

            }
            return;
        }
        else
        {
            //用户手动滚动
            if (m_nCurSelectStage > GlobalDefine.N_STAGE_NUM)
            {
                if (m_BtnRight != null)
                    m_BtnRight.SetActive(false);

                if (m_BtnStart != null)
                    m_BtnStart.SetActive(false);
            }
        }

        
    }
}
