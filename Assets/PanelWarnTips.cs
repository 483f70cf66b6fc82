/*
 * Shows one popup tip at a time through an animator, reached through a static instance that is set
 * in Awake. Each tip type picks a sprite number, which is moved up by one for non-Chinese locales.
 * The sprite is loaded from Resources and the image is resized to fit it before the show animation
 * plays.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelWarnTips : MonoBehaviour
{
    public enum eTipsType
    {
        E_NET_ERROR = 0,
        E_REBORN_LIMIT = 1,
        E_ADS_TIMES_LIMIT = 2,
        E_ADS_TIMES_LIMIT_DAY = 3,
    }
    
    /// <summary>
    /// Set in Awake, so callers get the last instance that woke, or null before any did.
    /// </summary>
    private static PanelWarnTips instance = null;
    public static PanelWarnTips GetInstance()
    {
        return instance;
    }

    private Transform m_trans = null;
    private Animator m_anim = null;
    private Image m_Img;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        m_trans = transform;
        m_anim = GetComponent<Animator>();
        m_Img = m_trans.Find("root/Image").GetComponent<Image>();
    }

    private void setTexture(eTipsType eType)
    {
        // Each tip type maps to its own base sprite number; the localized variant is the next
        // number.
        int nImgId = 1;
        switch (eType)
        {
            case eTipsType.E_NET_ERROR:
                {
                    nImgId = 5;
                    break;
                }
            case eTipsType.E_REBORN_LIMIT:
                {
                    nImgId = 1;
                    break;
                }
            case eTipsType.E_ADS_TIMES_LIMIT:
                {
                    nImgId = 3;
                    break;
                }
            case eTipsType.E_ADS_TIMES_LIMIT_DAY:
                {
                    nImgId = 7;
                    break;
                }
        }
        if (!LocalMgr.GetInstance().IsChinese) nImgId++;
        m_Img.sprite = Resources.Load("sprite/tips/FHTS_0" + nImgId, typeof(Sprite)) as Sprite;
        RectTransform rcTransform = m_Img.GetComponent<RectTransform>();
        // The image is sized to the sprite bounds multiplied by 100, so sprites of different sizes
        // are not stretched.
        rcTransform.sizeDelta = new Vector2(m_Img.sprite.bounds.size.x * 100, m_Img.sprite.bounds.size.y * 100);
    }

    public void ShowNotice(eTipsType eType)
    {
        // When the first child is active, a tip is treated as showing and the new request is
        // dropped, not queued.
        if (!m_trans.GetChild(0).gameObject.activeSelf)
        {
            setTexture(eType);
            m_anim.enabled = true;
            m_anim.Play("ShowTips", 0, 0f);
            // Updating with zero time applies the first animation frame straight away instead of
            // on the next frame.
            m_anim.Update(0f);
        }
    }
}
