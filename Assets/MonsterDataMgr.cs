using System.Collections.Generic;
using selneRo.Script.File;

/// <summary>
/// Lazy singleton of the monster table, loaded once in the language chosen at first use.
/// </summary>
public class MonsterDataMgr {

    /// <summary>
    /// 怪物类型
    /// </summary>
    public enum eMonsterType
    {

        //猪1
        E_PIG_1 = 1,
        //猪2
        E_PIG_2,

        //鸟1
        E_BIRD_1,
         //鸟2
        E_BIRD_2,
         //鸟3
        E_BIRD_3,

        //白犀牛头目
        E_BOSS_RHINO,

        //鱼1
        E_FISH_1,
        //鱼2
        E_FISH_2,
        //鱼3
        E_FISH_3,

        //蛇1
        E_SNAKE_1,
        //蛇2
        E_SNAKE_2,
        //蛇3
        E_SNAKE_3,

        //金钱豹头目
        E_BOSS_LEOPARD,

        //蛇头目
        E_BOSS_SNAKE,

        //鱼4
        E_FISH_4,

        //魔，瘦子，巡逻1
        E_DEMON_THIN1,
        //魔，瘦子，巡逻2
        E_DEMON_THIN2,
        //胖魔1
        E_DEMON_FAT1,

        //魂师头目
        E_BOSS_HUNSHI,

        //坦克
        E_TANK,

        //蛇蜘蛛
        E_SPIDER,

        //蛇，远程1
        E_SNAKE_RANGED_1,

        //胖魔枪
        E_DEMON_FAT_GUN,

        //鸟人1
        E_BIRDMEN_1,
        //鸟人2
        E_BIRDMEN_2,
    }

    /// <summary>
    /// 怪物数据
    /// </summary>
    public class MonsterData
    {

        //怪物类型
        public int nType;
        //怪物名字
        public string strName;
        //资源名称对应路径
        public string strResName;

        //血量
        public int nHp;
        //攻击力
        public int nAttack;

        //base移动速度
        public float fSpeedX;
        //Y轴上爬跳的力
        public float fForceY;
        //攻击间隔
        public float fAtkTime;  

        //追击距离倍率
        public int nPursuit;

        //警戒范围
        public float fAlertRange;

        //出生范围 -代表从下往上 空代表上-下
        public string strBirthRangeY;

        //死亡掉落物品
        public string strDropItem;
        //掉落概率
        public string strDropRate;

        //运动开始时间间隔
        public string strRefreshTime;

        //动画速度
        public float m_fAnimSpeed;
        //追逐移动速度
        public float m_fPursuitSpeed;
        //追逐动画速度
        public float m_fPursuitAnimSpeed;
    }

    private static MonsterDataMgr instance = null;

    private Dictionary<int, MonsterData> m_dictMonsterData = new Dictionary<int, MonsterData>();

    public static MonsterDataMgr GetInstance() 
    {
        if (instance == null) 
        {
            instance = new MonsterDataMgr();
        }

        return instance;
    }

    public MonsterDataMgr() 
    {
        loadMonsterData();
    }

    /// <summary> 
    /// 加载怪物数据
    /// </summary>
    private void loadMonsterData() 
    {
        string loadPath = "configs/monster";
        // English players read configs/monster_en instead of configs/monster.
        if (!LocalMgr.GetInstance().IsChinese) loadPath += "_en";
        CSVReadMgr<MonsterData>.ToGetDictionary(m_dictMonsterData, loadPath);
    }

    /// <summary>
    /// 获取怪物数据
    /// </summary>
    /// <param name="monsterId"></param>
    /// <returns></returns>
    public MonsterData GetMonsterData(int monsterId)
    {
        // Ids are the table keys, not eMonsterType values; a missing id gives null.
        if (m_dictMonsterData.ContainsKey(monsterId))
        {
            return m_dictMonsterData[monsterId];
        }
        else
            return null;
    }
}
