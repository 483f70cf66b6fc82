/*
 * Keeps at most one buff per eBuffType, each holding a value, a start time and a duration. Add
 * creates or overwrites an entry with its start time reset to zero, and StartEffectTime later
 * stamps it with Time.time, so the timer starts separately from adding. Getters return 0 or null
 * for absent types, and nothing here expires a buff on its own.
 */
using System.Collections.Generic;
using UnityEngine;
using galvaTra;

/// <summary>
/// Buff管理类
/// </summary>
public class BuffMgr
{    
    /// <summary>
    /// Re-adding a type updates the existing BuffData object in place, so a reference obtained from
    /// GetBuffData sees the new values.
    /// </summary>
    private Dictionary<eBuffType, BuffData> m_dictBuff = new Dictionary<eBuffType, BuffData>();

    public class BuffData
    {
        public float fValue;
        /// <summary>
        /// Stays 0 until StartEffectTime is called for that type.
        /// </summary>
        public float fTimeBeg;
        public float fEffectTime;
    }

    public enum eBuffType
    {
        E_SLOW = 0,         // 减速
        E_CONFUSION = 1,    // 混乱
        E_ATTACK1 = 2,      // 道具-飞刀
        E_SHIELD = 3,       // 道具-护盾
        E_GHOST = 4,        // 道具-幽灵
    }

    /// <summary>
    /// 添加Buff
    /// </summary>
    /// <param name="type">类型</param>
    /// <param name="value">数值</param>
    /// <param name="effectTime">效果时间</param>
    public void Add(eBuffType type, float value, float effectTime)
    {
        if(m_dictBuff.ContainsKey(type))
        {
            m_dictBuff[type].fValue = value;
            // Re-adding a buff clears its start time, so it must be started again.
            m_dictBuff[type].fTimeBeg = 0.0f;
            m_dictBuff[type].fEffectTime = effectTime;
        }
        else
        {
            BuffData buffData = new BuffData();
            buffData.fValue = value;
            buffData.fTimeBeg = 0.0f;
            buffData.fEffectTime = effectTime;

            m_dictBuff.Add(type, buffData);
        }
    }

    /// <summary>
    /// 删除Buff
    /// </summary>
    /// <param name="type"></param>
    public void Remove(eBuffType type)
    {
        if (m_dictBuff.ContainsKey(type))
            m_dictBuff.Remove(type);
    }

    /// <summary>
    /// 删除所有Buff
    /// </summary>
    public void RemoveAll()
    {
        if (m_dictBuff != null)
            m_dictBuff.Clear();
    }

    /// <summary>
    /// 开启效果计时
    /// </summary>
    public void StartEffectTime(eBuffType type)
    {
        if (m_dictBuff.ContainsKey(type))
            m_dictBuff[type].fTimeBeg = Time.time;
    }

    /// <summary>
    /// 获取Buff数值
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public float GetBuffValue(eBuffType type)
    {
        if (m_dictBuff.ContainsKey(type))
        {
            return m_dictBuff[type].fValue;
        }

        // An absent buff and a buff with value 0 both give 0 here; use GetBuffData to tell them
        // apart.
        return 0.0f;
    }

    /// <summary>
    /// 获取Buff开始时间
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public float GetBuffTimeBeg(eBuffType type)
    {
        if (m_dictBuff.ContainsKey(type))
        {
            return m_dictBuff[type].fTimeBeg;
        }

        // Returns 0 both for an absent buff and for one that has not been started.
        return 0.0f;
    }

    /// <summary>
    /// 获取Buff数据
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public BuffData GetBuffData(eBuffType type)
    {
        if (m_dictBuff.ContainsKey(type))
        {
            return m_dictBuff[type];
        }

        return null;
    }
}
