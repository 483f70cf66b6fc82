/*
 * Records in PlayerPrefs whether each of seven UI buttons has been clicked at least once and
 * whether each of seven skills has been used at least once. A lazily created singleton loads all
 * fourteen flags into two lists when it is built. CheckClickState and CheckUseSkillState set a
 * flag and save it, then raise their group's static event when every flag in that group is set.
 */
using UnityEngine;
using System.Collections.Generic;
using galvaTra;

public class AchievementDataMgr
{
    private static AchievementDataMgr instance = null;
    public static AchievementDataMgr GetInstance()
    {
        // The first call runs the constructor, which reads every flag from PlayerPrefs.
        if(instance == null)
        {
            instance = new AchievementDataMgr();
        }
        return instance;
    }

    public enum eClickType
    {
        E_CLICK_PAUSE,
        E_CLICK_ZZR,
        E_CLICK_TASK,
        E_CLICK_SHOP,
        E_CLICK_AUDIO,
        E_CLICK_LEADERBORADS,
        E_CLICK_ACHIEVEMENTS,

        /// <summary>
        /// E_CLICK_END equals the member count (7) and is the loop bound in CheckClickState, so it
        /// must stay last and match the length of DATA_CLICK.
        /// </summary>
        E_CLICK_END,
    }

    public enum eUseSkillType
    {
        E_HUOYAN,
        E_FLUSH,
        E_KILL,
        E_WEAPON,
        E_SHIELD,
        E_DING,
        E_GHOST,

        E_USESKILL_END,
    }

    public delegate void NotifyClickEnd();
    public static event NotifyClickEnd OnNotifyClickEnd;
    public static event NotifyClickEnd OnNotifyUseSkillEnd;

    /// <summary>
    /// Key order must follow the enum values, since the enum value is used as the index; for
    /// example, E_CLICK_SHOP = 3 selects "DATA_CLICK_SHOP".
    /// </summary>
    private string[] DATA_CLICK = { "DATA_CLICK_PAUSE", "DATA_CLICK_ZZR", "DATA_CLICK_TASK", "DATA_CLICK_SHOP", "DATA_CLICK_AUDIO", "DATA_CLICK_LEADERBOARDS", "DATA_CLICK_ACHIEVEMENTS" };
    private string[] DATA_USE_SKILL = { "DATA_USE_HUOYAN", "DATA_USE_FLUSH", "DATA_USE_KILL", "DATA_USE_WEAPON", "DATA_USE_SHIELD", "DATA_USE_DING", "DATA_USE_GHOST" };

    /// <summary>
    /// Each entry is 0 or 1 and is indexed by enum value; a missing PlayerPrefs key loads as 0.
    /// </summary>
    private List<int> m_listIsClick = new List<int>();
    private List<int> m_listUseSkill = new List<int>();

    public AchievementDataMgr()
    {
        // 设置是否点击
        m_listIsClick.Add(PlayerPrefs.GetInt(DATA_CLICK[0], 0));
        m_listIsClick.Add(PlayerPrefs.GetInt(DATA_CLICK[1], 0));
        m_listIsClick.Add(PlayerPrefs.GetInt(DATA_CLICK[2], 0));
        m_listIsClick.Add(PlayerPrefs.GetInt(DATA_CLICK[3], 0));
        m_listIsClick.Add(PlayerPrefs.GetInt(DATA_CLICK[4], 0));
        m_listIsClick.Add(PlayerPrefs.GetInt(DATA_CLICK[5], 0));
        m_listIsClick.Add(PlayerPrefs.GetInt(DATA_CLICK[6], 0));

        // 设置是否使用技能
        m_listUseSkill.Add(PlayerPrefs.GetInt(DATA_USE_SKILL[0], 0));
        m_listUseSkill.Add(PlayerPrefs.GetInt(DATA_USE_SKILL[1], 0));
        m_listUseSkill.Add(PlayerPrefs.GetInt(DATA_USE_SKILL[2], 0));
        m_listUseSkill.Add(PlayerPrefs.GetInt(DATA_USE_SKILL[3], 0));
        m_listUseSkill.Add(PlayerPrefs.GetInt(DATA_USE_SKILL[4], 0));
        m_listUseSkill.Add(PlayerPrefs.GetInt(DATA_USE_SKILL[5], 0));
        m_listUseSkill.Add(PlayerPrefs.GetInt(DATA_USE_SKILL[6], 0));
    }

    public void CheckClickState(eClickType eType)
    {
        int nIndex = (int)eType;
        // Only the first time a flag goes from 0 to 1 is it saved and the group checked, so repeat
        // clicks do nothing and the event cannot fire again once all flags are set.
        if (m_listIsClick[nIndex] == 0)
        {
            m_listIsClick[(int)eType] = 1;
            PlayerPrefs.SetInt(DATA_CLICK[nIndex], 1);

            // Returns at the first unset flag, so the event is raised only by the call that sets
            // the last of the seven.
            for (int i = 0; i < (int)eClickType.E_CLICK_END; i++)
            {
                if (m_listIsClick[i] == 0) return;
            }

            // 成就任务完成
            if (OnNotifyClickEnd != null) OnNotifyClickEnd();
        }
    }

    public void CheckUseSkillState(eUseSkillType eType)
    {
        int nIndex = (int)eType;
        if (m_listUseSkill[nIndex] == 0)
        {
            m_listUseSkill[nIndex] = 1;
            PlayerPrefs.SetInt(DATA_USE_SKILL[nIndex], 1);

            // Same all-seven check as for clicks; the event fires only when the final skill flag
            // becomes 1.
            for (int i = 0; i < (int)eUseSkillType.E_USESKILL_END; i++)
            {
                if (m_listUseSkill[i] == 0) return;
            }

            // 成就任务完成
            if (OnNotifyUseSkillEnd != null) OnNotifyUseSkillEnd();
        }
    }
}
