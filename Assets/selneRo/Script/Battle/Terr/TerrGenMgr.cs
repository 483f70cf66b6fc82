/*
 * A lazily created singleton that prepares a stage's terrain and then shows only the pieces near
 * the player. BgAddComponent must run first: it stores the stage, attaches scrolling and ground
 * components, and through terrBlockComponent fills m_listTerr sorted by x. FindLatestObjIndex
 * scans the whole list for the entry nearest the player in x. The DynamicShowTerr coroutine then
 * walks outward from that entry, toggling pieces by distance and updating the index as it goes.
 * Dispose empties the list, and ReActiveStage turns every terrain piece back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace selneRo.Script.Battle.Terr
{
    public class TerrGenMgr
    {
        private GameObject m_objStage = null;

        /// <summary>
        /// 地形信息
        /// </summary>
        public class TerrPosInfo
        {
            public Vector2  position;
            public GameObject obj;

        }
        /// <summary>
        ///  地形单件列表
        /// </summary>
        private List<TerrPosInfo> m_listTerr = new List<TerrPosInfo>();

        /// <summary>
        ///  最近的一个方块的位置
        /// </summary>
        private int m_nLastObjIdx = 0;

        private static TerrGenMgr m_instance = null;

    /**
        *  单件模式
        * 
        */ 
        public static TerrGenMgr GetInstance()
    {
	        if (m_instance == null)
	        {
		        m_instance = new TerrGenMgr();
	        }
	        return m_instance;
    }

	    public void Dispose()
	    {
		    m_listTerr.Clear();
            m_nLastObjIdx = 0;
	    }

        public void ReActiveStage()
        {
            // Turns on every child of every row under terr, including pieces that DynamicShowTerr
            // has hidden.
            Transform objTerrParent = m_objStage.transform.Find("terr");
            Transform objTerrRow = null;
            Transform objTerrSingle = null;
            // 激活地形对象
            for (int i = 0; i < objTerrParent.childCount; i++)
            {
                objTerrRow = objTerrParent.GetChild(i);

                for (int j = 0; j < objTerrRow.childCount; j++)
                {
                    objTerrSingle = objTerrRow.GetChild(j);
                    objTerrSingle.gameObject.SetActive(true);
                }
            }
        }

	    public void BgAddComponent(GameObject objStage)
	    {
            m_objStage = objStage;
            Transform objMap = objStage.transform.Find("map");
    
            if(objMap != null)
            {	
                for(int i = 0;i < objMap.childCount;i++)
                {
                    Transform transChild = objMap.GetChild(i);


                    if (transChild.name.Contains("WX"))
                    {
                        TerrScrollScript scrollScript = transChild.gameObject.AddComponent<TerrScrollScript>();
                        scrollScript.m_V3FollowCameraRate .x= 1.0f;
                        scrollScript.m_V3FollowCameraRate.y = 1.0f;
                        scrollScript.m_BAutoMove = true;
                        scrollScript.m_V3AutoMoveSpeed = new Vector3(1.0f, 0, 0);
                    }
                    
                }
            }

	        Transform objTerrMap = objStage.transform.Find("map/2/dm");
		
	        for(int i = 0;i < objTerrMap.childCount;i++)
	        {
		        TerrBase terr = objTerrMap.GetChild(i).gameObject.AddComponent<TerrBase>();
		        terr.TerrType = TerrBase.eTerrType.E_TERR_GROUND;
		        terr.TerrId = 1;
	        }
            terrBlockComponent(objStage);
	    }

	    private void terrBlockComponent(GameObject objStage)
	    {
            Transform objTerrParent = objStage.transform.Find("terr");
            Transform objTerrRow = null;
            Transform objTerrSingle = null;
            // 地形
            for (int i = 0; i < objTerrParent.childCount; i++)
            {
                objTerrRow = objTerrParent.GetChild(i);

                // Row names are split on '_', and the second and third parts give the type and id,
                // so a row named a_31_2 yields E_TERR_ELASTIC with id 2. A name with fewer than
                // three parts, or with non-numeric parts, makes these lines throw.
                string[] strArr = objTerrRow.name.Split('_');
                int nTypeFlag = System.Convert.ToInt32(strArr[1]);
                int nId = System.Convert.ToInt32(strArr[2]);

                for (int j = 0; j < objTerrRow.childCount; j++)
                {
                    objTerrSingle = objTerrRow.GetChild(j);

                    // A piece that already has a TerrBase subclass keeps it but gets its id and
                    // type overwritten. A bare piece gets TerrTriggerCameraFog for type 29 and
                    // plain TerrBase otherwise.
                    TerrBase terr = objTerrSingle.GetComponent<TerrBase>();
                    if (terr == null)
                    {
                        if (((TerrBase.eTerrType)nTypeFlag) != TerrBase.eTerrType.E_TERR_TRIGGER_CAMERA_FOG)
                            terr = objTerrSingle.gameObject.AddComponent<TerrBase>();
                        else
                            terr = objTerrSingle.gameObject.AddComponent<TerrTriggerCameraFog>();
                    }
                    terr.TerrId = nId;
                    terr.TerrType = (TerrBase.eTerrType)nTypeFlag;

                    TerrPosInfo Info = new TerrPosInfo();
                    Info.position = objTerrSingle.position;
                    Info.obj = objTerrSingle.gameObject;
                    // Obstacles, water, reborn areas and bullets are left out of the list, so
                    // DynamicShowTerr never shows or hides them. Only Dispose empties the list, so
                    // calling this again without it adds duplicates.
                    if ((terr.TerrType != TerrBase.eTerrType.E_TERR_OBSTACKE_LR) && (terr.TerrType != TerrBase.eTerrType.E_TERR_OBSTACKE_TB)
                        && (terr.TerrType != TerrBase.eTerrType.E_TERR_WATER) && (terr.TerrType != TerrBase.eTerrType.E_TERR_REBORN)
                        && (terr.TerrType != TerrBase.eTerrType.E_TERR_BULLET_LR))
			            m_listTerr.Add(Info);
                }
            }
	        // Ascending x order is what lets DynamicShowTerr stop at the first far, already hidden
	        // entry on each side.
	        m_listTerr.Sort( CompareByPositionX );
	    }

	    private int CompareByPositionX( TerrPosInfo dataA, TerrPosInfo dataB )
	    {
		    return dataA.position.x.CompareTo(dataB.position.x);
	    }
	
	    /**
	    *  显示或隐藏对象
	    *  true 正在显示和隐藏
	    *  false 显示没有符合条件的对象
	    */
	    private bool showOrHideTerr(TerrPosInfo data, ref float fSpaceOld, int index)
	    {
		    // Distance is the absolute x gap to the player. An entry at or below fSpaceOld becomes
		    // the nearest, so on a tie the last one visited wins.
		    float fSpace = data.position.x - PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
		    fSpace = (fSpace > 0)?fSpace:-fSpace;
		
		    if (fSpace <= fSpaceOld)
		    {
			    m_nLastObjIdx = index;
			    fSpaceOld = fSpace;
		    }
		    if (fSpace < GlobalDefine.F_TERR_HIDE_SPACE)
		    {
			    if (data.obj != null) 
			    {
				    if (!data.obj.activeSelf)
				    {
					    data.obj.SetActive(true);
				    }
			    }
			    return true;
		    }
		    else
		    {
			    if (data.obj != null) 
			    {
				    if (data.obj.activeSelf)
				    {
					    data.obj.SetActive(false);
					    return true;
				    }
			    }
			    // False comes back only when the entry is out of range and already inactive or has
			    // no object, and the callers read that as the edge of the visible band.
			    return false;
		    }
	    }

	    /**
	    *  动态显示或隐藏地形
	    */
	    public IEnumerator DynamicShowTerr()
	    {
            if (m_listTerr.Count == 0) yield break;
		    // Walks left from the last nearest entry, then right from it, handling one entry per
		    // frame. Each side stops at the first entry after the start for which showOrHideTerr
		    // returns false; a false at the start entry itself is skipped, and both loops visit
		    // the start entry.
		    int nStartIdx = m_nLastObjIdx;
		    float fSpaceOld = m_listTerr[nStartIdx].position.x - PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
		    fSpaceOld = (fSpaceOld > 0)?fSpaceOld:-fSpaceOld;
            for (int index = nStartIdx; index >= 0; index--)
            {
                
                if (showOrHideTerr(m_listTerr[index], ref fSpaceOld, index))
                {

                }
                else
                {
                    if (index == nStartIdx)
                        continue;
                    else
                        break;
                }

                yield return null;
            }

            for (int j = nStartIdx; j < m_listTerr.Count; j++)
            {
                if (showOrHideTerr(m_listTerr[j], ref fSpaceOld, j))
                {

                }
                else
                {
                    if (j == nStartIdx)
                        continue;
                    else
                        break;
                }

                yield return null;
            }
	    }

	    public void FindLatestObjIndex()
	    {
		    if (m_listTerr.Count == 0)
			    return;
		    // m_nLastObjIdx must be a valid index into the list, and Dispose resets it to 0. The
		    // strict comparison keeps the current index when another entry is equally near.
		    float fSpaceOld = m_listTerr[m_nLastObjIdx].position.x - PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
		    fSpaceOld = (fSpaceOld > 0)?fSpaceOld:-fSpaceOld;
		    for (int i = 0;i < m_listTerr.Count;i++)
		    {
			    float fSpace = m_listTerr[i].position.x - PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position.x;
			    fSpace = (fSpace > 0)?fSpace:-fSpace;
			    if (fSpaceOld > fSpace)
			    {
				    fSpaceOld = fSpace;
				    m_nLastObjIdx = i;
			    }
		    }
	    }
    }
}
