using System.Collections.Generic;
using selneRo.Script.File;

/// <summary>
/// Lazy singleton of the sound table; one file serves every language.
/// </summary>
public class SoundDataMgr {

    /// <summary>
    /// 音效数据
    /// </summary>
    public class SoundData
    {

        //音效名称
        public string name;

        //资源名称
        public string resName;

        //延迟
        public float delay;

        //音量
        public float volume;
    }

    private static SoundDataMgr instance = null;
    private Dictionary<int, SoundData> m_dictItemData = new Dictionary<int, SoundData>();

    public static SoundDataMgr GetInstance() 
    {
        if (instance == null) 
        {
            instance = new SoundDataMgr();
        }

        return instance;
    }

    public SoundDataMgr() 
    {
        loadSoundData();
    }

    /// <summary>
    /// 加载音乐数据
    /// </summary>
    private void loadSoundData() {
        CSVReadMgr<SoundData>.ToGetDictionary(m_dictItemData, "configs/Sound");
    }

    /// <summary>
    /// 获取音乐数据
    /// </summary>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public SoundData GetSoundData(int itemId)
    {
        // Missing ids give null; callers must check before playing.
        if (m_dictItemData.ContainsKey(itemId))
            return m_dictItemData[itemId];
        else
            return null;
    }
}
