/*
 * Shared constants kept as public static fields: PlayerPrefs key names, scene names, object and
 * animation names, UI strings in Chinese with English counterparts, tuning numbers, store prices
 * and IDs, and three small enums. LocalMgr and PlayerDataMgr read several of the DATA_ keys to
 * load and save language, progress, gold and play time. None of the fields is readonly or const,
 * so any code can reassign them at run time and every later reader sees the new value. Changing a
 * key string makes values already saved under the old key unreachable.
 */
using UnityEngine;

/// <summary>
/// 全局使用的常量定义
/// </summary>
public class GlobalDefine
{
    //游戏上次关卡
    public static string LAST_LEVEL = "DATA_Last_Level";
    //最大解锁的关卡
    public static string MAX_UNLOCKLEVEL = "DATA_Max_UnLockLevel";

    //引导完成1
    public static string GUIDE_COMPLETE_1 = "DATA_Guide_Complete_1";

    //引导完成2
    public static string GUIDE_COMPLETE_2 = "DATA_Guide_Complete_2";

    //本地化语言英文
    public static string DATA_KEY_LAN_EN = "DATA_KEY_LAN_EN";

    
    //背景音乐开关
    public static string DATA_AUDIO_STATE = "DATA_AUDIO_STATE";
    
    //金币数量
    public static string DATA_GOLD_NUM = "Data_Gold_Num";

    //游戏总时间
    public static string DATA_TOTAL_TIME = "Data_Total_Time";

    //有关视屏广告
    public static string DATA_ADS_TIMES_DAY = "DATA_ADS_TIMES_DAY";
    /// <summary>
    /// Second ads key, paired with DATA_ADS_TIMES_DAY; as with every key here, stored data is found
    /// only by this exact string.
    /// </summary>
    public static string DATA_ADS_TIMES_RECORD_TIME = "DATA_ADS_TIMES_RECORD_TIME";

    //商业化数据
    public static string DATA_BUSI = "Data_Busi";

    //请求商业化数据URL
    public static string DATA_URL = "http://203.0.113.10:8090/";

    #region 关卡参数
    //加载界面
    public static string LEVEL_LOADING = "Loading";
    //战斗界面
    public static string LEVEL_BATTLE = "Battle_new";
     //主界面
    public static string LEVEL_MAIN = "Main";
    #endregion


    //水面特效材质名字
    public static string CAMEAR_WATER_NAME = "Camera_WaterWarn";

    //人物的身体
    public static string PLAYER_BODY = "Body2";

    //技能
    public static string ANIM_NAME_SKILL_DING = "Skill_Ding";
    public static string ANIM_NAME_SKILL_FLUSH = "Skill_Flush";
    public static string ANIM_NAME_SKILL_KILL = "Skill_Kill";

    //浮动提示
    public static string STR_TIPS_NO_OPEN = "暂未开放";

    #region 击杀状态栏  英文标记
    /// <summary>
    /// Chinese labels; each has an English twin below with the same name plus _EN, so add or rename
    /// them in pairs.
    /// </summary>
    public static string STR_KILL = "击杀";
    public static string STR_FIND = "寻找";
    public static string STR_FAXIAN = "发现";
    public static string STR_CHUKOU = "出口";

    public static string STR_KILL_EN = "Attack";
    public static string STR_FIND_EN = "Search";
    public static string STR_FAXIAN_EN = "Find";
    public static string STR_CHUKOU_EN = "Exit";
    #endregion

    //网络
    public static string STR_NET_ERROR = "网络未连接，请检查您的网络环境！";
    //单局额外复活次数上限
    public static string STR_REBORN_LIMIT = "单局复活次数已达上限";

    //看视频额外获取金币次数上限
    public static string STR_ADS_TIMES_LIMIT = "单局看视屏结束次数上限";
    //看视频获取金币播放的上限
    public static string STR_ADS_TIMES_LIMIT_DAY = "今日看视屏结束次数上限";
    //点击屏幕跳过
    public static string STR_CLICK_SKIP_EN = "Click to continue";


    //带添加的额外复活点的名字
    public static string STR_POINT_REBORN = "p_reborn";
    //钉子技能触发，碰撞体名字
    public static string STR_COLLIDER_DING = "collider_skill_ding";

    //NGUI 分辨率
    public static Vector2 UI_SCALE = new Vector2(1334, 750);

    //水面弹起高度
    public static float F_TERR_HIDE_SPACE = 20f;

    //camera出事大小
    public static float F_CAMERA_ORTSIZE = 4;

    //迷雾长度
    public static float F_FOG_SIZE = 0.606f;

    //攻击动作持续时长
    public static float F_HIT_TIME = 0.8f;
    public static float F_HIT_TIME_SPLIT = 0.1f;

    //钉子技能生效时长
    public static float F_TIME_DING_EFFECT = 7f;

    //游戏总的关卡数量
    public static int N_STAGE_NUM = 15; 
    //iOS的IAP商品价格 注意：Mono模式最多最多内联32个浮点数
    public static float[]  F_ARR_GOODS_PRICE_IOS = new float[4] { 1f, 6f, 12f, 25f };
    //iOS的IAP商品ID
    public static string[] ARR_IOS_PRODUCT_ID = new string[] { "com.prirera.monkey.1", "com.prirera.monkey.2", "com.prirera.monkey.3", "com.prirera.monkey.4" };

    //角色阵营
    public enum eCampType
    {
        /// <summary>
        /// The first member is explicitly 0 and the next follows as 1; inserting a member shifts
        /// the integer of every later one.
        /// </summary>
        E_CAMP_PLAYER = 0, //玩家
        E_CAMP_ENEMY, //敌人
    }
    /// <summary>
    /// 4种移动方向
    /// </summary>
    public enum eDirection 
    {
        /// <summary>
        /// Numbered 0 to 3 in the order left, right, up, down; any int stored or compared for them
        /// depends on this order.
        /// </summary>
        E_DIRE_L = 0, //左
        E_DIRE_R, //右
        E_DIRE_U, //上
        E_DIRE_D, //下
    }

    /// <summary>
    /// 伤害血量还是致死
    /// </summary>
    public enum eHurtType
    {
        /// <summary>
        /// E_DIED is 0 and E_HP is 1.
        /// </summary>
        E_DIED = 0, //致死
        E_HP, //血量
    }
}
