/*
 * Lazily created singleton that places fixed stage pickups and rolls monster drops. LoadProp
 * builds its list of stage placements once, then spawns any entry whose object is missing.
 * KillMonsterDropProp spawns at most one drop per kill from the monster's cumulative drop rates
 * plus a per-monster bonus. The bonus grows by m_fRateAddPer on every roll that gets past the
 * early checks, and a successful drop resets it first, so it restarts at one step. Drops are
 * tracked in their own list so ClearDropProp can destroy them. Dispose only empties lists and
 * bonuses and leaves spawned objects alone.
 */
using System.Collections.Generic;
using System.Globalization;

namespace selneRo.Script.Battle.Prop
{
    using UnityEngine;

    public class PropGenMgr
    {
        /// <summary>
        /// Pairs a stage placement record with its spawned object; drops have a null info.
        /// </summary>
        class ItemObjData
        {
            public StageItemDataMgr.ItemPosInfo info;
            public GameObject obj;
        }
        public static PropGenMgr GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new PropGenMgr();
            }
            return m_instance;
        }

        static PropGenMgr m_instance = null;

        private List<ItemObjData> m_listItemObj = new List<ItemObjData>();
        /// <summary>
        /// Only drops go here; checkPropPos prunes entries whose objects were destroyed.
        /// </summary>
        private List<ItemObjData> m_listItemObjDrop= new List<ItemObjData>();

        private float m_fRateAddPer;
        /// <summary>
        /// Accumulated drop-rate bonus per monster id, in the same percent units as the drop rates.
        /// </summary>
        private Dictionary<int, float> m_dictDropRateAdd = new Dictionary<int, float>();
        public PropGenMgr()
        {
            // Parsed with the invariant culture so the decimal point does not depend on the device
            // locale.
            m_fRateAddPer = float.Parse(ConfigDataMgr.GetInstance().GetConfigData(ConfigDataMgr.eConfigType.E_F_DROPRATE_ADD), CultureInfo.InvariantCulture);
        }
        public void Dispose()
        {
            m_listItemObj.Clear();
            m_listItemObjDrop.Clear();
            m_dictDropRateAdd.Clear();
        }
        public void ClearDropProp()
        {
            for (int i = m_listItemObjDrop.Count - 1; i >= 0; i--)
            {
                if (m_listItemObjDrop[i].obj != null)
                {
                    UnityEngine.Object.Destroy(m_listItemObjDrop[i].obj);
                }
                m_listItemObjDrop.RemoveAt(i);
            }
        }
        public void LoadProp(Transform tranParent)
        {
            // Filled only when empty, so after Dispose the next call reloads placements for the
            // current stage.
            if (m_listItemObj.Count == 0)
            {
                List<StageItemDataMgr.ItemPosInfo> listItemInfo = StageItemDataMgr.GetInstance().GetItemPosList(PlayerDataMgr.GetInstance().CurStageId);
                if (listItemInfo == null) return;
                for (int i = 0; i < listItemInfo.Count; i++)
                {
                    ItemObjData itemObjData = new ItemObjData();
                    itemObjData.info = listItemInfo[i];
                    itemObjData.obj = null;
                    m_listItemObj.Add(itemObjData);
                }

            }

            for (int i = 0; i < m_listItemObj.Count; i++)
            {
                // Entries that were never spawned, or whose object was destroyed, are spawned
                // again on this call.
                if (m_listItemObj[i].obj == null)
                {
                    if (m_listItemObj[i].info != null)
                    {
                        ItemDataMgr.ItemData itemData = ItemDataMgr.GetInstance().GetItemData(m_listItemObj[i].info.itemId);
                        Object p = Resources.Load("prefab/prop/" + itemData.resName);
                        GameObject obj = Object.Instantiate(p) as GameObject;
                        string pos = m_listItemObj[i].info.pos;
                        // Positions use the form "x&y|x&y": with "3.5&2|7&1", one of the two
                        // points is picked at random and placed at z = 0.
                        string[] strCoors = pos.Split('|');
                        int i_coor = Random.Range(0, strCoors.Length);
                        string[] coors = strCoors[i_coor].Split('&');
                        obj.transform.parent = tranParent;
                        obj.transform.position = new Vector3(float.Parse(coors[0], CultureInfo.InvariantCulture), float.Parse(coors[1], CultureInfo.InvariantCulture), 0.0f);
                        PropBase pb = obj.AddComponent<PropBase>();
                        pb.PropType = (PropBase.ePropType)itemData.type;
                        pb.PropId = m_listItemObj[i].info.itemId;
                        // Stage pickups skip PropBase's 15-second timeout.
                        pb.IsForeverExist = true;
                        m_listItemObj[i].obj = obj;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when a live drop lies within 1 unit of the position on both axes. Walking
        /// backwards lets destroyed entries be removed during the scan.
        /// </summary>
        bool checkPropPos(Vector2 v2Pos)
        {
            Transform transDrop = null;
            for (int i = m_listItemObjDrop.Count - 1; i >= 0; i--)
            {
                if (m_listItemObjDrop[i].obj != null)
                {
                    transDrop = m_listItemObjDrop[i].obj.transform;
                    if ((Mathf.Abs(transDrop.position.x - v2Pos.x) < 1.0f) && (Mathf.Abs(transDrop.position.y - v2Pos.y) < 1.0f))
                        return false;
                }
                else
                    m_listItemObjDrop.RemoveAt(i);
            }
            return true;
        }
        void clearRateAdd(int nMonsterId)
        {
            if (m_dictDropRateAdd.ContainsKey(nMonsterId))
                m_dictDropRateAdd.Remove(nMonsterId);
        }
        void addRateAdd(int nMonsterId)
        {
            if (m_dictDropRateAdd.ContainsKey(nMonsterId))
            {
                m_dictDropRateAdd[nMonsterId] = m_dictDropRateAdd[nMonsterId] + m_fRateAddPer;
            }
            else
            {
                m_dictDropRateAdd.Add(nMonsterId, m_fRateAddPer);
            }
        }
        /// <summary>
        /// Leaves without a roll, and without adding any bonus, when a drop already sits near the
        /// position or the first item id is 0.
        /// </summary>
        public void KillMonsterDropProp(Transform trans, int nMonsterId)
        {

            if (!checkPropPos(trans.position)) return;

            MonsterDataMgr.MonsterData monsterData = MonsterDataMgr.GetInstance().GetMonsterData(nMonsterId);
            string[] arrDropItem = monsterData.strDropItem.Split('|');
            string[] arrDropRate = monsterData.strDropRate.Split('|');

            if (int.Parse(arrDropItem[0]) == 0) return;
            float fRateAdd = 0;
            if (m_dictDropRateAdd.ContainsKey(nMonsterId))
                fRateAdd = m_dictDropRateAdd[nMonsterId];
            // Picks an integer from 0 to 100 inclusive.
            int randInt = Random.Range(0, 101);
            for (int i = 0; i < arrDropItem.Length; i++)
            {
                // Rates accumulate and the bonus seeds the sum: with rates "30|20" and a bonus of
                // 5 the thresholds are 35 and 55, so a roll of 40 drops the second item.
                fRateAdd += int.Parse(arrDropRate[i]);
                if (randInt < fRateAdd)
                {

                    int nItemId = int.Parse(arrDropItem[i]);
                    ItemDataMgr.ItemData itemData = ItemDataMgr.GetInstance().GetItemData(nItemId);
                    string strRes = "prefab/prop/" + itemData.resName;

                    Object p = Resources.Load(strRes);
                    GameObject obj = Object.Instantiate(p) as GameObject;
                    obj.transform.parent = trans.parent;
                    // Placed one unit nearer on z than the monster.
                    obj.transform.position = new Vector3(trans.position.x, trans.position.y, trans.position.z - 1.0f);
                    PropBase pb = obj.AddComponent<PropBase>();
                    pb.PropType = (PropBase.ePropType)itemData.type;
                    pb.PropId = nItemId;

                    ItemObjData itemObjData = new ItemObjData();
                    itemObjData.info = null;
                    itemObjData.obj = obj;
                    m_listItemObjDrop.Add(itemObjData);
                    // Resets the bonus; the addRateAdd below still runs, so the next roll starts
                    // at one step.
                    clearRateAdd(nMonsterId);
                    break;
                }
            }
            addRateAdd(nMonsterId);
        }
    }

}
