/*
 * Lazily created singleton that, on first GetInstance, reads item rows from a CSV resource into a
 * dictionary keyed by integer id, then answers lookups by id.
 */
using System.Collections.Generic;
using selneRo.Script.File;

public class ItemDataMgr {

    /// <summary>
    /// 物品数据
    /// </summary>
    public class ItemData
    {

        //道具名字
        public string name;

        //资源名称
        public string resName;

        //物品类型 1复活 2无敌 3刺针头盔 4蜈蚣脚 5金币
        public int type;
    }

    private static ItemDataMgr instance = null;

    private Dictionary<int, ItemData> m_dictItemData = new Dictionary<int, ItemData>();

    public static ItemDataMgr GetInstance() 
    {
        if (instance == null) 
        {
            instance = new ItemDataMgr();
        }

        return instance;
    }

    public ItemDataMgr() 
    {
        loadItemData();
    }

    /// <summary> 
    /// 加载物品数据
    /// </summary>
    private void loadItemData() 
    {
        string loadPath = "configs/item";
        // Language is read once here: non-Chinese loads configs/item_en instead, and a later
        // language change does not reload the table.
        if (!LocalMgr.GetInstance().IsChinese) loadPath += "_en";
        CSVReadMgr<ItemData>.ToGetDictionary(m_dictItemData, loadPath);
    }

    /// <summary>
    /// 获取物品数据
    /// </summary>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public ItemData GetItemData(int itemId)
    {
        // An unknown id gives null, so callers must check the result.
        if (m_dictItemData.ContainsKey(itemId))
            return m_dictItemData[itemId];
        else
            return null;
    }
}
