/*
 * Leaves a trail of fading copies of this object. Play starts a coroutine that clones the object
 * at a fixed interval for a set duration, and each clone is stripped down to a still grey image.
 * LateUpdate lowers each clone's tint alpha every frame until its fade time has passed, then
 * destroys it. The clones live in m_listGhost, which CreateImage fills and LateUpdate drains.
 * OnDisable destroys any clones that remain, stops the coroutine and clears the busy flag, so Play
 * can start again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AfterImageComponent : MonoBehaviour
{
    class AfterImage
    {
        public float showStartTime;
        public float duration;
        public float alpha;
        public GameObject objGhost;
    }

    List<AfterImage> m_listGhost = new List<AfterImage>();
    private float m_fDuration;
    private float m_fInterval;
    private float m_fFadeTime;
    private Color m_colorOld;
    /// <summary>
    /// Alpha lost per second is 1 / fade time, so a clone that starts at 0.7 reaches zero at 0.7 of
    /// its lifetime. For example, a fade of 0.5 s gives 2 per second, and alpha hits 0 after 0.35
    /// s.
    /// </summary>
    float m_fAlphaReduce;
    /// <summary>
    /// True while the spawning coroutine runs; Play is ignored until the coroutine ends or the
    /// component is disabled.
    /// </summary>
    bool m_bIsWork = false;

    void OnDisable()
    {
        for (int i = 0; i < m_listGhost.Count; i++)
        {
            if (m_listGhost[i].objGhost != null)
                Destroy(m_listGhost[i].objGhost);
        }
        m_listGhost.Clear();
        StopAllCoroutines();
        m_bIsWork = false;
    }

    public void Play(float duration, float interval, float fadeout)
    {
        if (m_bIsWork == true) return;
        m_bIsWork = true;

        m_fDuration = duration;
        m_fInterval = interval;
        m_fFadeTime = fadeout;
        m_fAlphaReduce = 1 / m_fFadeTime;

        // Every clone is tinted this mid grey, 120/255 per channel; only alpha changes as it
        // fades.
        float fGrey = 120.0f / 255;
        m_colorOld = new Color(fGrey, fGrey, fGrey, 1.0f);

        StartCoroutine(DoAddImage());
    }

    IEnumerator DoAddImage()
    {
        float startTime = Time.time;

        // The bound is inclusive, so a duration of 1 and an interval of 0.1 spawn roughly eleven
        // clones, the first one at once.
        while (Time.time - startTime <= m_fDuration)
        {
            CreateImage();
            yield return new WaitForSeconds(m_fInterval);
        }
        m_bIsWork = false;
    }

    void CreateImage()
    {
        // The clone is a full copy of this object, so its scripts, animation, audio and colliders
        // are switched off below to keep it a still image.
        GameObject objGhost = Instantiate(gameObject);
        objGhost.SetActive(true);

        Transform trans = objGhost.transform;
        Vector3 vt3 = trans.position;
        if (PlayerDataMgr.GetInstance().CurDir == PlayerDataMgr.ePlayerDirection.E_LEFT) trans.position = new Vector3(vt3.x, vt3.y, vt3.z);
        else trans.position = new Vector3(vt3.x, vt3.y, vt3.z);

        // Walks children from the last down to index 1, hiding each one not named Body; child 0 is
        // not visited.
        int nCount = trans.childCount - 1;
        for (; nCount > 0; nCount--)
        {
            if (trans.GetChild(nCount).name != "Body")
                trans.GetChild(nCount).gameObject.SetActive(false);
        }

        PlayerController pc = objGhost.GetComponent<PlayerController>();
        if (pc != null) pc.enabled = false;

        Animator ac = objGhost.GetComponentInChildren<Animator>();
        if (ac != null) ac.enabled = false;

        AudioSource aus = objGhost.GetComponentInChildren<AudioSource>();
        if (aus != null) aus.enabled = false;

        AudioListener ausln = objGhost.GetComponentInChildren<AudioListener>();
        if (ausln != null) ausln.enabled = false;

        ShortAttackCheck sac = objGhost.GetComponentInChildren<ShortAttackCheck>();
        if (sac != null) sac.enabled = false;

        BoxCollider2D[] arrBox2D = objGhost.GetComponentsInChildren<BoxCollider2D>();
        nCount = 0;
        for (; nCount < arrBox2D.Length; nCount++)
        {
            arrBox2D[nCount].enabled = false;
        }

        AfterImage data = new AfterImage()
        {
            showStartTime = Time.time,
            duration = m_fFadeTime,
            objGhost = objGhost,
            alpha = 0.7f
        };

        InitFadeInObj(data);
    }

    void InitFadeInObj(AfterImage data)
    {
        m_listGhost.Add(data);
    }

    void LateUpdate()
    {
        // Runs backwards so that RemoveAt does not shift entries not yet visited.
        for (int i = m_listGhost.Count - 1; i >= 0; i--)
        {
            AfterImage fadeinObj = m_listGhost[i];
            float elapsedTime = Time.time - fadeinObj.showStartTime;
            if (elapsedTime > fadeinObj.duration)
            {
                // The ghost's own material copies go with it.
                Renderer[] rsGhost = fadeinObj.objGhost.GetComponentsInChildren<Renderer>();
                for (int j = 0; j < rsGhost.Length; j++)
                    Destroy(rsGhost[j].material);
                Destroy(fadeinObj.objGhost);
                m_listGhost.RemoveAt(i);
            }
            else
            {
                fadeinObj.alpha -= m_fAlphaReduce * Time.deltaTime;

                Renderer[] rs = fadeinObj.objGhost.GetComponentsInChildren<Renderer>();

                for (int j = 0; j < rs.Length; j++)
                {
                    rs[j].material.SetColor("_TintColor",
                        new Color(m_colorOld.r, m_colorOld.g, m_colorOld.b, fadeinObj.alpha));
                }
            }
        }
    }

}
