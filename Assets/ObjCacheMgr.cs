/*
 * Lazily created single cache that maps resource paths to Unity objects; Dispose destroys every
 * cached object at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjCacheMgr
{
    private static ObjCacheMgr m_instance = null;
    public static ObjCacheMgr GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new ObjCacheMgr();
        }

        return m_instance;
    }

    public ObjCacheMgr()
    {
        m_dictPool =new Dictionary<string, UnityEngine.Object>();
    }

    private Dictionary<string, UnityEngine.Object> m_dictPool = null;

    public void SetObject(string strResPath, UnityEngine.Object obj)
    {
        // Replacing an entry drops the old object from the cache without destroying it, so Dispose
        // no longer reaches it.
        if (m_dictPool.ContainsKey(strResPath))
            m_dictPool.Remove(strResPath);

        m_dictPool.Add(strResPath, obj);
    } 

    public UnityEngine.Object GetObject(string strResPath)
    {
        if (m_dictPool.ContainsKey(strResPath))
            return m_dictPool[strResPath];

        // A missing path returns null, the same as a path cached with a null object.
        return null;
    }

    public void Dispose()
    {
        foreach (string key in m_dictPool.Keys)
        {
            UnityEngine.Object obj = m_dictPool[key];
            if (obj != null) GameObject.Destroy(obj);
        }

        m_dictPool.Clear();
    }
}
