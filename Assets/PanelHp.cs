/*
 * Drives one on-screen health bar for one monster. ShowPanel binds the monster and reads its full
 * HP. Update sets the slider to the current HP fraction every frame and shrinks a trailing fill
 * toward it. HidePanel fades the bar and then deactivates it. Awake sets the static instance, and
 * Start has to run before ShowPanel, because Start caches the slider and images and then hides the
 * panel.
 */
using UnityEngine;
using System.Collections;

public class PanelHp : MonoBehaviour {

    public static PanelHp GetInstance()
    {
        return instance;
    }

    MonsterBase m_bb;
    UnityEngine.UI.Slider m_slider;
    UnityEngine.UI.Image m_imgFillBg;
    UnityEngine.UI.Image m_imgFill;
    UnityEngine.UI.Image m_imgBg;

    int m_nHpFull = 0;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start () {
        // The slider is the first child, and the three images are found by path under it, so
        // renaming them breaks these lookups.
        m_slider = transform.GetChild(0).GetComponent<UnityEngine.UI.Slider>();
        m_imgBg = m_slider.transform.Find("Background").GetComponent<UnityEngine.UI.Image>();
        m_imgFillBg = m_slider.transform.Find("FillArea/Fill_Bg").GetComponent<UnityEngine.UI.Image>();
        m_imgFill = m_slider.transform.Find("FillArea/Fill").GetComponent<UnityEngine.UI.Image>();
        this.gameObject.SetActive(false);
    }

    public void ShowPanel(MonsterBase value)
    {
        m_bb = value;
        MonsterDataMgr.MonsterData data = MonsterDataMgr.GetInstance().GetMonsterData(m_bb.m_nMonsterId);
        m_nHpFull = data.nHp;
        // A bar faded out by HidePanel shows again at full alpha, its trail full.
        m_imgFill.color = new Color(m_imgFill.color.r, m_imgFill.color.g, m_imgFill.color.b, 1);
        m_imgFillBg.color = new Color(m_imgFillBg.color.r, m_imgFillBg.color.g, m_imgFillBg.color.b, 1);
        m_imgBg.color = new Color(m_imgBg.color.r, m_imgBg.color.g, m_imgBg.color.b, 1);
        m_imgFillBg.fillAmount = 1;
        this.gameObject.SetActive(true);        
    }
    private static PanelHp instance;

    IEnumerator playHideAnim()
    {       
        if (gameObject.activeSelf)
        {
            // Alpha falls by 0.02 per frame, so the fade lasts about 50 frames; an inactive panel
            // skips it.
            for (float i = 1; i > 0; i -= 0.02f)
            {
                m_imgFill.color = new Color(m_imgFill.color.r, m_imgFill.color.g, m_imgFill.color.b, i);
                m_imgFillBg.color = new Color(m_imgFillBg.color.r, m_imgFillBg.color.g, m_imgFillBg.color.b, i);
                m_imgBg.color = new Color(m_imgBg.color.r, m_imgBg.color.g, m_imgBg.color.b, i);                
                yield return null;
            }
            gameObject.SetActive(false);
        }
    }

    public void HidePanel()
    {
        StartCoroutine("playHideAnim");
    }
	// Update is called once per frame
	void Update () {
	    if(m_slider!=null && m_bb != null)
        {
            // HP is cast to float before dividing, so 30 of 120 gives 0.25.
            m_slider.value = (float)m_bb.Hp / (float)m_nHpFull;
            if (m_imgFillBg.fillAmount > m_imgFill.fillAmount)
            {
                // The trail drops by 0.003 per frame, so a gap of 0.3 closes in 100 frames.
                m_imgFillBg.fillAmount = m_imgFillBg.fillAmount - 0.003f;
            }
        }
	}
}
