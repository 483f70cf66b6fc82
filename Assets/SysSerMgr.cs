/*
 * Tracks recording state around the Android recorder in one scene object that persists across
 * scene loads. StartRecord moves the state from Stop to Ready and starts the native recorder.
 * OnNotifyStartRecordResult then takes a result string, sets Recording on "0" or Stop otherwise,
 * and raises OnNotifyStartRecord. Discard and display reach the native side only while stopped.
 */
using UnityEngine;

public class SysSerMgr : MonoBehaviour 
{
    public delegate void NotifyHandler();
    public enum eRecordState
    {
        e_RecordReady = 0,
        e_RecrodIng,
        e_RecordStop,
    };
    public NotifyHandler OnNotifyStartRecord;
    public eRecordState m_eRecordState = eRecordState.e_RecordStop;
    public bool m_bHasRecord;
    public static SysSerMgr Instance;
    void Awake()
    {
        // A second copy destroys its own GameObject at once, so only the first instance is kept.
        if (Instance != null)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    void Start () 
    {
		
	}

    public void Dispose()
    {
        m_bHasRecord = false;
        m_eRecordState = eRecordState.e_RecordStop;
    }
    public void StartRecord()
    {
        // A start while Ready or Recording is ignored, which blocks a second native start before
        // the result arrives.
        if(m_eRecordState == eRecordState.e_RecordStop)
        {
            m_eRecordState = eRecordState.e_RecordReady;
            SysSer.StartRecord();
        }
    }

    public void StopRecord()
    {
        SysSer.StopRecord();
        m_eRecordState = eRecordState.e_RecordStop;
    }

    public void DiscardRecord()
    {
        if (m_eRecordState == eRecordState.e_RecordStop)
        {
            SysSer.DiscardRecord();
        }
        else
        {
            // While Ready or Recording this only stops the recording and sets Stop, so a second
            // call is needed to discard it.
            StopRecord();
        }
    }

    public void DisplayRecord()
    {
        if (m_eRecordState == eRecordState.e_RecordStop)
        {
            SysSer.DisplayRecord();
        }
        else
        {
            StopRecord();
        }
    }

    /// <summary>
    /// 开始录屏回调
    /// </summary>
    /// <param name="strParam"></param>
    public void OnNotifyStartRecordResult(string strParam)
    {
        if (strParam.Equals("0"))
        {
            m_eRecordState = eRecordState.e_RecrodIng;
            // This flag is set only here and cleared only by Dispose.
            m_bHasRecord = true;
        }
        else
        {
            m_eRecordState = eRecordState.e_RecordStop;
        }
        if (OnNotifyStartRecord != null)
        {
            OnNotifyStartRecord();
        }
    }
}
