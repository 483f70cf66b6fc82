/*
 * Reads the stage_item config once, when the single instance is built, and groups item placement
 * rows into lists per stage in file order. GetItemPosList returns the stored list itself, so
 * changing it changes later results.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StageItemDataMgr
{
	private static StageItemDataMgr instance = null;
	public static StageItemDataMgr GetInstance ()
	{
		if (instance == null) {
			instance = new StageItemDataMgr ();
		}
		
		return instance;
	}

	public class ItemPosInfo
	{
		public int id;
		public int itemId;
		public string pos;
	}

	private Dictionary<int,List<ItemPosInfo>> m_dictStageData = new Dictionary<int, List<ItemPosInfo>> ();
	public StageItemDataMgr ()
	{
		loadData ();
	}
	
	private void loadData ()
	{	
		string[] strLine;
		strLine = FS.ReadCSV ("configs/stage_item");
		
		// Row 0 is skipped as a header. A row that is just "\n", or one without exactly four comma
		// fields, stops loading and keeps the rows already read.
		for(int i=1; i < strLine.Length; ++i)
		{
			if(strLine[i]=="\n")
				return;

			string[] strFields = strLine[i].Split(',');

			if(strFields.Length != 4)
			{
				Debug.LogError("loadData err!");
				return;
			}

			int nStageId = int.Parse(strFields[1]);

			List<ItemPosInfo> listPos = null;

			if(m_dictStageData.ContainsKey(nStageId))
				listPos = m_dictStageData[nStageId];
			else
			{
				listPos = new List<ItemPosInfo>();
				m_dictStageData.Add(nStageId,listPos);
			}

			ItemPosInfo itemInfo = new ItemPosInfo();
			// The id is the text after the first '\n' in field 0, so "\n12" gives 12.
			itemInfo.id = int.Parse(strFields[0].Split('\n')[1]);
			itemInfo.itemId = int.Parse(strFields[2]);
			itemInfo.pos = strFields[3];

			listPos.Add(itemInfo);
		}
	}

	public List<ItemPosInfo> GetItemPosList(int stageId)
	{
		if(m_dictStageData.ContainsKey(stageId))
			return m_dictStageData[stageId];

		return null;

	}
}
