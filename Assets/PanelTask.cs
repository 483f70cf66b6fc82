/*
 * Shows a stage's goal list, pauses the game while it is open, and hides it again after a few
 * seconds or when the close button is pressed. Start hooks up the buttons, fills in the goal names
 * once through setData, and deactivates the panel. ShowPanel refreshes the counters with setNum,
 * saves Time.timeScale, sets it to 0 and plays ShowTask. Update or the close button then calls
 * HidePanel, which restores the saved scale and plays HideTask, and checkHide deactivates the
 * panel when that clip ends. ShowComplete plays TaskComplete at normal speed, runs a callback near
 * its end, and from then on blocks HidePanel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using galvaTra.Audio;

public class PanelTask : MonoBehaviour 
{
    /// <summary>
    /// Seconds before the panel hides itself, measured with realtimeSinceStartup because
    /// Time.timeScale is 0 while the panel is shown.
    /// </summary>
    private const float m_fShowTime = 3.0f;

    Transform m_trans;
    Animator m_anim;
    /// <summary>
    /// Time.timeScale as it was when ShowPanel opened the panel, restored by HidePanel; it stays 0
    /// until ShowPanel first runs, and while it is 0 HidePanel leaves ForbitOperate set.
    /// </summary>
    float m_fTimeScaleBK;
    /// <summary>
    /// Set by ShowComplete and never cleared here; once true, HidePanel returns at once.
    /// </summary>
    bool m_bShowComplete;
    GameObject m_BtnClose;
    /// <summary>
    /// Real time at which ShowPanel opened the panel; 0 means no automatic hide is pending.
    /// </summary>
    float m_fTimeShowBeg;
    int m_nCurStageId;
    private bool m_bIsClickRet = false;

    /// <summary>
    /// The child names "Btn", "Btn_Return" and "Btn_Share" must exist. setData runs while the
    /// object is still active, and the panel is then switched off until ShowPanel or ShowComplete
    /// turns it on.
    /// </summary>
    void Start () 
    {
        m_trans = transform;
        m_anim = GetComponent<Animator> ();
        m_BtnClose = m_trans.Find ("Btn").gameObject;
        m_nCurStageId = PlayerDataMgr.GetInstance().CurStageId;
        EventTriggerListener triggerClose = EventTriggerListener.Get (m_BtnClose, true);
        triggerClose.onClick += HidePanel;

        EventTriggerListener triggerReturn = EventTriggerListener.Get(m_trans.Find("Btn_Return").gameObject, true);
        triggerReturn.onClick += OnClickReturn;

        EventTriggerListener triggerShare = EventTriggerListener.Get(m_trans.Find("Btn_Share").gameObject, true);
        triggerShare.onClick += OnClickShare;

        setData ();
        gameObject.SetActive (false);
    }

    /// <summary>
    /// Rewrites each goal's "done/needed" text from the live count. The '|' lists strIdArr and
    /// strNumArr run in parallel, so for ids "101|102" entry i of each list belongs to the same
    /// goal.
    /// </summary>
    void setNum()
    {
        StageCompleteDataMgr.StageCompleteData data= StageCompleteDataMgr.GetInstance().GetStageCompletInfo(m_nCurStageId);
        // The reach-the-exit goal (any other type, as in setData) has no counter to refresh.
        if (data != null && System.Enum.IsDefined(typeof(StageCompleteDataMgr.eStageCompleteType), data.nType))
        {
            string[] numStrArr = data.strNumArr.Split('|');
            string[] idStrArr = data.strIdArr.Split('|');
            // The task group is chosen by the number of goals, e.g. two ids select "Bg/Task2" with
            // children Tips1 and Tips2, the same group setData turned on.
            Transform taskTrans = m_trans.Find("Bg/Task"+idStrArr.Length);
            Transform tipsTrans = null;
            for (int i = 0; i < idStrArr.Length; ++i)
            {
                tipsTrans = taskTrans.Find("Tips"+(i+1));
				int num = StageCompleteDataMgr.GetInstance().GetCompleteNum((StageCompleteDataMgr.eStageCompleteType)data.nType, int.Parse(idStrArr[i]));
				int need = int.Parse(numStrArr[i]);
				// Caps the count at the target, so 7 kills against a target of 5 shows "5/5".
				num = num > need ? need : num;
                // Child 2 of each Tips row holds the counter; child 0 holds the verb and child 1
                // the target's name.
                tipsTrans.GetChild(2).GetComponent<Text>().text = num + "/" + numStrArr[i];
            }
        }
    }

    /// <summary>
    /// Fills the static goal text once, from Start. Both kill goal types share the kill wording,
    /// item goals use the find wording, and any other type is shown as a single reach-the-exit row.
    /// </summary>
    void setData()
    {
        StageCompleteDataMgr.StageCompleteData data= StageCompleteDataMgr.GetInstance().GetStageCompletInfo(m_nCurStageId);
        if (data != null)
        {
            string tipStr = string.Empty;
            switch ((StageCompleteDataMgr.eStageCompleteType)data.nType)
            {
                case StageCompleteDataMgr.eStageCompleteType.E_KILL_BOSS:
                {

                    if (LocalMgr.GetInstance().IsChinese)
                    {
                        tipStr = GlobalDefine.STR_KILL;
                    }
                    else
                    {
                        tipStr = GlobalDefine.STR_KILL_EN;
                    }
                    break;
                }
                case StageCompleteDataMgr.eStageCompleteType.E_KILL_MONSTER:
                {
                    if (LocalMgr.GetInstance().IsChinese)
                    {
                        tipStr = GlobalDefine.STR_KILL;
                    }
                    else
                    {
                        tipStr = GlobalDefine.STR_KILL_EN;
                    }
                    break;
                }
                case StageCompleteDataMgr.eStageCompleteType.E_COLLECT_PROP:
                {
                    if (LocalMgr.GetInstance().IsChinese)
                    {
                        tipStr = GlobalDefine.STR_FIND;
                    }
                    else
                    {
                        tipStr = GlobalDefine.STR_FIND_EN;
                    }
                    break;
                }
                default:
                {
                    // The exit goal always uses the one-row group, whatever strIdArr holds.
                    Transform taskTrans = m_trans.Find("Bg/Task1");
                    taskTrans.gameObject.SetActive(true);
                    Transform tipsTrans = taskTrans.Find("Tips1");
                    if (LocalMgr.GetInstance().IsChinese)
                    {
                        tipsTrans.GetChild(0).GetComponent<Text>().text = GlobalDefine.STR_FAXIAN;
                        tipsTrans.GetChild(1).GetComponent<Text>().text = GlobalDefine.STR_CHUKOU;
                    }
                    else
                    {
                        tipsTrans.GetChild(0).GetComponent<Text>().text = GlobalDefine.STR_FAXIAN_EN;
                        tipsTrans.GetChild(1).GetComponent<Text>().text = GlobalDefine.STR_CHUKOU_EN;
                    }
                    tipsTrans.GetChild(2).gameObject.SetActive(false);
                    // Returning here skips the id and count parsing below, which this goal type
                    // does not use.
                    return;
                }
            }

            string[] idStrArr = data.strIdArr.Split('|');
            string[] numStrArr = data.strNumArr.Split('|');
            Transform trans = m_trans.Find("Bg/Task"+idStrArr.Length);
            trans.gameObject.SetActive(true);
            Transform tipsTransTemp = null;
            for (int i = 0; i < idStrArr.Length; ++i)
            {
                tipsTransTemp = trans.Find("Tips"+(i+1));
                tipsTransTemp.GetChild(0).GetComponent<Text>().text = tipStr;
                // Item goals list item ids and every other type uses monster ids; the lookup result
                // is used without a null check.
                if (data.nType == (int)StageCompleteDataMgr.eStageCompleteType.E_COLLECT_PROP)
                {
                    ItemDataMgr.ItemData itemData = ItemDataMgr.GetInstance().GetItemData(int.Parse(idStrArr[i]));
                    tipsTransTemp.GetChild(1).GetComponent<Text>().text = itemData.name;
                }
                else
                {
                    MonsterDataMgr.MonsterData monsterData = MonsterDataMgr.GetInstance().GetMonsterData(int.Parse(idStrArr[i]));
                    tipsTransTemp.GetChild(1).GetComponent<Text>().text = monsterData.strName;
                }

                // Boss goals show no counter, so the name text is moved and widened over the
                // space the count would use.
                if (data.nType == (int)StageCompleteDataMgr.eStageCompleteType.E_KILL_BOSS)
                {
                    tipsTransTemp.GetChild(2).gameObject.SetActive(false);
                    RectTransform rect = tipsTransTemp.GetChild(1).GetComponent<RectTransform>();
                    rect.localPosition = new Vector3(55.47f,5,0);
                    rect.sizeDelta = new Vector2(340.73f,50);
                }
                else
                {
                    // The counter starts at zero; setNum replaces it with the real count each time
                    // the panel is shown.
                    tipsTransTemp.GetChild(2).GetComponent<Text>().text = "0/"+numStrArr[i];
                }
            }
        }
    }

    /// <summary>
    /// The activeSelf guard keeps a second call from saving the paused scale of 0 over the real
    /// backup.
    /// </summary>
    public void ShowPanel()
    {
        if (!gameObject.activeSelf)
        {
            AudioController.GetInstance().StopMoveSound();
            PlayerDataMgr.GetInstance().ForbitOperate = true;
            setNum();
            m_fTimeScaleBK = Time.timeScale; 
            Time.timeScale = 0;
            gameObject.SetActive (true);
            m_anim.Play ("ShowTask", 0, 0);
            // Update(0) applies the first frame of ShowTask right away instead of on the next
            // animator tick.
            m_anim.Update (0);
            m_BtnClose.SetActive (true);
            // Starts the clock that Update checks to close the panel automatically.
            m_fTimeShowBeg = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// For example, if the panel opened at real time 10.0 it hides once real time passes 13.0. It
    /// only hides if the close button is still active, that is, if HidePanel has not already run.
    /// The clock resets either way.
    /// </summary>
    void Update()
    {
        if (m_fTimeShowBeg != 0)
        {
            if (Time.realtimeSinceStartup - m_fTimeShowBeg> m_fShowTime)
            {
                if(m_BtnClose.activeSelf)
                {
                    HidePanel(null);
                }
                m_fTimeShowBeg = 0;
            }
        }
    }

    /// <summary>
    /// Waits at least one frame, then keeps waiting while the HideTask state is below
    /// normalizedTime 1. It ends as soon as the current state is anything other than HideTask.
    /// </summary>
    IEnumerator checkHide() 
    {
        AnimatorStateInfo stateInfo = new AnimatorStateInfo ();
        do
        {
            yield return null;
            stateInfo = m_anim.GetCurrentAnimatorStateInfo (0);
        } while(stateInfo.IsName("HideTask") && stateInfo.normalizedTime<1);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Called by the close button with that button, and by Update with null. SetActive(true) makes
    /// sure the object is active, which StartCoroutine needs.
    /// </summary>
    public void HidePanel(GameObject obj)
    {
        if (m_bShowComplete) return;
        if (m_fTimeScaleBK != 0)
        {
            PlayerDataMgr.GetInstance().ForbitOperate = false;
        }
        m_BtnClose.SetActive (false);
        gameObject.SetActive (true);
        m_anim.Play ("HideTask", 0, 0);
        m_anim.Update (0);
        Time.timeScale = m_fTimeScaleBK;
        // A pending checkHide is cancelled by StopAllCoroutines in ShowComplete, so the panel is
        // not switched off during the completion clip.
        StartCoroutine ("checkHide");
    }

    private void OnClickReturn(GameObject obj)
    {
        // The value is only stored here.
        m_bIsClickRet = true;

        if (null != SysSerMgr.Instance)
        {
            // Does nothing if SysSerMgr has no instance.
            SysSerMgr.Instance.DiscardRecord();
        }
    }

    private void OnClickShare(GameObject obj)
    {
        Debug.Log("OnClickShare");

        if (null != SysSerMgr.Instance)
        {
            SysSerMgr.Instance.DisplayRecord();
        }
    }

    /// <summary>
    /// Forces timeScale to 1 rather than the saved value, so the clip plays at normal speed. It
    /// calls the action once the state reaches 0.9 of its length, or as soon as the current state
    /// is no longer TaskComplete.
    /// </summary>
    IEnumerator chekComplete(System.Action action)
    {
        string strAnim = "TaskComplete";
        m_anim.Play (strAnim, 0, 0);
        m_anim.Update (0);
        Time.timeScale = 1;
        AnimatorStateInfo stateInfo = new AnimatorStateInfo ();
        do
        {
            yield return null;
            stateInfo = m_anim.GetCurrentAnimatorStateInfo (0);
        } while(stateInfo.IsName(strAnim) && stateInfo.normalizedTime<0.9f);
        action ();
    }

    /// <summary>
    /// Runs only once, because m_bShowComplete is never reset. It sets the flag before starting the
    /// coroutine, so a close click or the auto-hide during the clip is ignored.
    /// </summary>
    public void ShowComplete(System.Action action)
    {
        if (!m_bShowComplete)
        {
            PlayerDataMgr.GetInstance().ForbitOperate = true;
            AudioController.GetInstance().StopMoveSound();
            setNum();
            m_bShowComplete = true;
            gameObject.SetActive (true);
            AudioController.GetInstance().PlayEffect(68,1);
            StopAllCoroutines ();
            // The string overload passes the action as the coroutine's only argument.
            StartCoroutine ("chekComplete", action);
        }
    }
}
