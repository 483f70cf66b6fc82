/*
 * Shows blinking warning markers pinned to the screen edge for hazards raised by several
 * battle-terrain and boss events. Each notice takes a marker from a cache or clones the panel's
 * first child, records the world coordinate and edge, places it, and starts a blink coroutine that
 * hands the marker back to the cache when it ends. Camera movement re-places all live markers, and
 * player reborn cancels every blink and returns all markers at once. Start must run before any
 * notice, because it seeds the cache and measures the marker size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using selneRo.Script.Battle.Terr;

///<summary>
/// 预警提示板
///</summary>
public class PanelWarn : MonoBehaviour
{
    /// <summary>
    /// One live warning: the world coordinate that gets mapped to the screen, the marker object
    /// shown for it, and the screen edge it sticks to.
    /// </summary>
    private class WarnTagData
    {
        public float fPosWorld;       //世界坐标: 仅记录x或y坐标
        public GameObject objWarnTag;
        public GlobalDefine.eDirection eDire;
    }
    /// <summary>
    /// Warnings currently blinking; the camera handler walks this list to re-place markers.
    /// </summary>
    private List<WarnTagData> m_listWarn = new List<WarnTagData>();
    private Transform m_trans = null;
    /// <summary>
    /// Half the marker's size in screen pixels, used as the inset from the screen edge so the
    /// marker sits fully on screen.
    /// </summary>
    private Vector2 m_warnFlagSize;

    /// <summary>
    /// Idle marker objects ready for reuse; the template child itself is the first entry.
    /// </summary>
    private List<GameObject> m_listCache = new List<GameObject>();

    // Use this for initialization
    void Start()
    {
        TerrDropTrapArea.OnNotifyWarn += OnNotifyWarn;
        TerrTriggerBullet.OnNotifyWarn += OnNotifyWarn;
        TerrTriggerBulletLR.OnNotifyWarn += OnNotifyWarn;
        TerrAutoDropRock.OnNotifyWarn += OnNotifyWarn;
        BossBase.OnNotifyWarn += OnNotifyWarn;
        CameraController.On_CameraMove += OnCameraMove;
        PlayerController.OnNotifyReborn += OnPlayerReborn;

        m_trans = transform;
        // Child 0 is both the first reusable marker and the template that later clones copy.
        m_listCache.Add(m_trans.GetChild(0).gameObject);
        RectTransform rcTransform = m_trans.GetChild(0).transform as RectTransform;
        // Converts the template rect from UI reference units to screen pixels and halves it, so
        // the result can serve as a centre offset from the edge.
        m_warnFlagSize = new Vector2(rcTransform.rect.width * Screen.width / GlobalDefine.UI_SCALE.x / 2, rcTransform.rect.height * Screen.height / GlobalDefine.UI_SCALE.y / 2);
    }

    void OnDestroy()
    {
        TerrDropTrapArea.OnNotifyWarn -= OnNotifyWarn;
        TerrTriggerBullet.OnNotifyWarn -= OnNotifyWarn;
        TerrTriggerBulletLR.OnNotifyWarn -= OnNotifyWarn;
        TerrAutoDropRock.OnNotifyWarn -= OnNotifyWarn;
        BossBase.OnNotifyWarn -= OnNotifyWarn;
        CameraController.On_CameraMove -= OnCameraMove;
        PlayerController.OnNotifyReborn -= OnPlayerReborn;
    }

    //############################

    private void updateWarnFlagPos(WarnTagData data)
    {
        float fScreenX = 0;
        float fScreenY = 0;
        // Up and down markers follow the world x and sit on the top or bottom edge; left and right
        // markers follow the world y and sit on the left or right edge. The other world axis is
        // passed as 0 and its screen value is discarded.
        switch (data.eDire)
        {
            case GlobalDefine.eDirection.E_DIRE_U:
                {
                    fScreenX = Camera.main.WorldToScreenPoint(new Vector2(data.fPosWorld, 0)).x;
                    fScreenY = Screen.height - m_warnFlagSize.y;
                    break;
                }
            case GlobalDefine.eDirection.E_DIRE_D:
                {
                    fScreenX = Camera.main.WorldToScreenPoint(new Vector2(data.fPosWorld, 0)).x;
                    fScreenY = m_warnFlagSize.y;
                    break;
                }
            case GlobalDefine.eDirection.E_DIRE_L:
                {
                    fScreenY = Camera.main.WorldToScreenPoint(new Vector2(0, data.fPosWorld)).y;
                    fScreenX = m_warnFlagSize.x;
                    break;
                }
            case GlobalDefine.eDirection.E_DIRE_R:
                {
                    fScreenY = Camera.main.WorldToScreenPoint(new Vector2(0, data.fPosWorld)).y;
                    fScreenX = Screen.width - m_warnFlagSize.x;
                    break;
                }
        }

        Transform tran = data.objWarnTag.transform;
        // The marker is given screen-pixel coordinates directly, and its own z is kept.
        tran.position = new Vector3(fScreenX, fScreenY, tran.position.z);
    }

    private void OnCameraMove(Vector2 move)
    {
        // A zero move leaves every world-to-screen mapping unchanged, so the markers are only
        // re-placed when the camera actually moved.
        if (move.x != 0 || move.y != 0)
        {
            for (int i = 0; i < m_listWarn.Count; i++)
            {
                updateWarnFlagPos(m_listWarn[i]);
            }
        }
    }
    private void OnPlayerReborn(int nLevel)
    {
        // Stopping the coroutines first keeps any blink from returning a marker to the cache a
        // second time after this loop has already done so.
        StopAllCoroutines();
        for (int i = 0; i < m_listWarn.Count; i++)
        {
            WarnTagData data = m_listWarn[i];
            data.objWarnTag.SetActive(false);
            m_listCache.Add(data.objWarnTag);
        }
        m_listWarn.Clear();
    }
    private void OnNotifyWarn(float fPosWorld, float fSec, GlobalDefine.eDirection eDire)
    {
        WarnTagData data = new WarnTagData();
        data.fPosWorld = fPosWorld;
        data.eDire = eDire;
        // The oldest cached marker is reused first; a clone is made only when every marker is in
        // use.
        if (m_listCache.Count > 0)
        {
            data.objWarnTag = m_listCache[0];
            m_listCache.RemoveAt(0);
        }
        else
        {
            GameObject src = m_trans.GetChild(0).gameObject;
            data.objWarnTag = GameObject.Instantiate(src) as GameObject;
            data.objWarnTag.transform.SetParent(m_trans);
        }
        
        m_listWarn.Add(data);
        // The marker is placed straight away instead of waiting for the next camera move.
        updateWarnFlagPos(data);

        StartCoroutine(playWarnAnim(data, fSec));
    }

    private IEnumerator playWarnAnim(WarnTagData data, float fSec)
    {
        float fTotalTime = 0;
        float spaceTime = 0.14f;
        // The blink interval starts at 0.14 s and shrinks by 0.01 s after each toggle down to 0.05
        // s, so the blinking speeds up. For fSec 0.3, the total after each wait is 0.14, 0.27 and
        // 0.39, which gives three toggles.
        while (fTotalTime < fSec)
        {
            data.objWarnTag.SetActive(!data.objWarnTag.activeSelf);
            // The sound plays only on toggles that show the marker.
            if (data.objWarnTag.activeSelf) galvaTra.Audio.AudioController.GetInstance().PlayEffect(EffectType.EFFECT_WARN_TIP, 1);
            yield return new WaitForSeconds(spaceTime);

            fTotalTime += spaceTime;
            spaceTime -= 0.01f;
            if (spaceTime < 0.05f) spaceTime = 0.05f;
        }
        // Hiding the marker, returning it to the cache and dropping it from the live list all
        // happen only when the blink ends.
        data.objWarnTag.gameObject.SetActive(false);
        m_listCache.Add(data.objWarnTag);
        m_listWarn.Remove(data);
    }
}
