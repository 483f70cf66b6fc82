/*
 * Base component for every terrain piece, holding an eTerrType kind and a numeric id behind plain
 * properties. Subclasses in this document add behaviour, and TerrGenMgr assigns both values from
 * stage row names.
 */
using UnityEngine;

public class TerrBase : MonoBehaviour {
    /// <summary>
    /// Values count up by one from 1, so E_TERR_STEP is 2, E_TERR_TRIGGER_CAMERA_FOG is 29 and
    /// E_TERR_SHIP is 35. TerrGenMgr casts the number parsed from a row name straight to this enum,
    /// so inserting or reordering members changes what existing names mean. No member has the value
    /// 0.
    /// </summary>
    public enum eTerrType
    {
        E_TERR_GROUND = 1,                  // 地面
        E_TERR_STEP,                        // 踏板
        E_TERR_STAIR,                       // 梯子
        E_TERR_BROKEN_STEP,                 // 易碎的一体方块
        E_TERR_TRAP,                        // 夹子
        E_TERR_S_STEP,                      // 单跳台
        E_TERR_S_LADDER,                    // 单梯子
        E_TERR_TRAP_SURROUND,               // 环绕陷阱
        E_TERR_TRAP_SLOW,                   // 减速区域
        E_TERR_PENDULUM,                    // 摆动伤害移动地面
        E_TERR_COLLECT,                     // 收集道具
        E_TERR_END,                         // 过关
        E_TERR_TRAP_DIED,                   // 杀死陷阱
        E_TERR_DROPTRAP_AREA,               // 掉陷阱区
        E_TERR_ROPE,                        // 悬挂物
        E_TERR_ROTATION,                    // 旋转物
        E_TERR_MOVE,                        // 移动平台
        E_TERR_WHEEL,                       // 转轮
        E_TERR_TRAP_HURT,                   // 伤口
        E_TERR_TRAP_WEAK,                   // 虚弱
        E_TERR_TRAP_FREEZE,                 // 怪物冰冻区域
        E_TERR_TRAP_DIEDAREA,               // 怪物死亡区域
        E_TERR_OBSTACKE_LR,                 // 横行障碍物
        E_TERR_OBSTACKE_TB,                 // 纵向障碍物
        E_TERR_TRAP_CONFUSION,              // 怪物混乱区域
        E_TERR_FLOW,                        // 流动地域
        E_TERR_WATER,                       // 水地形
        E_TERR_REBORN,                      // 复活区
        E_TERR_TRIGGER_CAMERA_FOG,          // 照相机触发迷雾
        E_TERR_TRIGGER_CAMERA_MOVE,         // 照相机移动地区
        E_TERR_ELASTIC,                     // 弹性
        E_TERR_RAM,                         // 冲撞机
        E_TERR_ROCK,                        // 岩石
        E_TERR_BULLET_LR,                   // 横向子弹
        E_TERR_SHIP,                        // 船
    }


    /// <summary>
    /// Set only through TerrType, and TerrGenMgr overwrites it even on components that were already
    /// attached.
    /// </summary>
    private eTerrType m_eTerrType;

    private int m_nTerrId;

    public eTerrType TerrType
    {
        get { return m_eTerrType; }
        set { m_eTerrType = value; }
    }

    public int TerrId
    {
        get { return m_nTerrId; }
        set { m_nTerrId = value; }
    }

}
