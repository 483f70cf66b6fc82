/*
 * Start places (int)m_fComNum copies of prefab "terr_<type>_<id>_1" evenly on a circle of
 * m_fRadius around this object, parents them to it and adds TerrMove to each. Update turns this
 * object about Z each frame, carrying the spokes around, then clears the Z component of each
 * spoke's rotation quaternion.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 ** 描述：
 一个方向不断旋转的车轮，不影响角色移动

        旋转速度：旋转速度
        大小：半径
        数量：车轮辐条数量
*/
public class TerrWheel : TerrBase 
{
	public float m_fRotationSpeed = 1;	// 旋转速度
    public float m_fRadius = 0.01f;     // 半径
    public float m_fComNum = 4;         // 车轮辐条数量

    private List<GameObject> m_listCom = new List<GameObject>();

    private Transform m_trans;

    void Start()
    {
        m_trans = this.transform;
        // 都计算出大概值，方便制作
        int nPathNum = (int)m_fComNum;
        // E.g. 4 spokes give a step of π/2, placing them at 0°, 90°, 180° and 270°.
        float fJiao = 2 * Mathf.PI / nPathNum;
        float fNowJiao = 0;
        Object resPrefab = Resources.Load("prefab/terrain/terr_" + (int)TerrType + "_" + TerrId + "_1");
        
        for (int i = 0; i < nPathNum; i++)
        {
            float fPosX = m_fRadius * Mathf.Cos(fNowJiao) + m_trans.position.x;
            float fPosY = m_fRadius * Mathf.Sin(fNowJiao) + m_trans.position.y;
            fNowJiao += fJiao;
            
            GameObject goComPart = Instantiate(resPrefab) as GameObject;
            goComPart.transform.parent = m_trans;
            // One unit lower on Z than the hub.
            goComPart.transform.position = new Vector3(fPosX, fPosY, m_trans.position.z-1);

            TerrMove terrMove = goComPart.AddComponent<TerrMove>();
            terrMove.TerrType = TerrBase.eTerrType.E_TERR_MOVE;
            m_listCom.Add(goComPart);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // 必须把z放在四元数参数中，如果在欧拉参数中是默认值为0
        m_trans.Rotate(new Vector3(0, 0, m_fRotationSpeed * Time.deltaTime));
        // 把各个部件也设定旋转
        Transform transTemp;
		for (int i = 0; i < m_listCom.Count; i ++ )
		{
			transTemp = m_listCom[i].transform;
			// Clears the quaternion's Z component directly without renormalizing.
			transTemp.rotation = new Quaternion(transTemp.rotation.x,transTemp.rotation.y,0,transTemp.rotation.w);
		}
    }
}
