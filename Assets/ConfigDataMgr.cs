/*
 * Loads game settings from text files under StreamingAssets into a string dictionary keyed by
 * eConfigType member names. The constructor reads the common file, where line order follows enum
 * order. ReadConfigsStage reads a stage file the same way for the stage range and overwrites the
 * values of any stage loaded earlier. GetConfigData returns the stored text, which callers parse.
 */
using System;
using UnityEngine;
using galvaTra.Audio;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// 配置数据管理对象
/// </summary>
public class ConfigDataMgr
{
    /// <summary>
    /// The numeric values decide which file line feeds each setting; the BEGIN/END members are
    /// excluded bounds, so inserting a member shifts every following line.
    /// </summary>
    public enum eConfigType
    {
        E_COMMON_CONFIG_BEGIN = 0,
        E_F_CAMERA_FOLLOW_RANGE_LEFT = 1,       // 照相机跟随X边界左
        E_F_CAMERA_FOLLOW_RANGE_RIGHT = 2,      // 照相机跟随X边界右
        E_F_CAMERA_FOLLOW_RANGE_DOWN = 3,       // 照相机跟随Y边界下
        E_F_CAMERA_FOLLOW_RANGE_UP = 4,         // 照相机跟随Y边界上
        E_F_PLAYER_SPPED_X = 5,                 // 玩家跑步速度X
        E_F_PLAYER_SPPED_Y = 6,                 // 玩家跑步速度Y
        E_N_BEGIN_LEVEL = 7,                    // 关卡开始页数
        E_F_PLYAER_LONGJUMP_SPEED = 8,          // 玩家长跳速度
        E_F_PLAYER_GRAVITY = 9,                 // 玩家自由落体的速度(小于0)
        E_F_FORCEX_IN_WATER = 10,               // 水中X轴位移速度
        E_F_DRAG_IN_WATER = 11,                 // 水中阻力
        E_F_SWIM_MAX_ROTATE = 12,               // 游泳水中最大的上升角度
        E_F_SWIM_SPEED = 13,                    // 游泳游动速度
        E_F_DROPRATE_ADD = 14,                  // 随着游戏时间道具掉落概率增加值
        E_F_CLIMB_SPEED = 15,                   // 攀爬速度
        E_COMMON_CONFIG_END = 16,
        E_CONFIG_STAGE_BEGIN = 17,
        E_F_CAMERA_MIN_POS_X = 18,              // 照相机越界区域
        E_F_CAMERA_MAX_POS_X = 19,              // 照相机越界区域
        E_F_CAMERA_MIN_POS_Y = 20,              // 照相机越界区域
        E_F_CAMERA_MAX_POS_Y = 21,              // 照相机越界区域
        E_F_PLAYER_BIRTH_POSX = 22,             // 主角出生位置
        E_F_PLAYER_BIRTH_POSY = 23,             // 主角出生位置
        E_N_COLLECT_NUM = 24,                   // 收集数量
        E_F_MIN_DIED_POSY = 25,                 // 最低死亡高度       
        E_N_PLAYER_STATE_NUM = 26,
        E_CONFIG_STAGE_END = 27,
    }

    public static ConfigDataMgr GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new ConfigDataMgr();
        }

        return m_instance;
    }

    private static ConfigDataMgr m_instance = null;

    /// <summary>
    /// Values are kept as text and keyed by the enum name from ToString.
    /// </summary>
    private Dictionary<string, string> m_dictConfig = new Dictionary<string, string>();

    public ConfigDataMgr()
    {
        ReadConfigsCommon();
    }

    private void ReadConfigsCommon()
    {
        Stream sRead = FS.LoadStreamFromStreamingAssetsPath("configs/common.config");
        StreamReader srConfig = new StreamReader(sRead);
        string myStr;
        for (int i = (int)eConfigType.E_COMMON_CONFIG_BEGIN + 1; i < (int)eConfigType.E_COMMON_CONFIG_END; i++)
        {
            myStr = srConfig.ReadLine();
            // A blank line, or null past the end of the file, logs an error and leaves that key
            // absent; later lines still map by position.
            if(!string.IsNullOrEmpty(myStr))
            {
                // Only the text before the first space is kept, so a line "12.5 left edge" stores
                // "12.5".
                m_dictConfig.Add(((eConfigType)i).ToString(), myStr.Split(' ')[0]);
            }
            else
                Debug.LogError("ReadConfigsCommon error!");
        }

        srConfig.Close();
        sRead = null;  
    }

    public void ReadConfigsStage(int nStageId)
    {
        // For example, nStageId 3 opens "configs/stage3.config".
        Stream sRead = FS.LoadStreamFromStreamingAssetsPath("configs/stage" + nStageId + ".config");
        StreamReader srConfig = new StreamReader(sRead);
        string myStr;
        // i runs from 18 to 26, which is nine lines, from E_F_CAMERA_MIN_POS_X to
        // E_N_PLAYER_STATE_NUM.
        for (int i = (int)eConfigType.E_CONFIG_STAGE_BEGIN + 1; i < (int)eConfigType.E_CONFIG_STAGE_END; i++)
        {            
            myStr = srConfig.ReadLine();
            if (!string.IsNullOrEmpty(myStr))
            {
                string sKey = (((eConfigType)i).ToString());
                // Overwriting lets a new stage replace the old values; a blank line in the new
                // file leaves the previous stage's value in place.
                if (!m_dictConfig.ContainsKey(sKey))
                    m_dictConfig.Add(((eConfigType)i).ToString(), myStr.Split(' ')[0]);
                else
                    m_dictConfig[sKey] = myStr.Split(' ')[0];
            }
            else
                Debug.LogError("ReadConfigsCommon error!");
        }

        srConfig.Close();
        sRead = null;
    }

    public string GetConfigData(eConfigType eType)
    {
        string sKey = eType.ToString();
        if (m_dictConfig.ContainsKey(sKey))
        {
            return m_dictConfig[sKey];
        }
        else
        {
            Debug.LogError("GetConfigData fail!");
            // A missing key yields "0", so parsing gives zero instead of throwing.
            return "0";
        }
    }
}
