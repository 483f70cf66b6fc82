/*
 * Loads the stage_monster config once into the lazily created single instance. For a stage id it
 * returns that row's monster id text, or null for stages not in the config.
 */
using UnityEngine;
using System.Collections.Generic;
using selneRo.Script.File;

//加载刷怪数据
public class StageMonsterDataMgr
{
	private static StageMonsterDataMgr instance = null;
	public static StageMonsterDataMgr GetInstance ()
	{
		if (instance == null) {
			instance = new StageMonsterDataMgr ();
		}
		
		return instance;
	}
	
	public class StageRefreshMonsterData
	{
		public string strMonsterId;
	}
	
	private Dictionary<int,StageRefreshMonsterData> m_dictMonsterData = new Dictionary<int, StageRefreshMonsterData> ();
	public StageMonsterDataMgr ()
	{
		loadData();
	}
	
	private void loadData()
	{
		CSVReadMgr<StageRefreshMonsterData>.ToGetDictionary(m_dictMonsterData,"configs/stage_monster");
	}

	public string GetRefreshMonsterId(int nStageId)
	{
		if(m_dictMonsterData.ContainsKey(nStageId))
		{	
			// The text is returned as stored, without parsing.
			return m_dictMonsterData[nStageId].strMonsterId;
		}
		return null;
	}
}
