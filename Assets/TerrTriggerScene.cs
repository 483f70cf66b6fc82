/*
 * On player entry, sets the camera move range to m_rectCameraRange unless m_bNotOpeCamera, and
 * fades m_goHoleBg and its direct children in or out according to m_bActive. A reborn notification
 * with a level at or below m_nRebornLevel restores the background to fully visible.
 */
using System.Collections;
using UnityEngine;

public class TerrTriggerScene : TerrBase 
{
    // 相机范围
    public Rect m_rectCameraRange;
    // 背景
    public GameObject m_goHoleBg = null;
    // 是否显示
    public bool m_bActive = false;
    // 复活指定间数显示
    public int m_nRebornLevel=0;

	public bool m_bNotOpeCamera = false;

    private Transform m_trans;
    
	void Start () 
    {
        m_trans = transform;
        PlayerController.OnNotifyReborn += new PlayerController.NotifyRebornHandler(OnNotifyReborn);
    }

    void OnDestroy()
    {
        PlayerController.OnNotifyReborn -= new PlayerController.NotifyRebornHandler(OnNotifyReborn);
    }

	// 进入后，改变跟随模式，并显示
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform && other.isTrigger )
        {
			// 设置相机
			setCameraParams();

            // 淡入淡出
            if (m_goHoleBg != null)
            {
                // 打断前一个
                StopAllCoroutines();
                // The earlier StopAllCoroutines ensures only one fade runs at a time; a reversed
                // fade starts from the full alpha of its direction.
                StartCoroutine("playFade", m_bActive);
            }
            
        }
    }

	private void setMatListColor(float fAlpha)
	{
		// Keeps alpha in [0, 1], so the last fade step lands exactly on the end value.
		if (fAlpha < 0 )
			fAlpha = 0;
		if (fAlpha > 1)
			fAlpha = 1;

        if (m_goHoleBg != null)
        {
            // Accessing .material gives this renderer its own material instance, so the shared
            // asset is not changed.
            Material texMat = m_goHoleBg.GetComponent<Renderer>().material;
            Color colorStart = texMat.color;
            texMat.color = new Color(colorStart.r, colorStart.g, colorStart.b, fAlpha);

            Transform trans = m_goHoleBg.transform;
            for (int i = 0; i<trans.childCount; i++)
            {
                Material tex = trans.GetChild(i).GetComponent<Renderer>().material;
				// Children take the parent's RGB, so their own colour is replaced, not just their
				// alpha.
				tex.color = new Color(texMat.color.r, texMat.color.g, texMat.color.b, fAlpha);
            }
        }
	}

    // 改变道具与隐形层
    // bActive true则显示道具，false则隐藏
    IEnumerator playFade(bool bActive)
    {
        // Already in the requested state, so no fade runs.
        if (m_goHoleBg.activeSelf == bActive)
            yield break;

        // 渐变参数
        float fAlpha = 1;
        float fChange = -0.1f;
        // 显示
        if (bActive)
        {
            fAlpha = 0;
            fChange = 0.1f;
            // The object is activated before fading in so the rising alpha is visible.
            m_goHoleBg.SetActive(m_bActive);
            // Steps of 0.1 per frame, about ten frames from transparent to opaque.
            do
            {
                fAlpha += fChange;
                setMatListColor(fAlpha);

                yield return null;
            } while (fAlpha < 1);
            
        }
        else    // 隐藏
        {
            do
            {
                fAlpha += fChange;
                setMatListColor(fAlpha);

                yield return null;
            } while (fAlpha > 0);

            // Deactivated only after the alpha has reached 0.
            m_goHoleBg.SetActive(false);
        }
    }

    /// <summary>
    /// /设置相机参数
    /// </summary>
    private void setCameraParams()
    {
		if (!m_bNotOpeCamera)
		{
			CameraController cameraController = Camera.main.GetComponent<CameraController>();
			cameraController.ResetCameraMoveRange(m_rectCameraRange);
		}
    }

    // 角色复活后重置
    void OnNotifyReborn(int nLevel)
    {
        if (m_goHoleBg != null)
        {
            // Levels up to m_nRebornLevel show the background again at full opacity.
            if (nLevel <= m_nRebornLevel)
            {
                m_goHoleBg.SetActive(true);
                setMatListColor(1);
            }
        }
    }
}
