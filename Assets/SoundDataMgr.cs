/*
 * Lazily created singleton that loads sound rows (name, resource, delay, volume) from
 * configs/Sound into a dictionary keyed by integer id on first GetInstance, then answers lookups
 * by id.
 */
using System.Collections.Generic;
using selneRo.Script.File;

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
    private Dictionary<int, SoundData> m_dictSoundData = new Dictionary<int, SoundData>();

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
        // One file for every language; unlike the item and plot tables, no _en variant is chosen.
        CSVReadMgr<SoundData>.ToGetDictionary(m_dictSoundData, "configs/Sound");
    }

    /// <summary>
    /// 获取音乐数据
    /// </summary>
    /// <param name="nSoundId"></param>
    /// <returns></returns>
    public SoundData GetSoundData(int nSoundId)
    {
        // An unknown id yields null rather than throwing.
        if (m_dictSoundData.ContainsKey(nSoundId))
            return m_dictSoundData[nSoundId];
        else
            return null;
    }
}
