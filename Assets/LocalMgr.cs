/*
 * Lazily created singleton that decides once, at construction, whether text is Chinese: true for
 * SystemLanguage.Chinese or ChineseSimplified, but false whenever the DATA_KEY_LAN_EN PlayerPrefs
 * key exists, whatever value it holds.
 */
using UnityEngine;

/// <summary>
/// 切换语言管理
/// </summary>
public class LocalMgr
{

    private static LocalMgr instance = null;

    //是否中文
    private bool m_bChinese;

    public bool IsChinese 
    {
        get { return m_bChinese; }
    }

    //地区是否是中国
    private bool m_bIsRmb;

    public bool IsRmb 
    {
        get { return m_bIsRmb; }
    }

    public static LocalMgr GetInstance()
    {
        if (instance == null)
        {
            instance = new LocalMgr();
        }

        return instance;
    }

    public LocalMgr() 
    {
        SystemLanguage language = Application.systemLanguage;
        // ChineseTraditional is not in this test, so it counts as non-Chinese.
        if (language == SystemLanguage.Chinese || language == SystemLanguage.ChineseSimplified)
        {
            m_bChinese = true;
        }
        else
            m_bChinese = false;

        //首先存储的本地数据优先
        if (PlayerPrefs.HasKey(GlobalDefine.DATA_KEY_LAN_EN)) m_bChinese = false;

        // Set unconditionally, so IsRmb is always true.
        m_bIsRmb = true;
    }

}
