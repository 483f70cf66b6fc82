/*
 * Lazily created singleton holding the player's state: stage progress, gold and play time (read
 * from PlayerPrefs in the constructor and written back by the GoldNum setter and AddTotalTime),
 * per-run flags reset by Dispose, buffs kept in its own BuffMgr, and the active player GameObject.
 * HP is shown by swapping bodies: m_listObjPlayer holds one object per HP level, and ChangeHpState
 * parks the active one off-screen and moves the matching one into its place. Hit, AddHp and Reborn
 * all lead into ChangeHpState, so m_ObjPlayer and the body list must be filled first, and Record
 * must run before Reborn.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 玩家数据管理
/// </summary>
public class PlayerDataMgr
{
    //当前朝向
    public enum ePlayerDirection
    {
       E_LEFT = 0,
       E_RIGHT,
    }

    //五个体型, 对应 prefab/player/player_s_0 .. player_s_4
    public enum eRoleType
    {
        eRoleType_Hero = 0,
        /// <summary>
        /// Values are explicit: Girl is 4, not 1.
        /// </summary>
        eRoleType_Girl = 4,
    }

    private static PlayerDataMgr instance = null;

    //朝向改变
    public delegate void NotifyChangeDireHandler();
    /// <summary>
    /// Static event raised by the CurDir setter; handlers stay attached until removed, even after
    /// their owner is destroyed.
    /// </summary>
    public static event NotifyChangeDireHandler OnNotifyChangeDire;
    
    #region 满血通知

    /// <summary>
    /// Raised only from ChangeHpState, when HP lands on 5.
    /// </summary>
    public static event NotifyChangeDireHandler OnNotifyMaxBody;
    #endregion

    //上一次关卡
    private int m_nLastStage = 0;
    public int LastStage
    {
        get { return m_nLastStage; }
        set { m_nLastStage = value; }
    }

    #region 临时存储，复活时使用

    private Vector2 m_v2RecordPos;
    private Rect m_RecordCameraRange;
    private RoleBase.eRoleState m_eRecordState;
    private int m_nRecordLevel;

    /// <summary>
    /// Snapshot used by Reborn; reads Camera.main at call time, so a main camera with a
    /// CameraController must exist, and without a prior call Reborn restores default values.
    /// </summary>
    public void Record(Vector2 v2Pos, RoleBase.eRoleState eState, int nLevel) 
    {
        m_v2RecordPos = v2Pos;
        m_eRecordState = eState;
        m_nRecordLevel = nLevel;
        m_RecordCameraRange = Camera.main.GetComponent<CameraController>().m_RectCameraMove;
    }

    #endregion

    #region 玩家当前所拥有的道具

    private PropBase.ePropType m_eCurPropType = PropBase.ePropType.E_PROP_HP;
    public PropBase.ePropType CurOwnPropType
    {
        get { return m_eCurPropType; }
        set { m_eCurPropType = value; }
    }

    #endregion

    //摇杆
    public EasyJoystick m_mainJoystick;

    #region 方向
    //方向
    private ePlayerDirection m_eCurDir = ePlayerDirection.E_RIGHT;

    public ePlayerDirection CurDir
    {
        get { return m_eCurDir; }
        set
        {
            // The event fires on every assignment, even when the direction does not change.
            m_eCurDir = value;
            if (OnNotifyChangeDire != null)
                OnNotifyChangeDire();
        }
    }

    #endregion

    //当前关卡
    private int m_nCurStageId = 2;

    public int CurStageId
    {
        get { return m_nCurStageId; }
        set 
        {
            m_nCurStageId = value; 
        }
    }

    //最大解锁关卡
    private int m_nMaxUnLockStageId = 1;

    public int MaxUnLockStageId
    {
        get { return m_nMaxUnLockStageId; }
        set
        {
            m_nMaxUnLockStageId = value;
        }
    }

    //使用水晶复活
    public bool m_bHasReborn = false;

    #region  相机参数
    
    private float m_fCameraWidth = 0;
    private float m_fCameraHeight = 0;
    public float CameraWidth 
    {
        get { return m_fCameraWidth; }
    }
    public float CameraHeight
    {
        get { return m_fCameraHeight; }
    }
    #endregion

    #region 关卡数据 

    //杀死怪物数
    private int m_nKilledNum = 0;
    //道具数量
    private int m_nPropNum = 0;

    public int KilledMonsNum
    {
        get { return m_nKilledNum; }
        set { m_nKilledNum = value; }
    }

    public int PropNum
    {
        get { return m_nPropNum; }
        set { m_nPropNum = value; }
    }

    #endregion

    #region 角色状态动画
    public UnityEngine.Animator m_animStage;
    public string m_strCurStageAnimName;
    #endregion

    #region 角色属性
    //血量
    private int m_nHp = 1;
    //攻击力
    private int m_nAtk = 1;
    //技能生效时长
    private float m_fSkillPlaySec = 10f;

    //禁止操作
    private bool m_bForbitOpe = false;
    //禁运动
    private bool m_bForbitMove = false;
    //禁止跳跃
    private bool m_bForbitJump = false;
    //禁止二段跳
    private bool m_bForbitDJump = false;

    //禁止游动速度
    private bool m_bForbitSwimSpeed = false;

    //禁止重力
    private bool m_bForbitGravity = false;

    //弹性碰撞状态
    private bool m_bIsElasticState = false;
    //无敌状态
    private bool m_bIsImmortal = false;

    public bool ForbitOperate
    {
        get { return m_bForbitOpe; }
        set
        {
            // endOperate runs on every assignment, true or false, and before the flag changes, so
            // it still sees the old value; ForbitMove uses the reverse order.
            if (m_ObjPlayer) m_ObjPlayer.GetComponent<PlayerController>().endOperate();
            m_bForbitOpe = value;
        }
    }

    public bool ForbitGravity
    {
        get { return m_bForbitGravity; }
        set { m_bForbitGravity = value; }
    }

    public bool IsElasticState
    {
        get { return m_bIsElasticState; }
        set { m_bIsElasticState = value; }
    }

    public bool Immortal
    {
        get { return m_bIsImmortal; }
        set { m_bIsImmortal = value; }
    }

    public bool ForbitMove
    {
        get { return m_bForbitMove; }
        set
        {
            m_bForbitMove = value;
            if (m_ObjPlayer) m_ObjPlayer.GetComponent<PlayerController>().endOperate();
        }
    }

    public bool ForbitSwimSpeed
    {
        get { return m_bForbitSwimSpeed; }
        set { m_bForbitSwimSpeed = value; }
    }

    public bool ForbitJump
    {
        get { return m_bForbitJump; }
        set { m_bForbitJump = value; }
    }

    public bool ForbitDJump
    {
        get { return m_bForbitDJump; }
        set { m_bForbitDJump = value; }
    }

    public int Hp
    {
        get { return m_nHp; }
        set { m_nHp = value; }
    }

    //鬼魂buff生效时攻击力翻倍
    public int Atk
    {
        get
        {
            // Doubles while an E_GHOST buff exists with a nonzero start time: base attack 3 reads
            // as 6. The setter stores the unscaled value.
            BuffMgr.BuffData buffData = GetInstance().GetBuffData(BuffMgr.eBuffType.E_GHOST);
            if (buffData != null && buffData.fTimeBeg != 0f)
                return m_nAtk * 2;
            else
                return m_nAtk;
        }
        set { m_nAtk = value; }
    }

    #endregion

    #region  剧情动画

    //是否播放终点场景进入动画
    private bool m_bEndSceneInAnim = false;

    public bool IsEndSceneIn
    {
        get { return m_bEndSceneInAnim; }
        set { m_bEndSceneInAnim = value; }
    }

    public GameObject m_objCameraWater;

    #endregion

    #region 剧情
    //获得剧情道具
    public bool m_bGetPlotProp = false;
    #endregion

    #region 游戏货币
    //金币数量
    private int m_nGoldNum = 0;
    //总时间
    private float m_fTotalTime = 0;

    public int GoldNum
    {
        get { return m_nGoldNum; }
        set
        {
            m_nGoldNum = value;
            // Every assignment is written to PlayerPrefs; the constructor sets the field directly,
            // so loading does not write back.
            PlayerPrefs.SetInt(GlobalDefine.DATA_GOLD_NUM, m_nGoldNum);
        }
    }

    /// <summary>
    /// 获取总时间（毫秒）
    /// </summary>
    public long GetTotalTime()
    {
        // Seconds to milliseconds, truncated: 12.3456 s gives 12345.
        return (long)(m_fTotalTime * 1000f);
    }

    public void AddTotalTime(float fTime)
    {
        m_fTotalTime += fTime;
        // Each call also writes the running total to PlayerPrefs.
        PlayerPrefs.SetFloat(GlobalDefine.DATA_TOTAL_TIME, m_fTotalTime);
    }
    #endregion

    #region Buff
    /// <summary>
    /// Always created here, so the null checks below never fail.
    /// </summary>
    private BuffMgr m_buffMgr = new BuffMgr();

    #endregion

    #region 角色对象
    //当前ID下的角色
    public GameObject m_ObjPlayer = null;
    /// <summary>
    /// One body per HP level: ChangeHpState uses index HP-1, so HP 5 needs five entries. Dispose
    /// clears the list.
    /// </summary>
    public List<GameObject> m_listObjPlayer = new List<GameObject>();
    #endregion

    //攻击间隔
    public float m_fTimeAtkSpace = 0.5f;

    //技能
    public SkillBase m_SkillBase = null;

    //新手引导动作
    public selneRo.Script.Battle.Effect.SpriteAction m_saGuide = null;

    public static PlayerDataMgr GetInstance()
    {
        if (instance == null)
        {
            instance = new PlayerDataMgr();
        }

        return instance;
    }

    public PlayerDataMgr()
    {
        // Camera factors come from fixed constants, not from the actual screen.
        GetCameraParam();

        // A saved last level wins; otherwise the configured start level is parsed with int.Parse,
        // which throws on a non-integer string. The field initializer 2 is therefore never seen.
        if (PlayerPrefs.HasKey(GlobalDefine.LAST_LEVEL))
            m_nCurStageId = PlayerPrefs.GetInt(GlobalDefine.LAST_LEVEL, 1);
        else
            m_nCurStageId = int.Parse(ConfigDataMgr.GetInstance().GetConfigData(ConfigDataMgr.eConfigType.E_N_BEGIN_LEVEL));

        // Missing keys default to unlocked stage 1, gold 0 and time 0.
        m_nMaxUnLockStageId = PlayerPrefs.GetInt(GlobalDefine.MAX_UNLOCKLEVEL, 1);
        m_nGoldNum = PlayerPrefs.GetInt(GlobalDefine.DATA_GOLD_NUM, 0);
        m_fTotalTime = PlayerPrefs.GetFloat(GlobalDefine.DATA_TOTAL_TIME, 0f);
    }

    #region 重置函数
    /// <summary>
    /// Resets per-run flags, counts, HP and attack to their starting values and clears the body
    /// list and all buffs; stage ids, gold, play time, m_ObjPlayer and the skill are left as they
    /// are, and the list must be refilled before HP changes again.
    /// </summary>
    public void Dispose() 
    {
        //当前朝向
        m_eCurDir = ePlayerDirection.E_RIGHT;
        //当前消灭数量
        m_nKilledNum = 0;
        m_bHasReborn = false;

        //当前道具数量
        m_nPropNum = 0;

        //血量
        m_nHp = 1;
        //攻击力
        m_nAtk = 1;

        //是否禁止操作
        m_bForbitOpe = false;
        //是否能操作 
        m_bForbitMove = false;
        //是否禁止跳跃
        m_bForbitDJump = false;
        //受攻击浮力增加
        m_bForbitSwimSpeed = false;
        //禁止重力
        m_bForbitGravity = false;
        //无敌状态
        m_bIsImmortal = false;
        //剧情动画
        m_bEndSceneInAnim = false;
        //重置剧情道具
        m_bGetPlotProp = false;
        //禁止玩家普通跳
        m_bForbitJump = false;
        //弹性状态
        m_bIsElasticState = false;
        //填装原型Player列表
        m_listObjPlayer.Clear();

        RemoveAllBuff();
    }

    #endregion

    #region 角色状态动画

    public void PlayStageAnim(string strAnimName)
    {
        if (m_animStage != null)
        {
            // Re-enables the animator in case it was turned off, then starts the state at time 0
            // on layer 0, restarting it even if already playing. With no animator nothing happens
            // and the stored name stays.
            m_animStage.enabled = true;
            m_animStage.Play(strAnimName, 0, 0f);
            m_strCurStageAnimName = strAnimName;
        }
    }
    #endregion

    /// <summary> 
    /// 获取摄像机宽高系数
    /// </summary>
    public void GetCameraParam()
    {
        // Height = 69.7 × tan(5.5°) ≈ 69.7 × 0.0963 ≈ 6.71; width = 6.71 × 1.78 ≈ 11.95.
        float fOS = 69.7f;
        float fAngle = 5.5f * Mathf.PI / 180;
        float fRate = 1.78f;
        m_fCameraHeight = fOS * Mathf.Tan(fAngle);
        m_fCameraWidth = m_fCameraHeight * fRate;

    }

    /// <summary>
    /// 受击
    /// </summary>
    /// <param name="nAttack"></param>
    /// <returns></returns>
    public bool Hit(int nAttack) 
    {
        //无敌状态不掉血
        if (m_bIsImmortal || m_bForbitOpe) return false;

        //检查使用Buff
        if (GetBuffData(BuffMgr.eBuffType.E_SHIELD) != null)
        {
            // A shield absorbs the whole hit: it is consumed, the effect plays and true is
            // returned with HP unchanged.
            RemoveBuff(BuffMgr.eBuffType.E_SHIELD);

            //播放掉血(加血)动效
            m_ObjPlayer.GetComponent<PlayerController>().PlayEffectHp(false);

            return true;
        }

        // nAttack only decides whether the hit is lethal; a surviving hit lowers HP by one step.
        // Hp 4, attack 2: 2 > 0, so HP becomes 3.
        int nHp = GetInstance().Hp - nAttack;
        PlayerController objPlayerCtrl = GetInstance().m_ObjPlayer.GetComponent<PlayerController>();
        if (nHp > 0)
        {
            GetInstance().ChangeHpState(false);
        }
        else
        {
            // Death happens only when the DATA_BUSI key is 0 or absent; otherwise the player
            // neither dies nor loses HP, yet true is still returned.
            if(PlayerPrefs.GetInt(GlobalDefine.DATA_BUSI, 0) == 0)
                objPlayerCtrl.SetRoleState(RoleBase.eRoleState.E_DIED);
        }

        return true;
    }

    /// <summary>
    /// 吃道具加生命
    /// </summary>
    public void AddHp()
    {
        //剧情过场不让吃
        if (m_bForbitOpe) return;

        int nHp = GetInstance().Hp + 1;
        // The HP cap is read and parsed from config on each call. With cap 5: Hp 4 gives 5 and
        // grows; Hp 5 gives 6 and nothing happens.
        int nHpNum = int.Parse(ConfigDataMgr.GetInstance().GetConfigData(ConfigDataMgr.eConfigType.E_N_PLAYER_STATE_NUM));
        //满血不生效
        if (nHp <= nHpNum)
        {
            GetInstance().ChangeHpState(true);
        }
    }

    /// <summary> 
    /// 改变hp状态
    /// </summary>
    /// <param name="bUp">是否升阶段</param>
    public void ChangeHpState(bool bUp, int nHp = 0)
    {
        //如果是复活使用传参
        if (nHp == 0)
        {
            // nHp 0 means a one-step change; any other value, such as Reborn's 1, sets HP
            // directly.
            if (bUp) m_nHp++;
            else m_nHp--;
        }
        else 
        {
            m_nHp = nHp;
        }


        PlayerController objPlayerCtrl = m_ObjPlayer.GetComponent<PlayerController>();

        Vector2 v2Vel = objPlayerCtrl.GetVelocity();

        //当前状态放在前面记住
        RoleBase.eRoleState eState = objPlayerCtrl.GetRoleState();
        // The old controller and its state are captured before the object is deactivated and
        // swapped out.
        m_ObjPlayer.SetActive(false);
        Vector3 v3Pos = m_ObjPlayer.transform.position;

        // For HP 1 to 5: attack becomes equal to HP, body HP-1 is placed 0.1 above the old spot
        // with its rotation, and the old body is parked at (-100,-100). If the target body is the
        // current one, it ends up parked. Any other HP value swaps nothing and attack stays.
        switch (m_nHp)
        {
            case 1:
                m_nAtk = 1;
                m_listObjPlayer[0].transform.position = new Vector3(v3Pos.x, v3Pos.y + 0.1f, v3Pos.z);
                m_listObjPlayer[0].transform.rotation = m_ObjPlayer.transform.rotation;
                m_ObjPlayer.transform.position = new Vector3(-100, -100, 0);
                m_ObjPlayer = m_listObjPlayer[0];
                break;
            case 2:
                m_nAtk = 2;
                m_listObjPlayer[1].transform.position = new Vector3(v3Pos.x, v3Pos.y + 0.1f, v3Pos.z);
                m_listObjPlayer[1].transform.rotation = m_ObjPlayer.transform.rotation;
                m_ObjPlayer.transform.position = new Vector3(-100, -100, 0);
                m_ObjPlayer = m_listObjPlayer[1];
                break;
            case 3:
                m_nAtk = 3;
                m_listObjPlayer[2].transform.position = new Vector3(v3Pos.x, v3Pos.y + 0.1f, v3Pos.z);
                m_listObjPlayer[2].transform.rotation = m_ObjPlayer.transform.rotation;
                m_ObjPlayer.transform.position = new Vector3(-100, -100, 0);
                m_ObjPlayer = m_listObjPlayer[2];
                break;
            case 4:
                m_nAtk = 4;
                m_listObjPlayer[3].transform.position = new Vector3(v3Pos.x, v3Pos.y + 0.1f, v3Pos.z);
                m_listObjPlayer[3].transform.rotation = m_ObjPlayer.transform.rotation;
                m_ObjPlayer.transform.position = new Vector3(-100, -100, 0);
                m_ObjPlayer = m_listObjPlayer[3];
                break;
            case 5:
                m_nAtk = 5;
                m_listObjPlayer[4].transform.position = new Vector3(v3Pos.x, v3Pos.y + 0.1f, v3Pos.z);
                m_listObjPlayer[4].transform.rotation = m_ObjPlayer.transform.rotation;
                m_ObjPlayer.transform.position = new Vector3(-100, -100, 0);
                m_ObjPlayer = m_listObjPlayer[4];
                
                //这时满血状态
                if (OnNotifyMaxBody != null)
                    OnNotifyMaxBody();

                break;
            default:
                break;
        }

        m_ObjPlayer.SetActive(true);
        PlayerController objPlayerCtrl2 = m_ObjPlayer.GetComponent<PlayerController>();
        objPlayerCtrl2.ResetController();
        objPlayerCtrl2.SetVelocity(new Vector2(0, 0));
        objPlayerCtrl2.SetRoleState(RoleBase.eRoleState.E_NORMAL);
        // A dead player comes back in E_NORMAL; any other prior state and PosState carry over. The
        // HP effect then plays only for one-step changes.
        if (eState != RoleBase.eRoleState.E_DIED)
        {
            objPlayerCtrl2.SetRoleState(eState);
            objPlayerCtrl2.PosState = objPlayerCtrl.PosState;
        }

        //非复活时播放血量变化动效
        if (nHp == 0) objPlayerCtrl2.PlayEffectHp(bUp);
    }

    /// <summary>
    /// 播放技能
    /// </summary>
    /// <param name="eType"></param>
    public void PlaySkill(SkillBase.eSkillType eType)
    {
        // Duration is always m_fSkillPlaySec, 10 seconds; m_SkillBase must be assigned first.
        m_SkillBase.PlaySkill(eType, m_fSkillPlaySec);
    }

    /// <summary>
    /// 添加buff
    /// </summary>
    /// <param name="type"></param>
    /// <param name="value"></param>
    /// <param name="effectTime"></param>
    public void AddBuff(BuffMgr.eBuffType type, float value, float effectTime)
    {
        if (m_buffMgr != null)
            m_buffMgr.Add(type, value, effectTime);
    }

    public void RemoveBuff(BuffMgr.eBuffType type)
    {
        if (m_buffMgr != null)
            m_buffMgr.Remove(type);
    }

    public void RemoveAllBuff()
    {
        if (m_buffMgr != null)
            m_buffMgr.RemoveAll();
    }

    public void StartEffectTime(BuffMgr.eBuffType type)
    {
        if (m_buffMgr != null)
            m_buffMgr.StartEffectTime(type);
    }

    public float GetBuffValue(BuffMgr.eBuffType type)
    {
        if (m_buffMgr != null)
            return m_buffMgr.GetBuffValue(type);
        return 0f;
    }

    public float GetBuffTimeBeg(BuffMgr.eBuffType type)
    {
        if (m_buffMgr != null)
            return m_buffMgr.GetBuffTimeBeg(type);
        return 0f;
    }


    public BuffMgr.BuffData GetBuffData(BuffMgr.eBuffType type)
    {
        if (m_buffMgr != null)
            return m_buffMgr.GetBuffData(type);
        return null;
    }

    /// <summary>
    /// 复活
    /// </summary>
    public void Reborn()
    {
        //人物属性重置并设置位置
        ChangeHpState(false, 1);
        // Fetched after ChangeHpState, so this is body 0's controller, not the one that died.
        PlayerController objCtrl = m_ObjPlayer.GetComponent<PlayerController>();
        objCtrl.Reborn(m_eRecordState, m_nRecordLevel);
        
        RemoveAllBuff();

        // The recorded position set next also brings body 0 back if ChangeHpState left it parked
        // at (-100,-100) because HP was already 1.
        m_bHasReborn = true;
        //设置复活位置
        m_ObjPlayer.transform.position = m_v2RecordPos;
        //设置相机跟随边界
        Camera.main.GetComponent<CameraController>().m_RectCameraMove = m_RecordCameraRange;

        //recover guide
        if (m_saGuide != null)
        {
            // Recorded level 0 stops the guide action; any other level restarts it.
            if (m_nRecordLevel == 0) m_saGuide.PlayStop();
            else m_saGuide.PlayRestart();
        }
    }
}
