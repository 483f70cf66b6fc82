/*
 * While the player's body is inside this trigger and the player is not immortal, Update launches
 * trap projectiles at random intervals from the left or right edge of the camera view, flying
 * horizontally. Each launch runs generateTrapDrop: it fixes a row height, raises the static
 * OnNotifyWarn event, waits, then clones a cached inactive prototype (building and caching it from
 * the prefab on first use) and hands it to TrapDrop.Create. PlayerController's pause and ding
 * events stop pending launches and save the trigger flag in m_bTriggerBK; resume restores it, and
 * ding schedules its own resume. Handlers subscribed in Start are removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using selneRo;
using galvaTra.Audio;

/*
 ** 描述：
 陷阱，根据时间循环两边发射陷阱

 坐标相对于相机坐标，允许越界
 */
public class TerrTriggerBulletLR : TerrBase
{
    /// <summary>
    /// Appended to "prefab/trap/" to form both the cache key and the load path.
    /// </summary>
    public string m_strTrapName = "trap_1_1";

    /// <summary>
    /// Seconds between the warning event and the projectile appearing.
    /// </summary>
    public float m_fDelayCreateTime = 0.5f;
    /// <summary>
    /// Start makes this non-negative; the direction alone decides the sign of the velocity.
    /// </summary>
    public float m_fTrapSpeed = 3;

    /// <summary>
    /// When false the vertical offset is always m_v2RandomRange.x; when true it is drawn from [x,
    /// y].
    /// </summary>
    public bool m_bIsRandomRange = false;       // 是否是百分比随机
    public Vector2 m_v2RandomRange = new Vector2(0, 0); // 距离相机中心的范围
    /// <summary>
    /// After each launch the next wait is drawn from [x, y] seconds.
    /// </summary>
    public Vector2 m_v2TimeCreate = new Vector2(1, 2);  // 时间间隔

    public int m_nAttack = 1;

    /// <summary>
    /// With both switches false the else branch in Update still fires from the right.
    /// </summary>
    public bool m_bLeft = true;     // 开关
    public bool m_bRight = true;    // 开关

    /// <summary>
    /// True while the player's body collider is inside; Update only launches while it is set.
    /// </summary>
    private bool m_bTrigger = false;
    private float m_fDelayCreate = 0;
    private float m_fLastCreate = 0;
    
    /// <summary>
    /// Holds spawned clones; destroyed entries are pruned before each add.
    /// </summary>
    private List<GameObject> m_listShot = new List<GameObject>();

    /// <summary>
    /// The first argument receives the row's Y position, as passed in generateTrapDrop.
    /// </summary>
    public delegate void NotifyWarnHandler(float fPosX, float fSec, GlobalDefine.eDirection eDire);

    /// <summary>
    /// Static, so a listener hears warnings from every instance.
    /// </summary>
    static public event NotifyWarnHandler OnNotifyWarn;         // 预警通知
    private Transform m_transCamera;
    private Transform m_trans;

    /// <summary>
    /// While set, enter and exit events are ignored, so the flag restored on resume is the one
    /// saved at pause time.
    /// </summary>
    private bool m_bPauseIng = false;   // 恢复中的标识符

    void Start()
    {
        m_trans = this.transform;
        m_transCamera = Camera.main.transform;
        m_fTrapSpeed = m_fTrapSpeed > 0 ? m_fTrapSpeed : -m_fTrapSpeed;

        PlayerController.OnNotifyMonsterPause += new PlayerController.NotifyMonsterPauseHandler(OnNotifyMonsterPause);
        PlayerController.OnNotifyMonsterResume += new PlayerController.NotifyMonsterResumeHandler(OnNotifyMonsterResume);
        PlayerController.OnNotifyMonsterDing += new PlayerController.NotifyMonsterDingHandler(OnNotifyMonsterDing);

    }

    void OnDestroy()
    {
        PlayerController.OnNotifyMonsterPause -= new PlayerController.NotifyMonsterPauseHandler(OnNotifyMonsterPause);
        PlayerController.OnNotifyMonsterResume -= new PlayerController.NotifyMonsterResumeHandler(OnNotifyMonsterResume);
        PlayerController.OnNotifyMonsterDing -= new PlayerController.NotifyMonsterDingHandler(OnNotifyMonsterDing);
    }

    /// <summary>
    /// Only the first pause saves the flag, so a repeated pause cannot overwrite the backup with
    /// false. StopAllCoroutines also cancels launches whose warning was already sent.
    /// </summary>
    private void OnNotifyMonsterPause()
    {
        if (m_bPauseIng == false)
        {
            m_bTriggerBK = m_bTrigger;

            m_bTrigger = false;
            StopAllCoroutines();
            m_bPauseIng = true;
        }

       
    }

    private bool m_bTriggerBK = false;
    /// <summary>
    /// The argument is ignored.
    /// </summary>
    void OnNotifyMonsterResume(int value)
    {
           m_bTrigger = m_bTriggerBK;
           m_bPauseIng = false;
    }

    // 延迟恢复
    IEnumerator delayResume(float fSec)
    {
        yield return new WaitForSeconds(fSec);
        OnNotifyMonsterResume(0);
    }

    private void OnNotifyMonsterDing()
    {
        // Unlike a pause, this runs even when already paused; the backup is then kept, as the flag
        // is already cleared.
        if (m_bPauseIng == false)
            m_bTriggerBK = m_bTrigger;

        m_bTrigger = false;
        StopAllCoroutines();
        m_bPauseIng = true;
        // Because StopAllCoroutines runs first, a second ding cancels the earlier delayResume and
        // restarts the full delay.
        StartCoroutine("delayResume", GlobalDefine.F_TIME_DING_EFFECT);
    }

