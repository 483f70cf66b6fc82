/*
 * Tracks the clear goals for each stage. Rules are loaded once from the stage_complete config and
 * checked against running counters of monsters killed, bosses killed and props collected, keyed by
 * id. Each event goes through checkComplete, which counts it only when its type matches the
 * current stage's rule, shows progress tips and reports whether every goal is met. The counters
 * stay in the single lazily created instance until Dispose clears them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using selneRo.Script.File;

public class StageCompleteDataMgr
{
	private static StageCompleteDataMgr instance = null;
	public static StageCompleteDataMgr GetInstance ()
	{
		if (instance == null) {
			instance = new StageCompleteDataMgr ();
		}
		
		return instance;
	}

	public enum eStageCompleteType
	{
		E_KILL_MONSTER = 1,
		E_KILL_BOSS = 2,
		E_COLLECT_PROP = 3,
	}

	public class StageCompleteData
	{
		public int nType;
		/// <summary>
		/// Pipe-separated target ids, paired by position with the pipe-separated required counts in
		/// strNumArr.
		/// </summary>
		public string strIdArr; 
		public string strNumArr;
	}

	private Dictionary<int,StageCompleteData> m_dictStageCompleteData = new Dictionary<int, StageCompleteData> ();
	private Dictionary<int,int> m_dictMonster = new Dictionary<int, int> ();
	private Dictionary<int,int> m_dictBoss = new Dictionary<int, int> ();
	private Dictionary<int,int> m_dictProp = new Dictionary<int, int> ();
	public StageCompleteDataMgr ()
	{
		loadData();
	}

	private void loadData()
	{
		CSVReadMgr<StageCompleteData>.ToGetDictionary(m_dictStageCompleteData,"configs/stage_complete");
	}

	//关卡通关规则
	public StageCompleteData GetStageCompletInfo(int nStageId)
	{
		if(m_dictStageCompleteData.ContainsKey(nStageId))
		{	
			return m_dictStageCompleteData[nStageId];
		}
		return null;
	}

	//通关条件的完成数量
	public int GetCompleteNum(eStageCompleteType eType,int nId)
	{
		// Types outside the three cases fall back to the monster counters.
		Dictionary<int,int> dictBase = m_dictMonster;
		switch(eType)
		{
		case eStageCompleteType.E_KILL_MONSTER:
			dictBase = m_dictMonster;
			break;
		case eStageCompleteType.E_KILL_BOSS:
			dictBase = m_dictBoss;
			break;
		case eStageCompleteType.E_COLLECT_PROP:
			dictBase = m_dictProp;
			break;
		}

		if(dictBase.ContainsKey(nId))
			return dictBase[nId];
		else return 0;

	}

	//检测完成条件并同时增加监视对象的计数
	public bool checkComplete(eStageCompleteType eType,int nId, Vector3 v3Pos)
	{
		// The player's monster kill total rises on every monster report, even when the current
		// stage has no rule or has a rule of another type.
		bool bComplete = false;
		//击杀怪物次数
		if(eType == eStageCompleteType.E_KILL_MONSTER)
			PlayerDataMgr.GetInstance().KilledMonsNum += 1;

		int nStageId = PlayerDataMgr.GetInstance().CurStageId;
		if(m_dictStageCompleteData.ContainsKey(nStageId))
		{	
			StageCompleteData data = m_dictStageCompleteData[nStageId];

			if((int)eType == data.nType)
			{
				string[] strIdArr;
				string[] strNumArr;
				int nDataId;
				int nDataNum;
				int nNum = 0;

				//确定监视类型
				Dictionary<int,int> dictBase = m_dictMonster;
				switch(eType)
				{
				case eStageCompleteType.E_KILL_MONSTER:
					dictBase = m_dictMonster;
					break;
				case eStageCompleteType.E_KILL_BOSS:
					dictBase = m_dictBoss;
					break;
				case eStageCompleteType.E_COLLECT_PROP:
					dictBase = m_dictProp;
					break;
				}

				//改变数量
				if(dictBase.ContainsKey(nId))
				{
					dictBase[nId] = dictBase[nId] + 1;
				}
				else
					dictBase.Add(nId,1);

				// Example: ids "101|102", counts "3|1" and counters {101:3} pass 101 (3 >= 3) but
				// fail 102 (0 < 1), so false is returned.
				strIdArr = data.strIdArr.Split('|');
				strNumArr = data.strNumArr.Split('|');
				
				nNum = 0;
				bComplete = true;

				//显示获得详情
				for(int i=0;i<strIdArr.Length;++i)
				{
					nDataId = int.Parse(strIdArr[i]);
					nDataNum = int.Parse(strNumArr[i]);
					
					if(dictBase.ContainsKey(nDataId))
						nNum = dictBase[nDataId];
					else
						nNum = 0;

					// Only the target matching the reported id gets a tip, and boss kills never
					// show one.
					if(nId == nDataId)
					{
						if(eStageCompleteType.E_KILL_MONSTER == eType || eStageCompleteType.E_COLLECT_PROP == eType)
							TaskTipsMgr.GetInstance().ShowTips(v3Pos,nNum,nDataNum);
					}

					//检测是否完成
					if(nNum < nDataNum)
					{
						bComplete = false;
					}
				}
			
			}
		}

		return bComplete;
	}

	public void Dispose()
	{
		// The loaded rules stay; only the progress counters reset.
		m_dictMonster.Clear ();
		m_dictBoss.Clear ();
		m_dictProp.Clear ();
	}
}
