/*
 * A platform that, once BeginBroken is called, waits m_fDelayActionTime seconds, shrinks its
 * collider to zero size and falls until it drops below y -2, where it deactivates itself. Start
 * records the spawn position and collider size and subscribes to the player's reborn event; that
 * handler stops the fall, reactivates the object and restores both values, and OnDestroy
 * unsubscribes.
 */
using UnityEngine;
using System.Collections;

public class BrokenStep : TerrBase
{
    private Transform m_trans;

	private Vector3 m_v3PosDefault;

    private Vector2 m_v2BoxSize;

    public float m_fDelayActionTime = 1;
    // 掉落的加速度
    public float m_fDropAddSpeed = -0.5f;
    private float m_fDropSpeed = 0;
	void Start()
	{
        m_trans = this.transform;
		m_v3PosDefault = m_trans.position;
        m_v2BoxSize = m_trans.GetComponent<BoxCollider2D>().size;
        PlayerController.OnNotifyReborn += OnNotifyReborn;
	}
    void OnDestroy()
    {
        PlayerController.OnNotifyReborn -= OnNotifyReborn;
    }
	private void resetPos()
	{
        if (m_trans != null)
        {
            m_trans.position = m_v3PosDefault;
            m_trans.GetComponent<BoxCollider2D>().size = m_v2BoxSize;
        }
	}
    void OnNotifyReborn(int nLevel)
    {
        this.StopAllCoroutines();
        this.gameObject.SetActive(true);
        resetPos();
    }

    IEnumerator playAnimBroken()
    {

        yield return new WaitForSeconds(m_fDelayActionTime);

        // The fall starts at -0.1, and m_fDropAddSpeed is added once per frame rather than per
        // second, so with the default -0.5 the speed is -0.6 after the first frame and -1.1 after
        // the second.
        m_fDropSpeed = -0.1f;
        m_trans.GetComponent<BoxCollider2D>().size = new Vector2(0, 0);

        while (this.gameObject.activeSelf)
        {
            float fOffsetY = m_fDropSpeed * Time.deltaTime;
            m_fDropSpeed += m_fDropAddSpeed;

            m_trans.position = new Vector3(m_trans.position.x, m_trans.position.y + fOffsetY, m_trans.position.z);

            if (m_trans.position.y < -2.0f)
            {
                m_fDropSpeed = 0;
                this.gameObject.SetActive(false);
            }
            yield return 0;
        }
    }

    public void BeginBroken()
    {
        this.StartCoroutine(playAnimBroken());
    }

}
