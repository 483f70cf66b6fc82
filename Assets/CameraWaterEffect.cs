/*
 * Keeps a trigger area the size of the camera view on the main camera, and places a warning icon
 * at each death-area trap that enters it. Icons are clones of the prefab loaded in Start and are
 * kept in m_dictWarn, keyed by the trap object. Update shows an icon only while its trap lies
 * outside the central show range, and scales it by distance. Icons are removed when their trap
 * leaves the area, when a reborn notice arrives, or when this component is disabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraWaterEffect : MonoBehaviour {

    private Transform m_trans;
    private Transform m_transCameraMain;
    private float m_fSpace = 0.0f;
    private Vector2 m_v2MaxShowRange;

    /// <summary>
    /// Maps each trap object to its warning icon clone.
    /// </summary>
    Dictionary<GameObject, GameObject> m_dictWarn = new Dictionary<GameObject, GameObject>();

    void Start()
    {
        m_trans = transform;
        // Orthographic size is half the view height, so with size 5 on a 16:9 screen the collider
        // becomes about 17.8 by 10 units.
        float _Height = GlobalDefine.F_CAMERA_ORTSIZE;
        float _Aspect = Screen.width * 1.0f / Screen.height;
        float _Width = _Height * 2 * _Aspect;

        GetComponent<BoxCollider2D>().size = new Vector2(_Width, _Height * 2);

        // Half extents of the area around the camera in which icons stay hidden.
        m_v2MaxShowRange = new Vector2(GlobalDefine.F_FOG_SIZE * PlayerDataMgr.GetInstance().CameraWidth / 2, GlobalDefine.F_FOG_SIZE * PlayerDataMgr.GetInstance().CameraHeight / 2);
        m_fSpace = (PlayerDataMgr.GetInstance().CameraHeight + PlayerDataMgr.GetInstance().CameraWidth) / 2;

        // Unsubscribed in OnDestroy, so a destroyed object is not called on reborn.
        PlayerController.OnNotifyReborn += OnNotifyReborn;

        //<Warning>
        string _strRes = "prefab/effect/YVJING_01";
        Object _resObj = Resources.Load(_strRes);
        GameObject AnimationEffect = Instantiate(_resObj) as GameObject;
        AnimationEffect.transform.parent = m_trans;
        // Kept inactive as the template that OnTriggerEnter2D clones.
        AnimationEffect.SetActive(false);
    }

    void OnDisable()
    {
        clearDictWarn();
    }
    private void clearDictWarn()
    {
        foreach (GameObject item in m_dictWarn.Keys)
        {
            GameObject obj = m_dictWarn[item];
            if (obj != null) Destroy(obj);
        }
        m_dictWarn.Clear();
    }


    void OnDestroy()
    {
        PlayerController.OnNotifyReborn -= OnNotifyReborn;
    }

    private void OnNotifyReborn(int nLevel)
    {
        clearDictWarn();
    }

    void Update()
    {
        // Follows the camera once it is found; until Camera.main exists, this object stays where
        // it is.
        if (m_transCameraMain != null) m_trans.position = m_transCameraMain.position;
        else
        {
            if (Camera.main != null) m_transCameraMain = Camera.main.transform;
        }

        if (m_dictWarn.Keys.Count > 0)
        {
            foreach (GameObject item in m_dictWarn.Keys)
            {
                GameObject obj = m_dictWarn[item];
                if (obj != null)
                {
                    float x = Mathf.Abs(obj.transform.position.x - Camera.main.transform.position.x);
                    float y = Mathf.Abs(obj.transform.position.y - Camera.main.transform.position.y);
                    if (x > m_v2MaxShowRange.x || y > m_v2MaxShowRange.y)
                    {
                        obj.SetActive(true);

                        // Scale falls as the x + y distance grows: it is 0.8 at m_fSpace and 1.5
                        // at half of m_fSpace.
                        float _fValue = (x + y) / m_fSpace;
                        _fValue = 0.8f + (1 - _fValue) * 1.4f;
                        obj.transform.localScale = new Vector3(_fValue, _fValue, _fValue);
                    }
                    else obj.SetActive(false);
                }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        TerrBase tb = other.GetComponent<TerrBase>();
        if (tb != null)
        {
            if (tb.TerrType == TerrBase.eTerrType.E_TERR_TRAP_DIEDAREA)
            {
                // Child 0 is taken as the icon template.
                GameObject tempObj = Instantiate(m_trans.GetChild(0).gameObject);
                tempObj.transform.position = other.transform.position;
                tempObj.transform.rotation = other.transform.rotation;
                tempObj.SetActive(true);
                // Each terrain object gets one icon. A second entry without an exit is logged and
                // its new icon removed.
                if (m_dictWarn.ContainsKey(other.gameObject) == true) { Debug.LogError("m_dictWarn error!"); Destroy(tempObj); }
                else m_dictWarn.Add(other.gameObject, tempObj);
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        TerrBase tb = other.GetComponent<TerrBase>();
        if (tb != null)
        {
            if (tb.TerrType == TerrBase.eTerrType.E_TERR_TRAP_DIEDAREA)
            {
                if (m_dictWarn.ContainsKey(other.gameObject) == true)
                {
                    Destroy(m_dictWarn[other.gameObject]);
                    m_dictWarn.Remove(other.gameObject);
                }
                else Debug.LogError("m_dictWarn error2!");
            }
        }
    }
}
