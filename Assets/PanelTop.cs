/*
 * Shows a recording indicator in the top panel and switches SysSerMgr recording from a button.
 * Start finds the indicator and hides it, hooks up the button, and subscribes to
 * OnNotifyStartRecord. The indicator appears only when that notification arrives while the state
 * is e_RecrodIng, not straight from a click. A click during recording stops it and hides the
 * indicator at once.
 */
using UnityEngine;

public class PanelTop : MonoBehaviour
{
    Transform m_trans;
    GameObject m_objRecord;
    GameObject m_btnRecord;
    Animator m_anim;
    GameObject m_objRecordPoint;

    void Start()
    {
        m_trans = transform;
        m_objRecord = m_trans.Find("Record").gameObject;
        m_anim = m_objRecord.GetComponent<Animator>();
        m_objRecordPoint = m_objRecord.transform.Find("Image (3)").gameObject;
        m_objRecord.SetActive(false);
        m_btnRecord = m_trans.Find("Btn_Record").gameObject;
        EventTriggerListener.Get(m_btnRecord).onClick += OnClickRecord;

        if (null != SysSerMgr.Instance)
        {
            SysSerMgr.Instance.OnNotifyStartRecord += OnNotifyStartRecord;
        }
    }

    /// <summary>
    /// Removing the handler keeps SysSerMgr from calling into this object after it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (null != SysSerMgr.Instance)
        {
            SysSerMgr.Instance.OnNotifyStartRecord -= OnNotifyStartRecord;
        }
    }

    private void OnNotifyStartRecord()
    {
        if (SysSerMgr.Instance.m_eRecordState == SysSerMgr.eRecordState.e_RecrodIng)
        {
            if (null != m_objRecordPoint)
            {

                m_objRecordPoint.SetActive(true);
            }
            m_objRecord.SetActive(true);
            m_anim.enabled = true;
        }
    }

    /// <summary>
    /// Clicks in any state other than the two checked below do nothing.
    /// </summary>
    private void OnClickRecord(GameObject obj)
    {
        if (null != SysSerMgr.Instance)
        {
            if (SysSerMgr.Instance.m_eRecordState == SysSerMgr.eRecordState.e_RecordStop)
            {
                SysSerMgr.Instance.StartRecord();
            }
            else if (SysSerMgr.Instance.m_eRecordState == SysSerMgr.eRecordState.e_RecrodIng)
            {
                SysSerMgr.Instance.StopRecord();
                m_anim.enabled = false;
                m_objRecord.SetActive(false);
                if (null != m_objRecordPoint)
                {
                    
                    m_objRecordPoint.SetActive(false);
                }
            }
        }
    }
}
