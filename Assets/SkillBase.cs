/*
 * Shows a camera-centred skill hit area for a set time and locks player input while it is up.
 * PlaySkill records the type, moves and activates the object, sets the collider offset and
 * restarts the hide timer, while Update keeps the area on the camera each frame. An E_SKILL_DING
 * area is shifted 250 units toward the side the player faces and hides after 0.01 seconds. Only
 * E_SKILL_KILL unlocks input when the area hides.
 */
using UnityEngine;
using System.Collections;

public class SkillBase : MonoBehaviour
{
    public enum eSkillType
    {
        E_SKILL_DING = 0,       //大钉
        E_SKILL_KILL = 1,       //战技
    }

    private eSkillType m_eSkillType;

    public eSkillType SkillType
    {
        get
        {
            return m_eSkillType;
        }
    }

    private BoxCollider2D m_boxSelf = null;

    void Start()
    {
        m_boxSelf = GetComponent<BoxCollider2D>();
    }


    void Update()
    {
        Vector3 position = Camera.main.transform.position;
        transform.position = new Vector3(position.x, position.y, transform.position.z);
    }

    public void PlaySkill(eSkillType eType, float fSec)
    {
        // PlaySkill can run before Start has cached the collider.
        if (m_boxSelf == null)
            m_boxSelf = GetComponent<BoxCollider2D>();

        m_eSkillType = eType;

        Vector3 position = Camera.main.transform.position;
        this.gameObject.SetActive(true);
        this.transform.position = new Vector3(position.x, position.y, transform.position.z);

        PlayerDataMgr.GetInstance().ForbitOperate = true;

        if (eType == eSkillType.E_SKILL_DING)
        {
            if (PlayerDataMgr.GetInstance().CurDir == PlayerDataMgr.ePlayerDirection.E_LEFT)
                m_boxSelf.offset = new Vector2(-250, 0);
            else
                m_boxSelf.offset = new Vector2(250, 0);

            fSec = 0.01f;
        }
        else
        {             
            m_boxSelf.offset = new Vector2(0, 0);
        }

        // Stopping first means a repeat call restarts the countdown rather than running two
        // timers.
        StopCoroutine("delayHideSkillRange");
        StartCoroutine("delayHideSkillRange", fSec);
    }

    IEnumerator delayHideSkillRange(float fSec)
    {
        yield return new WaitForSeconds(fSec);
        this.gameObject.SetActive(false);

        if (m_eSkillType == eSkillType.E_SKILL_KILL)
            PlayerDataMgr.GetInstance().ForbitOperate = false;
    }
}