    // 进入时，压住子弹发射
    void OnTriggerEnter2D(Collider2D other)
    {
        if (m_bPauseIng == false)
        {
            // Only the collider named PLAYER_BODY that is a direct child of the player object
            // counts.
            if (other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform && other.name == GlobalDefine.PLAYER_BODY)
            {
                m_bTrigger = true;
            }
        }
        
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (m_bPauseIng == false)
        {
            if (other.transform.parent == PlayerDataMgr.GetInstance().m_ObjPlayer.transform && other.name == GlobalDefine.PLAYER_BODY)
            {
                m_bTrigger = false;
            }
        }
  
    }

	// Update is called once per frame
	void Update () 
    {
        // Immortality pauses launching without resetting the timer.
        if (m_bTrigger && !PlayerDataMgr.GetInstance().Immortal)
        {
            // Both timers start at 0, so the first launch happens on the first triggered frame;
            // e.g. last launch at 10 s with a 1.5 s draw fires again once Time.time passes 11.5.
            if (Time.time - m_fLastCreate > m_fDelayCreate)
            {
                GlobalDefine.eDirection eDire;
                if (m_bLeft && m_bRight)
                    eDire = Random.Range(0, 2) == 1 ? GlobalDefine.eDirection.E_DIRE_L : GlobalDefine.eDirection.E_DIRE_R;
                else if (m_bLeft)
                    eDire = GlobalDefine.eDirection.E_DIRE_L;
                else
                    eDire = GlobalDefine.eDirection.E_DIRE_R;
                
                // The projectile appears m_fDelayCreateTime later, so with short intervals several
                // launch coroutines can overlap.
                StartCoroutine(generateTrapDrop(m_fDelayCreateTime, eDire));

                m_fLastCreate = Time.time;
                m_fDelayCreate = Random.Range(m_v2TimeCreate.x, m_v2TimeCreate.y);
            }
        }
	}

    /// <summary>
    /// 生成陷阱
    /// </summary>
    IEnumerator generateTrapDrop(float delaySec, GlobalDefine.eDirection eDire)
    {
        float fRandomRange = m_v2RandomRange.x;
        if (m_bIsRandomRange)
            fRandomRange = Random.Range(m_v2RandomRange.x, m_v2RandomRange.y);

        float fPosX = 0;
        // 上下相对位置
        float fPosY = 0;
        float fPosYSign = 0;
        Vector2 v2Speed = new Vector2(0, 0);
        // Both cases use the same height; a left launch gets positive X speed and a right launch
        // negative.
        switch (eDire)
        {
            case GlobalDefine.eDirection.E_DIRE_L:
                fPosYSign = m_transCamera.position.y + fRandomRange;
                v2Speed = new Vector2(m_fTrapSpeed, 0.0f);
                fPosY = fPosYSign;
                break;
            case GlobalDefine.eDirection.E_DIRE_R:
                fPosYSign = m_transCamera.position.y + fRandomRange;
                v2Speed = new Vector2(-m_fTrapSpeed, 0.0f);
                fPosY = fPosYSign;
                break;
        }
        
        if (TerrTriggerBulletLR.OnNotifyWarn != null)
        {
            TerrTriggerBulletLR.OnNotifyWarn(fPosY, delaySec, eDire);
        }

        // Y was fixed before the wait to match the warning, while X is read afterwards from the
        // camera's current position.
        yield return new WaitForSeconds(delaySec);

        // E.g. camera x 10 and CameraWidth 6 give a left spawn at 4 and a right spawn at 16.
        if (eDire == GlobalDefine.eDirection.E_DIRE_L)
            fPosX = m_transCamera.position.x - PlayerDataMgr.GetInstance().CameraWidth;
        else
            fPosX = m_transCamera.position.x + PlayerDataMgr.GetInstance().CameraWidth;

        string strPath = "prefab/trap/" + m_strTrapName;
        GameObject objDrop = ObjCacheMgr.GetInstance().GetObject(strPath) as GameObject;
        TrapDrop drop = null;
        // The cached object is a deactivated template carrying TrapDrop; it is never launched
        // itself.
        if (null == objDrop)
        {
            UnityEngine.Object objPrefab = FS.Load(strPath);
            objDrop = Object.Instantiate(objPrefab) as GameObject;

            drop = objDrop.AddComponent<TrapDrop>();
            objDrop.SetActive(false);
            ObjCacheMgr.GetInstance().SetObject(strPath, objDrop);
        }
        
        // Every launch clones the template, so the cached copy stays inactive.
        objDrop = GameObject.Instantiate(objDrop) as GameObject;
        // Left launches mirror the X scale so the sprite faces its direction of travel.
        if (eDire == GlobalDefine.eDirection.E_DIRE_L)
            objDrop.transform.localScale = new Vector3(-objDrop.transform.localScale.x, objDrop.transform.localScale.y, objDrop.transform.localScale.z);

        objDrop.SetActive(true);
        drop = objDrop.GetComponent<TrapDrop>();
        drop.m_nAttack = m_nAttack;

        // Parented beside this trigger; Create then places it in world space at the edge position.
        objDrop.transform.parent = m_trans.parent;
        objDrop.transform.localPosition = new Vector3(0, 0, 0);

        // Shots already destroyed are dropped before this one is added.
        m_listShot.RemoveAll(obj => obj == null);
        m_listShot.Add(objDrop);

        // Z is kept from the clone so draw depth follows the prefab.
        drop.Create(new Vector3(fPosX, fPosY, objDrop.transform.position.z), v2Speed, GlobalDefine.eHurtType.E_HP);

        // 播放音效
        AudioController.GetInstance().PlayEffect(61, 1.0f);
    }


}
