/*
 * Marks each stage child as passed, locked or selected. The state comes from the saved unlock
 * progress, and the selection follows the picker's selection event. Child i stands for stage i +
 * 1, and the handler is unsubscribed when the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageStateItemGroup : MonoBehaviour
{
    private Transform m_trans = null;

    private int m_nCurSelStage = 1;

    // Use this for initialization
    void Start()
    {
        m_trans = transform;
        SliderControl.OnNotifySelectStage += OnNotifySelectStage;

        // Zero-based index of the highest unlocked stage. Children before it get S_Pass, children
        // after it get S_Lock, and that child itself gets neither: with 3 unlocked, children 0 and
        // 1 pass, child 2 stays plain, and 3 onward are locked.
        int nMaxStage = PlayerDataMgr.GetInstance().MaxUnLockStageId - 1;
        for (int i = 0; i < GlobalDefine.N_STAGE_NUM; i++ )
        {
            if (i >= m_trans.childCount)
            {
                break;
            }

            if (i < nMaxStage)
            {
                m_trans.GetChild(i).Find("S_Pass").gameObject.SetActive(true);
            }
            else if (i > nMaxStage)
            {
                m_trans.GetChild(i).Find("S_Lock").gameObject.SetActive(true);
            }
        }

        int nStagID = PlayerDataMgr.GetInstance().CurStageId;
        if (nStagID > GlobalDefine.N_STAGE_NUM)
            nStagID = GlobalDefine.N_STAGE_NUM;
        // Marks the saved current stage, clamped to the stage count, as selected.
        OnNotifySelectStage(nStagID);
    }

    void OnDestroy()
    {
        SliderControl.OnNotifySelectStage -= OnNotifySelectStage;
    }

    private void OnNotifySelectStage(int nStageId)
    {
        if (m_trans != null)
        {
            // Ids beyond the child count are ignored, so the extra picker stop leaves the previous
            // mark in place.
            if (nStageId > m_trans.childCount) return;
            m_trans.GetChild(m_nCurSelStage - 1).Find("S_Sel").gameObject.SetActive(false);
            m_trans.GetChild(nStageId - 1).Find("S_Sel").gameObject.SetActive(true);
            m_nCurSelStage = nStageId;
        }
    }
}
