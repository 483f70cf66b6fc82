/*
 * Runs one battle scene from setup to completion or exit. Start reads the current stage's config,
 * attaches the panel components, subscribes to static events from the player, bosses, monsters,
 * props and terrain triggers, spawns the characters and the stage prefab, and then starts the
 * intro through coroutines. Most shared state lives in the PlayerDataMgr singleton: ForbitOperate
 * blocks input and is set and cleared by the intro, the plot animations, death and completion.
 * Kill, collect and door events pass through StageCompleteDataMgr.checkComplete into playSuc,
 * which saves progress and reports scores. On death, time is frozen and the reborn panel offers a
 * revival paid with gold or an ad, within per-scene and per-day limits. OnDestroy disposes the
 * singletons and removes every static handler that initListener added.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using galvaTra.Audio;
using selneRo.Script.Battle.Guide;
using selneRo.Script.Battle.Terr;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using selneRo.Script.Battle.Prop;
using System.Globalization;
public class BattleManager : MonoBehaviour
{
    /// <summary>
    /// Hidden in the scene until playSceneIn activates it, after the loading panel is gone.
    /// </summary>
    public GameObject m_BtnShowPause;

    /// <summary>
    /// The next three objects get their panel components added at runtime in initData.
    /// PlayerDataMgr, playSuc and showTaskPanel later fetch PanelTask from m_PanelTaskTips with
    /// GetComponent.
    /// </summary>
    public GameObject m_PanelWarn;
    public GameObject m_PanelPause;
    public GameObject m_PanelTaskTips;
    /// <summary>
    /// Passed to PanelPause.SetRender and hidden by playSceneIn once loading ends.
    /// </summary>
    public GameObject m_objRender;

    public GameObject m_ObjTipsPanel;
    public GameObject m_ObjJoystick;
    public GameObject m_ObjEasyTouch;
    /// <summary>
    /// Parent of the spawned characters and owner of the MonsterGenMgr that many handlers enable
    /// and disable. Its "SkillRange" child must exist for loadLevel.
    /// </summary>
    public GameObject m_ObjBirthPoint;

    /// <summary>
    /// Each spawned PlayerController adds its own down and up handlers to this button in
    /// setPlayerParams.
    /// </summary>
    public GameObject m_BtnJump;
    /// <summary>
    /// Shown when a skill prop is collected and hidden when released, unless input is forbidden.
    /// Its child icons are named by the integer value of the prop type.
    /// </summary>
    public GameObject m_BtnSkill;

    //死亡
    public GameObject m_BtnReborn;
    /// <summary>
    /// The button under Btn_Ads in the reborn panel, bound to OnClickReborn. OnClickReborn clears
    /// its enabled flag when a gold revival starts; while it is false, OnClickReborn, OnClickHome
    /// and OnClickShowPause all return at once.
    /// </summary>
    Button m_btnUseHM;

    //顶部
    public GameObject m_PanelTop;

    //指引
    public Text m_textGuideDialog;
    /// <summary>
    /// Handed to GuideMgr in loadLevel.
    /// </summary>
    public GameObject m_PanelGuide;
    /// <summary>
    /// Shows the limit notices raised by the revival buttons.
    /// </summary>
    public GameObject m_PanelWarnTips;

    //设置
    public GameObject m_BtnSoundOpen;
    /// <summary>
    /// initData shows this button and hides the open one when audio is off at scene start. The two
    /// audio click handlers then swap which of the pair is visible.
    /// </summary>
    public GameObject m_BtnSoundClose;

    //商城
    public GameObject m_PanelShop;

    /// <summary>
    /// Found under the stage prefab's "Camera" child in loadLevel, so it stays null until loadLevel
    /// has run. Used by both vignette fades and by OnNotifyCameraParam.
    /// </summary>
    private VignetteAndChromaticAberration m_vigCamera = null;

    //计数完成界面
    bool m_bPlaySucIng = false;

    /// <summary>
    /// Revivals left in this scene, shared by the gold and ad paths. When it reaches zero, both
    /// revival buttons are made non-interactable. Stage 1 revivals bypass it.
    /// </summary>
    int m_nRebornTimes = 3;
    /// <summary>
    /// Ad revivals left in this scene, counted separately from the shared total.
    /// </summary>
    int m_nAdsRebornTimes = 3;
    /// <summary>
    /// Backing value of AdsDataLimitTimes. It holds 25 until PlayerPrefs supplies today's saved
    /// count.
    /// </summary>
    int m_nAdsDataLimit = 25;

    //音量控制
    bool m_bAudioPause = false;

    //判断通关时间
    float m_fTimeBegin = 0.0f;

    /// <summary>
    /// Every write also goes to PlayerPrefs with the day it was recorded, so the daily ad allowance
    /// survives restarts. The getter reads the saved count back when it was recorded today; on
    /// another day the field's full 25 begins the new day.
    /// </summary>
    int AdsDataLimitTimes
    {
        // The record time is the current local date written as an eight-digit yyyyMMdd number. The
        // count and the date are written together, so the count is only trusted on the day it was
        // saved.
        set
        {
            m_nAdsDataLimit = value;
            PlayerPrefs.SetInt(GlobalDefine.DATA_ADS_TIMES_DAY, m_nAdsDataLimit);
            PlayerPrefs.SetInt(GlobalDefine.DATA_ADS_TIMES_RECORD_TIME, int.Parse(System.DateTime.Now.ToString("yyyyMMdd")));
        }
        get
        {
            // If the key is missing, GetInt returns 0, which differs from today's number, so the
            // field is returned unchanged. adsFinished's decrement reads through this getter and
            // then writes back. For example, after three ads today the stored value is 22, and a
            // restart on the same day reads 22 again.
            if (PlayerPrefs.GetInt(GlobalDefine.DATA_ADS_TIMES_RECORD_TIME) == int.Parse(System.DateTime.Now.ToString("yyyyMMdd")))
                m_nAdsDataLimit = PlayerPrefs.GetInt(GlobalDefine.DATA_ADS_TIMES_DAY, m_nAdsDataLimit);
            return m_nAdsDataLimit;
        }
    }
    /// <summary>
    /// Must run before loadLevel, because loadLevel parses the birth position from the stage config
    /// read here. It also sets ForbitOperate, so input stays blocked until checkScenInEnd releases
    /// it.
    /// </summary>
    void initData()
    {
        // Unity honours targetFrameRate only when vSyncCount is 0, so both lines are needed for
        // the 30 fps cap.
        Application.targetFrameRate = 30;
        QualitySettings.vSyncCount = 0;
        //数据
        ItemDataMgr.GetInstance();
        StageItemDataMgr.GetInstance();
        MonsterDataMgr.GetInstance();
        PlayerDataMgr.GetInstance();

        // Reset so that checkScenInEnd and OnClickShowPause wait until the player's entrance sets
        // it to true again.
        PlayerDataMgr.GetInstance().IsEndSceneIn = false;
        ConfigDataMgr.GetInstance().ReadConfigsStage(PlayerDataMgr.GetInstance().CurStageId);
        PlayerDataMgr.GetInstance().ForbitOperate = true;
        gameObject.AddComponent<GuideMgr>();

        m_PanelWarn.AddComponent<PanelWarn>();
        m_PanelPause.AddComponent<PanelPause>().SetRender(m_objRender);
        m_PanelTaskTips.AddComponent<PanelTask>();

        //音效
        if (!AudioController.GetInstance().AudioOpen)
        {
            m_BtnSoundClose.SetActive(true);
            m_BtnSoundOpen.SetActive(false);
        }

        //当天广告是否启用
        if (AdsDataLimitTimes <= 0)
        {
            // Once the day's ad allowance is spent, the ad revival button starts disabled. The
            // gold button under Btn_Ads is not affected.
            Transform trAds = m_BtnReborn.transform.Find("Btn_Ads2/Button");
            Button btnAds = trAds.GetComponent<Button>();
            btnAds.interactable = false;
        }
    }

    /// <summary>
    /// Unity calls this with false when the app resumes. The pause menu then opens, unless the
    /// reborn panel or the shop is showing, since both already hold the game.
    /// </summary>
    void OnApplicationPause(bool bPause)
    {
        //失去焦点后弹出菜单
        if (!bPause)
        {
            if (!m_BtnReborn.activeSelf && !m_PanelShop.activeSelf)
            {
                OnClickPause();
            }
        }
    }

    /// <summary>
    /// Every static event subscribed here has a matching removal in removeListener. A static event
    /// keeps a reference to this instance, so a handler left attached would keep firing after the
    /// scene is destroyed. This method also assigns m_btnUseHM, which the click handlers read
    /// later.
    /// </summary>
    void initListener()
    {
        CameraController.On_CameraMove += new CameraController.CameraMovehander(OnCameraMove);
        Transform tranBtnReborn = m_BtnReborn.transform.Find("Btn_Ads/Button");
        m_btnUseHM = tranBtnReborn.GetComponent<Button>();
        EventTriggerListener.Get(m_btnUseHM.gameObject, true).onClick += OnClickReborn;
        Transform tranBtnRebornAds = m_BtnReborn.transform.Find("Btn_Ads2/Button");
        EventTriggerListener.Get(tranBtnRebornAds.gameObject, true).onClick += onClickAds;

        Transform tranBtnHome = m_BtnReborn.transform.Find("Btn_Home/Button");
        EventTriggerListener.Get(tranBtnHome.gameObject, true).onClick += OnClickHome;
        EventTriggerListener.Get(m_BtnSkill, true).onUp += OnClickSkillUp;
        PlayerController.OnNotifyDied += new PlayerController.NotifyDiedHandler(showBtnReborn);
        TerrTriggerCameraFog.OnNotifyCameraParam += new TerrTriggerCameraFog.NotifyCameraParamHandler(OnNotifyCameraParam);
        // The four boss classes each declare their own delegate types, but all of them route to
        // the same two handlers, with the boss id as the argument.
        BossRhino.OnNotifyBossDied += new BossRhino.NotifyBossDiedHandler(OnNotifyBossDied);
        BossRhino.OnNotifyBossDiedStart += new BossRhino.NotifyBossDiedHandler(OnNotifyBossDiedStart);

        BossLeopard.OnNotifyBossDied += new BossLeopard.NotifyBossDiedHandler(OnNotifyBossDied);
        BossLeopard.OnNotifyBossDiedStart += new BossLeopard.NotifyBossDiedHandler(OnNotifyBossDiedStart);

        BossSnake.OnNotifyBossDied += new BossSnake.NotifyBossDiedHandler(OnNotifyBossDied);
        BossSnake.OnNotifyBossDiedStart += new BossSnake.NotifyBossDiedHandler(OnNotifyBossDiedStart);

        BossHunshi.OnNotifyBossDied += new BossHunshi.NotifyBossDiedHandler(OnNotifyBossDied);
        BossHunshi.OnNotifyBossDiedStart += new BossHunshi.NotifyBossDiedHandler(OnNotifyBossDiedStart);

        MonsterBase.OnNotifyMonsterDied += new MonsterBase.NotifyMonsterDiedHandler(OnNotifyMonsterDied);

        //道具通知
        PlayerCollider.OnNotifyCollectProp += new PlayerCollider.NotifyCollectPropHandler(OnNotifyCollectProp);

        PlayerController.OnNotifyMonsterPause += new PlayerController.NotifyMonsterPauseHandler(OnNotifyMonsterPause);
        PlayerController.OnNotifyMonsterResume += new PlayerController.NotifyMonsterResumeHandler(OnNotifyMonsterResume);
        PlayerController.OnNotifyMonsterDing += new PlayerController.NotifyMonsterDingHandler(OnNotifyMonsterDing);
    }

    /// <summary>
    /// The order matters: the controls stay hidden until the intro, initData reads the config
    /// before loadLevel uses it, and the props are loaded under the birth point only after the
    /// stage exists.
    /// </summary>
    void Start()
    {
        EasyJoystick joy = m_ObjJoystick.GetComponent<EasyJoystick>();
        joy.RestrictArea = true;
        m_ObjJoystick.SetActive(false);
        m_ObjEasyTouch.SetActive(false);
        // Stored on PlayerDataMgr so other code can reach the joystick through it.
        PlayerDataMgr.GetInstance().m_mainJoystick = joy;
        initData();
        initListener();
        loadLevel();

        PropGenMgr.GetInstance().LoadProp(m_ObjBirthPoint.transform);

        StartCoroutine(playSceneIn());
        //预先缓存音效
        AudioController.GetInstance().PreCacheAudioRes();
    }

    /// <summary>
    /// Lowers the vignette from 1.0 by 0.01 per frame until it is at or below 0.261, which takes
    /// about 74 frames, or roughly 2.5 s at the 30 fps target. It then pins the value at exactly
    /// 0.261 and restores the time scale. With no vignette it does nothing, and the time scale is
    /// left as it was.
    /// </summary>
    private IEnumerator playStartAnim()
    {
        if (m_vigCamera)
        {
            m_vigCamera.enabled = true;
            float fValue = 1.0f;
            while (fValue > 0.261)
            {
                m_vigCamera.intensity = fValue;
                fValue -= 0.01f;
                yield return null;
            }

            m_vigCamera.intensity = 0.261f;
            Time.timeScale = 1.0f;
        }
    }
    /// <summary>
    /// Started by name from playSceneIn. It waits for the entrance to end, opens the task panel,
    /// and then raises ForbitOperate and polls until other code clears it. Only then does it
    /// advance the guide to its wait step and release input for play.
    /// </summary>
    IEnumerator checkScenInEnd()
    {
        while (!PlayerDataMgr.GetInstance().IsEndSceneIn)
        {
            yield return null;
        }

        //任务指引
        showTaskPanel();
        PlayerDataMgr.GetInstance().ForbitOperate = true;
        //等任务界面关闭
        while (PlayerDataMgr.GetInstance().ForbitOperate)
        {
            yield return null;
        }

        GuideMgr.GetInstance().NextGuide(GuideMgr.eGuideStep.E_STEP_WAIT);
        PlayerDataMgr.GetInstance().ForbitOperate = false;
    }
    /// <summary>
    /// Polls each frame until the loading panel's skip flag is set. After that, the steps run in a
    /// fixed sequence: hide loading, show the pause button, wait 1 s, play the player entrance,
    /// start checkScenInEnd, wait 0.3 s, then show the controls and start the music. WaitForSeconds
    /// uses scaled time, so a time scale of 0 would stall this sequence.
    /// </summary>
    IEnumerator playSceneIn()
    {

        while (!PanelLoading.GetInstance().m_bIsClickSkip)
        {
            yield return null;
        }

        // Stages 1 and 9, the same two stages whose clear ends the guide in playSuc, do not switch
        // monster generation on here.
        if (PlayerDataMgr.GetInstance().CurStageId != 1 && PlayerDataMgr.GetInstance().CurStageId != 9)
        {
            m_ObjBirthPoint.GetComponent<MonsterGenMgr>().enabled = true;
        }
        PanelLoading.GetInstance().HidePanel();
        m_objRender.SetActive(false);
        m_BtnShowPause.SetActive(true);
        yield return new WaitForSeconds(1.0f);
        PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().PlaySceneIn();
        StartCoroutine("checkScenInEnd");

        yield return new WaitForSeconds(0.3f);

        m_ObjJoystick.SetActive(true);
        m_ObjEasyTouch.SetActive(true);

        #region 背景音乐
        //背景音乐
        AudioController.GetInstance().PlayBgMusic();
        // The clear timer starts only after the intro, so playSuc's time score leaves out loading
        // and the entrance. Time.time is scaled, so any stretch with the time scale at 0 adds
        // nothing to it.
        AudioController.GetInstance().PlayAmbientMusic();
        #endregion
        //计时器
        m_fTimeBegin = Time.time;
    }

    /// <summary>
    /// Raises the vignette from 0.1 by 0.01 per frame while it is at or below 1, which takes about
    /// 90 frames. It then sets the time scale to 1. Yielding null still advances frames when the
    /// time scale is 0, so the fade runs even after playEnd has frozen time.
    /// </summary>
    private IEnumerator playEndAnim()
    {
        if (m_vigCamera != null)
        {
            m_vigCamera.enabled = true;
            float fValue = 0.1f;
            while (fValue <= 1)
            {
                if (fValue > 1)
                {
                    fValue = 1;
                }
                m_vigCamera.intensity = fValue;
                fValue += 0.01f;
                yield return null;
            }
            Time.timeScale = 1.0f;
        }
    }

    /// <summary>
    /// Waits for the whole end fade before loading the named scene.
    /// </summary>
    IEnumerator playEndAndLoading(string levelName)
    {
        yield return StartCoroutine("playEndAnim");

        SceneManager.LoadScene(levelName);
    }

    /// <summary>
    /// Passed to PanelTask.ShowComplete in playSuc as its callback. It freezes time, silences all
    /// audio and shows the loading panel.
    /// </summary>
    void playEnd()
    {
        Time.timeScale = 0;
        AudioController.GetInstance().StopAll();
        PanelLoading.GetInstance().ShowPanel();
    }

    /// <summary>
    /// Raised by PlayerController.OnNotifyDied. The panel opens only if it is not already open and
    /// the loading panel's first child is inactive, so a repeated death signal or a death during
    /// loading does nothing. Freezing time also pauses every WaitForSeconds coroutine until
    /// payRebornSuc or OnClickHome sets the time scale back to 1.
    /// </summary>
    void showBtnReborn()
    {
        if (m_BtnReborn)
        {
            if (m_BtnReborn.activeSelf == false && !PanelLoading.GetInstance().transform.GetChild(0).gameObject.activeSelf)
            {
                m_BtnReborn.SetActive(true);
                Time.timeScale = 0;
                PlayerDataMgr.GetInstance().ForbitOperate = true;
                AudioController.GetInstance().StopMoveSound();
            }
        }
    }

    /// <summary>
    /// Restores the standard orthographic size and turns player following back on when a plot
    /// animation ends.
    /// </summary>
    void resetCamera()
    {
        CameraController cc = Camera.main.GetComponent<CameraController>();
        Camera.main.orthographicSize = GlobalDefine.F_CAMERA_ORTSIZE;
        cc.m_bFollowPlayer = true;
    }

    /// <summary>
    /// Started when the donghua2 clip finishes. Input is released before the start fade plays.
    /// </summary>
    IEnumerator playPlotEnd()
    {
        resetCamera();
        PlayerDataMgr.GetInstance().ForbitOperate = false;
        yield return StartCoroutine("playStartAnim");
    }

    /// <summary>
    /// Converts the pointer position to world space and returns true if any 2D collider at that
    /// point has the tag "UnLock". It returns false when nothing overlaps.
    /// </summary>
    bool IsClickUnLock()
    {
        Vector2 v2Point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Collider2D[] collider2Ds = Physics2D.OverlapPointAll(v2Point);
        if (collider2Ds.Length > 0)
        {
            foreach (var collider in collider2Ds)
            {
                if (collider.gameObject.tag == "UnLock")
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Called every frame. The first block runs on a pointer release: it chains the next clip once
    /// the current one has passed normalizedTime 1, meaning one full play. The second block runs
    /// every frame and handles the clips that end a plot. Both blocks act only when the animator
    /// state's name matches m_strCurStageAnimName; a state with any other name is ignored, whatever
    /// its time.
    /// </summary>
    void checkPlayStagePlot()
    {
        Animator anim = PlayerDataMgr.GetInstance().m_animStage;
        if (anim == null)
        {
            return;
        }
        //播放中点击
        if (Input.GetMouseButtonUp(0))
        {
            {
                AnimatorStateInfo animInfo = anim.GetCurrentAnimatorStateInfo(0);
                if (anim != null && anim.enabled && animInfo.normalizedTime > 1.0f && animInfo.IsName(PlayerDataMgr.GetInstance().m_strCurStageAnimName))
                {
                    switch (PlayerDataMgr.GetInstance().m_strCurStageAnimName)
                    {
                        case "donghua1":
                            {
                                PlayerDataMgr.GetInstance().PlayStageAnim("donghua2");
                                break;
                            }

                        case "plot_door_4":
                            {
                                // m_bGetPlotProp is set when plot_fire_2 ends. Before that,
                                // tapping after plot_door_4 plays plot_door_3. Afterwards, the tap
                                // leaves plot_door_4 as it is.
                                if (!PlayerDataMgr.GetInstance().m_bGetPlotProp)
                                {
                                    PlayerDataMgr.GetInstance().PlayStageAnim("plot_door_3");
                                }

                                break;
                            }
                        default:
                            break;
                    }
                }
            }
        }

        // Each ending below disables the animator. Because this check requires anim.enabled, the
        // same ending cannot run again on the next frame.
        if (anim != null && anim.enabled)
        {
            AnimatorStateInfo animInfo = anim.GetCurrentAnimatorStateInfo(0);
            if (animInfo.normalizedTime > 1.0f && animInfo.IsName(PlayerDataMgr.GetInstance().m_strCurStageAnimName))
            {
                switch (PlayerDataMgr.GetInstance().m_strCurStageAnimName)
                {
                    case "donghua2":
                        {
                            StartCoroutine("playPlotEnd");
                            anim.enabled = false;
                            break;
                        }
                    case "plot_fire_2":
                        {
                            PlayerDataMgr.GetInstance().m_bGetPlotProp = true;
                            anim.enabled = false;
                            PlayerDataMgr.GetInstance().ForbitOperate = false;
                            resetCamera();
                            break;
                        }
                    case "plot_door_3":
                    case "plot_door_2":
                        {
                            PlayerDataMgr.GetInstance().ForbitOperate = false;
                            anim.enabled = false;
                            resetCamera();
                            break;
                        }
                    default:
                        break;
                }
            }
        }
    }
    void Update()
    {
        checkPlayStagePlot();
    }
    /// <summary>
    /// Passes the boss id, with a zero position, to the completion check for the kill-boss type.
    /// The stage is completed only when that check returns true.
    /// </summary>
    void OnNotifyBossDied(int nId)
    {
        if (StageCompleteDataMgr.GetInstance().checkComplete(StageCompleteDataMgr.eStageCompleteType.E_KILL_BOSS, nId, new Vector3(0, 0, 0)))
        {
            playSuc();
        }
    }

    /// <summary>
    /// Turns on motion blur, widens the field of view by 3 at 3 per scaled second, which takes
    /// about 1 s, and then turns the blur off. The target is fixed at the start, so a view of 60
    /// stops at 63. While the time scale is 0, deltaTime is 0 and the loop waits.
    /// </summary>
    IEnumerator playCameraEndAnim()
    {
        MotionBlur mb = Camera.main.GetComponent<MotionBlur>();
        mb.enabled = true;

        float targetSize = Camera.main.fieldOfView + 3;
        while (Camera.main.fieldOfView < targetSize)
        {
            Camera.main.fieldOfView += Time.deltaTime * 3;
            yield return null;
        }
        mb.enabled = false;
    }
    /// <summary>
    /// If this kill will complete the stage, monster spawning stops as the death begins, before
    /// OnNotifyBossDied runs playSuc. The HP panel is hidden and the camera effect runs for every
    /// boss, whether or not the stage is completed.
    /// </summary>
    void OnNotifyBossDiedStart(int nId)
    {
        if (StageCompleteDataMgr.GetInstance().checkComplete(StageCompleteDataMgr.eStageCompleteType.E_KILL_BOSS, nId, new Vector3(0, 0, 0)))
        {
            m_ObjBirthPoint.GetComponent<MonsterGenMgr>().enabled = false;
        }
        if (PanelHp.GetInstance() != null)
        {
            PanelHp.GetInstance().HidePanel();
        }
        StartCoroutine("playCameraEndAnim");
    }

    /// <summary>
    /// Like the boss check, but it also passes the monster's position to the kill-monster
    /// completion type.
    /// </summary>
    void OnNotifyMonsterDied(int nId, Vector3 v3Pos)
    {
        if (StageCompleteDataMgr.GetInstance().checkComplete(StageCompleteDataMgr.eStageCompleteType.E_KILL_MONSTER, nId, v3Pos))
        {
            playSuc();
        }
    }

    /// <summary>
    /// Hides the icon of the previously owned prop type, if a child of that name exists, and shows
    /// the icon of the new type. The child for the new type must exist, because Find's result is
    /// used without a null check.
    /// </summary>
    void setBtnSkill(PropBase.ePropType eType)
    {
        PropBase.ePropType eOldType = PlayerDataMgr.GetInstance().CurOwnPropType;
        m_BtnSkill.SetActive(true);
        // Concatenating with "" turns the enum's integer into the child name; for example, value 3
        // finds child "3".
        Transform trIcon = m_BtnSkill.transform.Find("" + (int)eOldType);
        if (trIcon != null)
        {
            trIcon.gameObject.SetActive(false);
        }
        trIcon = m_BtnSkill.transform.Find("" + (int)eType);
        trIcon.gameObject.SetActive(true);
        PlayerDataMgr.GetInstance().CurOwnPropType = eType;
    }
    void OnNotifyMonsterPause()
    {
        m_ObjBirthPoint.GetComponent<MonsterGenMgr>().enabled = false;
    }
    void OnNotifyMonsterResume(int nHp)
    {
        m_ObjBirthPoint.GetComponent<MonsterGenMgr>().enabled = true;
    }

    /// <summary>
    /// Re-enables monster generation after fSec scaled seconds.
    /// </summary>
    IEnumerator delayResume( float fSec )
    {
        yield return new WaitForSeconds(fSec);
        m_ObjBirthPoint.GetComponent<MonsterGenMgr>().enabled = true;
    }
    /// <summary>
    /// Stops spawning for GlobalDefine.F_TIME_DING_EFFECT seconds. A second call while one is
    /// pending starts another coroutine, and each one re-enables spawning when its own delay ends.
    /// </summary>
    void OnNotifyMonsterDing()
    {
        m_ObjBirthPoint.GetComponent<MonsterGenMgr>().enabled = false;
        StartCoroutine("delayResume", GlobalDefine.F_TIME_DING_EFFECT);
    }

    //收集道具
    void OnNotifyCollectProp(PropBase.ePropType eType, Vector3 v3Pos, int nPropId)
    {
        // Collect and door props can complete the stage, HP props heal, and the seven skill types
        // replace the skill button's icon.
        switch (eType)
        {
            case PropBase.ePropType.E_PROP_COLLECT:
                {
                    if (StageCompleteDataMgr.GetInstance().checkComplete(StageCompleteDataMgr.eStageCompleteType.E_COLLECT_PROP, nPropId, v3Pos))
                    {
                        playSuc();
                    }
                    break;
                }
            case PropBase.ePropType.E_PROP_HP:
                {
                    // Healing is skipped when the player is already dead.
                    if (PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState() != RoleBase.eRoleState.E_DIED)
                    {
                        PlayerDataMgr.GetInstance().AddHp();
                    }
                    break;
                }
            case PropBase.ePropType.E_PROP_HUOYAN:
            case PropBase.ePropType.E_PROP_KILL:
            case PropBase.ePropType.E_PROP_WEAPON:
            case PropBase.ePropType.E_PROP_SHIELD:
            case PropBase.ePropType.E_PROP_GHOST:
            case PropBase.ePropType.E_PROP_FLUSH:
            case PropBase.ePropType.E_PROP_DING:
                {
                    setBtnSkill(eType);
                    break;
                }
            // A door completes the stage at once, without consulting StageCompleteDataMgr.
            case PropBase.ePropType.E_PROP_DOOR:
                {
                    playSuc();
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Posts "uid|channel|value|0" to DATA_URL plus "game_stage/". It does nothing when no
    /// ThirdPtfMgr instance exists.
    /// </summary>
    void httpSaveStageInfo(int nValue)
    {
        if (ThirdPtfMgr.Instance == null)
        {
            return;
        }
        string strUrl = GlobalDefine.DATA_URL + "game_stage/";
        string strPost = ThirdPtfMgr.Instance.m_strUid + "|" + ThirdPtfMgr.Instance.m_strChannelId + "|" + nValue + "|0";
        HttpMgr.HttpPost(strUrl, strPost);
    }
    /// <summary>
    /// m_bPlaySucIng is only ever set to true in this class, so completion runs once per scene,
    /// even if a boss death and a door both trigger it.
    /// </summary>
    void playSuc()
    {
        if (m_bPlaySucIng)
        {
            return;
        }
        m_bPlaySucIng = true;
        // Clearing stage 1 or 9 saves that its tutorial is done.
        if (PlayerDataMgr.GetInstance().CurStageId == 1 || PlayerDataMgr.GetInstance().CurStageId == 9) GuideMgr.GetInstance().EndGuide();
        //这里需要传参数回去，要解锁的关卡ID
        int nNextStageId = PlayerDataMgr.GetInstance().CurStageId + 1;
        // From here on, CurStageId names the next stage. The score below uses nNextStageId - 1 for
        // the stage just cleared.
        PlayerDataMgr.GetInstance().CurStageId = nNextStageId;
        int nMaxId = PlayerDataMgr.GetInstance().MaxUnLockStageId;

        // Clearing the last stage gives a next id of N_STAGE_NUM + 1, so LAST_LEVEL is capped at
        // N_STAGE_NUM.
        if (nNextStageId <= GlobalDefine.N_STAGE_NUM)
        {
            PlayerPrefs.SetInt(GlobalDefine.LAST_LEVEL, nNextStageId);
        }
        else
        {
            PlayerPrefs.SetInt(GlobalDefine.LAST_LEVEL, GlobalDefine.N_STAGE_NUM);
        }

        // Only a first clear raises the unlocked maximum and posts it to the server.
        if (nMaxId < nNextStageId)
        {
            httpSaveStageInfo(nNextStageId);
            PlayerDataMgr.GetInstance().MaxUnLockStageId = nNextStageId;
            PlayerPrefs.SetInt(GlobalDefine.MAX_UNLOCKLEVEL, nNextStageId);
        }

        //暂停耗时计数
        PlayerDataMgr.GetInstance().ForbitOperate = true;
        // ShowComplete receives playEnd as its callback. Monsters are paused and buffs removed so
        // nothing acts during the completion screen.
        AudioController.GetInstance().StopAll();
        m_PanelTaskTips.GetComponent<PanelTask>().ShowComplete(playEnd);
        PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().PauseMonster();
        PlayerDataMgr.GetInstance().RemoveAllBuff();

        // 计时排名
        if (ThirdPtfMgr.Instance == null)
        {
            // Without a platform instance, the leaderboards, total time and kill count below are
            // all skipped.
            return;
        }

        long lKilledMonsNum = PlayerDataMgr.GetInstance().KilledMonsNum;
        float fTimeSpend = Time.time - m_fTimeBegin;
        //排名成绩为 关卡数*10000 + 关卡内的耗时得分
        long lValue = (nNextStageId - 1) * 10000;
        // The score is the stage count times 10000, plus up to 1000 for a clear under 300 s. For
        // example, clearing stage 3 in 120 s gives 30000 + (180 × 1000 / 300) = 30600. A clear of
        // 300 s or more adds nothing.
        if (fTimeSpend < 300.0f)
        {
            lValue += (int)((300.0f - fTimeSpend) * 1000 / 300.0f);
        }
        ThirdPtfMgr.Instance.CommitLeaderboards(ThirdPtfMgr.eLeaderboardsType.eLeaderboardsType_PROGRESSION, lValue);
        //追加时间累计
        if (nNextStageId <= GlobalDefine.N_STAGE_NUM)
        {
            // Total time grows only while the cleared stage is within N_STAGE_NUM.
            PlayerDataMgr.GetInstance().AddTotalTime(fTimeSpend);
        }
        //第一个成就，杀1000个怪物
        int nTotalKillNum = PlayerPrefs.GetInt("total_kill_num", 0);

        // Below 1000 the total is added to, and the achievement is committed on the clear that
        // reaches 1000; for example, 990 + 15 = 1005. From 1000 on, the total is capped at 99999,
        // and once it sits there it no longer changes.
        if (nTotalKillNum < 1000)
        {
            nTotalKillNum += (int)lKilledMonsNum;
            PlayerPrefs.SetInt("total_kill_num", nTotalKillNum);
            if (nTotalKillNum >= 1000)
            {
                ThirdPtfMgr.Instance.CommitAchievements(ThirdPtfMgr.eAchievementsType.eAchievementsType_3);
            }
        }
        else if (nTotalKillNum < 99999)
        {
            nTotalKillNum += (int)lKilledMonsNum;
            if (nTotalKillNum > 99999)
            {
                nTotalKillNum = 99999;
            }
            PlayerPrefs.SetInt("total_kill_num", nTotalKillNum);
        }
        // The running kill total goes to the leaderboard only when this stage had any kills.
        if (lKilledMonsNum != 0)
        {
            ThirdPtfMgr.Instance.CommitLeaderboards(ThirdPtfMgr.eLeaderboardsType.eLeaderboardsType_MONSTER_KILL, nTotalKillNum);
        }
    }

    /// <summary>
    /// The callback for ShowRebornAnim, which adsFinished also calls directly. Replaying
    /// BtnFuhuo_01 from time 0 and calling Update(0) before hiding resets the panel's animation, so
    /// it starts from its first frame the next time it opens. Monster generation is left disabled
    /// here.
    /// </summary>
    void payRebornSuc()
    {
        AudioController.GetInstance().PlayEffect((int)eAudioEffectDefine.UI_CHANGE_PANEL, 1.0f);
        Time.timeScale = 1.0f;
        Animator anim = m_BtnReborn.GetComponent<Animator>();
        anim.Play("BtnFuhuo_01", 0, 0);
        anim.Update(0);
        m_BtnReborn.SetActive(false);

        PlayerDataMgr.GetInstance().ForbitOperate = false;
        PlayerDataMgr.GetInstance().Immortal = true;

        // Called before Reborn, as loadLevel also does before recording the start position.
        TerrGenMgr.GetInstance().FindLatestObjIndex();
        PlayerDataMgr.GetInstance().Reborn();
        m_ObjBirthPoint.GetComponent<MonsterGenMgr>().enabled = false;
    }

    /// <summary>
    /// Called when ShowAd finishes, and the only place the ad counters drop. Starting from 3, 3 and
    /// 25, one ad leaves 2, 2 and 24, with the daily count saved through AdsDataLimitTimes. If the
    /// shared count hits 0 while the ad button stays interactable, onClickAds still refuses with
    /// the reborn-limit notice.
    /// </summary>
    void adsFinished()
    {
        //扣除复活次数
        m_nAdsRebornTimes--;
        m_nRebornTimes--;
        AdsDataLimitTimes--;
        if (m_nRebornTimes <= 0)
        {
            Transform tranBtnReborn = m_BtnReborn.transform.Find("Btn_Ads/Button");
            Button btnReborn = tranBtnReborn.GetComponent<Button>();
            btnReborn.interactable = false;
        }
        if (m_nAdsRebornTimes <= 0)
        {
            Transform tranBtnReborn = m_BtnReborn.transform.Find("Btn_Ads2/Button");
            Button btnReborn = tranBtnReborn.GetComponent<Button>();
            btnReborn.interactable = false;
        }
        else
        {
            if (AdsDataLimitTimes <= 0)
            {
                Transform tranBtnReborn = m_BtnReborn.transform.Find("Btn_Ads2/Button");
                Button btnReborn = tranBtnReborn.GetComponent<Button>();
                btnReborn.interactable = false;
            }
        }

        payRebornSuc();
    }

    /// <summary>
    /// Checks run in order: network, shared limit, scene ad limit, daily limit, then the ad
    /// helper's state. The first three limit failures show a notice, while a helper that is not
    /// ready returns silently. The offline notice appears only if the PanelWarnTips singleton
    /// exists; the limit notices use the component on m_PanelWarnTips.
    /// </summary>
    void onClickAds(GameObject obj)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (PanelWarnTips.GetInstance() != null)
            {
                PanelWarnTips.GetInstance().ShowNotice(PanelWarnTips.eTipsType.E_NET_ERROR);
            }
            return;
        }
        if (m_nRebornTimes <= 0)
        {
            m_PanelWarnTips.GetComponent<PanelWarnTips>().ShowNotice(PanelWarnTips.eTipsType.E_REBORN_LIMIT);
            return;
        }

        if (m_nAdsRebornTimes <= 0)
        {
            m_PanelWarnTips.GetComponent<PanelWarnTips>().ShowNotice(PanelWarnTips.eTipsType.E_ADS_TIMES_LIMIT);
            return;
        }
        if (AdsDataLimitTimes <= 0)
        {
            m_PanelWarnTips.GetComponent<PanelWarnTips>().ShowNotice(PanelWarnTips.eTipsType.E_ADS_TIMES_LIMIT_DAY);
            return;
        }

        if (!UnityAdsHelper.isSupported)
        {
            return;
        }

        if (!UnityAdsHelper.isInitialized)
        {
            return;
        }

        if (UnityAdsHelper.isShowing)
        {
            return;
        }
        UnityAdsHelper.ShowAd(GlobalDefine.STR_POINT_REBORN, adsFinished);
    }


    //复活
    public void OnClickReborn(GameObject obj)
    {
        // m_btnUseHM's enabled flag is cleared further down when a gold revival starts.
        if (!m_btnUseHM.enabled)
        {
            return;
        }

        // Stage 1 revives for free: no gold is spent, no counter changes, and the button stays
        // enabled.
        if (PlayerDataMgr.GetInstance().CurStageId == 1)
        {
            m_BtnReborn.GetComponent<PanelReborn>().ShowRebornAnim(payRebornSuc);
            return;
        }

        if (m_nRebornTimes <= 0)
        {
            m_PanelWarnTips.GetComponent<PanelWarnTips>().ShowNotice(PanelWarnTips.eTipsType.E_REBORN_LIMIT);
            return;
        }
        // Each gold revival costs one coin and one shared revival. With no gold, the shop opens
        // instead.
        if (PlayerDataMgr.GetInstance().GoldNum > 0)   //有足够金币，原地复活
        {
            PlayerDataMgr.GetInstance().GoldNum--;
            m_BtnReborn.GetComponent<PanelReborn>().ShowRebornAnim(payRebornSuc);
            m_btnUseHM.enabled = false;
            m_PanelTop.SetActive(false);
            m_nRebornTimes--;
            if (m_nRebornTimes <= 0)
            {
                Transform tranBtnReborn = m_BtnReborn.transform.Find("Btn_Ads/Button");
                Button btnReborn = tranBtnReborn.GetComponent<Button>();
                btnReborn.interactable = false;

                Transform tranBtnReborn2 = m_BtnReborn.transform.Find("Btn_Ads2/Button");
                Button btnReborn2 = tranBtnReborn2.GetComponent<Button>();
                btnReborn2.interactable = false;
            }
        }
        else
        {
            OnClickStore();
        }
    }

    //返回首页
    public void OnClickHome(GameObject obj)
    {
        // Restores the time scale that showBtnReborn froze before loading the main scene.
        if (!m_btnUseHM.enabled)
        {
            return;
        }
        AudioController.GetInstance().StopAll();
        AudioController.GetInstance().PlayEffect((int)eAudioEffectDefine.UI_CHANGE_PANEL, 1.0f);
        Time.timeScale = 1.0f;
        Application.LoadLevel(GlobalDefine.LEVEL_MAIN);
    }

    //预加载角色参数，生成
    void setPlayerParams(Transform tranBirthP, int nIdx, Vector3 v3Pos)
    {
        // Loads the character prefab "prefab/player/player_s_" plus the index and spawns it under
        // the birth point. Every spawned character goes into m_listObjPlayer.
        Object objPlayer = Resources.Load("prefab/player/player_s_" + nIdx);
        GameObject goPlayer = objPlayer as GameObject;
        GameObject objPl = (GameObject)Instantiate(goPlayer);
        objPl.transform.parent = tranBirthP;
        objPl.transform.position = v3Pos;

        PlayerDataMgr.GetInstance().m_listObjPlayer.Add(objPl);

        // Characters other than the hero are parked at x and y of -1000, keeping z. Only the hero
        // becomes m_ObjPlayer.
        if (nIdx != (int)PlayerDataMgr.eRoleType.eRoleType_Hero)
        {
            objPl.transform.position = new Vector3(-1000.0f, -1000.0f, v3Pos.z);
        }
        else
        {
            PlayerDataMgr.GetInstance().m_ObjPlayer = objPl;
        }

        //按钮事件
        PlayerController pc = objPl.AddComponent<PlayerController>();
        // Every spawned character subscribes, so skill and jump presses reach each
        // PlayerController, not only the hero's.
        EventTriggerListener.Get(m_BtnSkill, true).onUp += pc.OnClickSkillUp;
        EventTriggerListener.Get(m_BtnJump, true).onDown += pc.OnClickJumpDown;
        EventTriggerListener.Get(m_BtnJump, true).onUp += pc.OnClickJumpUp;
    }

    /// <summary>
    /// Releasing the skill hides its button, except while input is forbidden.
    /// </summary>
    void OnClickSkillUp(GameObject obj)
    {
        if (!PlayerDataMgr.GetInstance().ForbitOperate)
        {
            m_BtnSkill.SetActive(false);
        }
    }

    //开始
    void loadLevel()
    {
        //绑定指引
        GuideMgr.GetInstance().SetGuidePanel(m_PanelGuide);

        //玩家出生节点
        Transform tranBirthP = m_ObjBirthPoint.transform;
        // AddComponent attaches a new SkillBase to the SkillRange child each time loadLevel runs.
        GameObject objSkillBase = tranBirthP.Find("SkillRange").gameObject;
        PlayerDataMgr.GetInstance().m_SkillBase = objSkillBase.AddComponent<SkillBase>();

        //预加载角色，播放出生效果
        float fX = float.Parse(ConfigDataMgr.GetInstance().GetConfigData(ConfigDataMgr.eConfigType.E_F_PLAYER_BIRTH_POSX), CultureInfo.InvariantCulture);
        // Both coordinates are parsed with InvariantCulture, so a value such as 12.5 reads the
        // same under locales that use a comma as the decimal separator.
        float fY = float.Parse(ConfigDataMgr.GetInstance().GetConfigData(ConfigDataMgr.eConfigType.E_F_PLAYER_BIRTH_POSY), CultureInfo.InvariantCulture);
        Vector3 v3Pos = new Vector3(fX, fY, 0);
        // Spawns one character for each enum value from hero to girl, inclusive.
        for (int nIdx = (int)PlayerDataMgr.eRoleType.eRoleType_Hero; nIdx <= (int)PlayerDataMgr.eRoleType.eRoleType_Girl; nIdx++)
        {
            setPlayerParams(tranBirthP, nIdx, v3Pos);
        }

        //关卡
        Object objStage = Resources.Load("prefab/stage/stage_" + PlayerDataMgr.GetInstance().CurStageId);
        GameObject goStage = objStage as GameObject;
        // The stage prefab is chosen by CurStageId, so the config read in initData and the prefab
        // refer to the same stage.
        GameObject objSt = (GameObject)Instantiate(goStage);

        //场景绑定指引
        GuideMgr.GetInstance().CreateGuideObj(objSt.transform);

        //剧情动画
        PlayerDataMgr.GetInstance().m_animStage = objSt.GetComponent<Animator>();
        // The water object is optional; m_objCameraWater stays as it was when the child is absent.
        Transform trWater = objSt.transform.Find(GlobalDefine.CAMEAR_WATER_NAME);
        if (trWater != null)
        {
            PlayerDataMgr.GetInstance().m_objCameraWater = trWater.gameObject;
        }

        //基础地块
        TerrGenMgr.GetInstance().BgAddComponent(objSt);
        TerrGenMgr.GetInstance().FindLatestObjIndex();
        CameraController cc = Camera.main.gameObject.GetComponent<CameraController>();
        // The camera starts at the birth point and keeps its own depth.
        cc.transform.position = new Vector3(fX, fY, cc.transform.position.z);

        PlayerDataMgr.GetInstance().Record(new Vector2(fX, fY), RoleBase.eRoleState.E_NORMAL, 0 );

        //暗角
        Animator animStage = objSt.GetComponent<Animator>();
        // The stage animator starts disabled, with Update(0) applying its first pose.
        // checkPlayStagePlot acts only while the animator is enabled.
        if (animStage != null)
        {
            animStage.enabled = false;
            animStage.Update(0);
        }
        // The stage prefab must have a "Camera" child carrying the vignette effect.
        m_vigCamera = objSt.transform.Find("Camera").GetComponent<VignetteAndChromaticAberration>();
    }

    /// <summary>
    /// After fTime seconds, spawns ten body pieces 0.5 s apart, each moving along path1 over 10 s
    /// and facing its direction of travel.
    /// </summary>
    IEnumerator test2(float fTime)
    {
        yield return new WaitForSeconds(fTime);
        Object objBody = Resources.Load("prefab/effect/centipede/centipede_body");
        for (int i = 0; i < 10; i++)
        {
            GameObject goBody = objBody as GameObject;
            GameObject goBodyOb = (GameObject)Instantiate(goBody);

            Hashtable args = new Hashtable();
            args.Add("path", iTweenPath.GetPath("path1"));
            args.Add("easeType", iTween.EaseType.linear);
            args.Add("time", 10.0f);
            args.Add("movetopath", true);
            args.Add("orienttopath", true);

            iTween.MoveTo(goBodyOb, args);

            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Spawns one head that moves along path1 at speed 10, facing its direction of travel.
    /// </summary>
    void Test()
    {
        Object objHead = Resources.Load("prefab/effect/centipede/centipede_head");
        GameObject goHead = objHead as GameObject;
        GameObject goHeadOb = (GameObject)Instantiate(goHead);


        Hashtable args = new Hashtable();
        args.Add("path", iTweenPath.GetPath("path1"));
        args.Add("easeType", iTween.EaseType.linear);
        args.Add("speed", 10.0f);
        args.Add("movetopath", true);
        args.Add("orienttopath", true);

        iTween.MoveTo(goHeadOb, args);
    }
    void OnCameraMove(Vector2 move)
    {
    }

    void OnNotifyCameraParam(float fValue)
    {
        // A value of 0 switches to the screen overlay only. F_FOG_SIZE switches to the vignette
        // alone, at that intensity. Any other value uses both, with the value as the vignette
        // intensity.
        if (fValue == 0 )
        {
            Camera.main.gameObject.GetComponent<ScreenOverlay>().enabled = true;
            m_vigCamera.enabled = false;
        }
        else if (fValue == GlobalDefine.F_FOG_SIZE)
        {
            // Both branches compare floats exactly, so the fog branch runs only when the value
            // equals F_FOG_SIZE with no rounding difference.
            Camera.main.gameObject.GetComponent<ScreenOverlay>().enabled = false;
            m_vigCamera.enabled = true;
            m_vigCamera.intensity = GlobalDefine.F_FOG_SIZE;
        }
        else
        {
            Camera.main.gameObject.GetComponent<ScreenOverlay>().enabled = true;
            m_vigCamera.enabled = true;
            m_vigCamera.intensity = fValue;
        }
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Removing with a new delegate works because delegates compare equal by target and method.
    /// Each line undoes one subscription from initListener.
    /// </summary>
    void removeListener()
    {
        TerrTriggerCameraFog.OnNotifyCameraParam -= new TerrTriggerCameraFog.NotifyCameraParamHandler(OnNotifyCameraParam);
        CameraController.On_CameraMove -= new CameraController.CameraMovehander(OnCameraMove);
        PlayerController.OnNotifyDied -= new PlayerController.NotifyDiedHandler(showBtnReborn);

        BossRhino.OnNotifyBossDied -= new BossRhino.NotifyBossDiedHandler(OnNotifyBossDied);
        BossRhino.OnNotifyBossDiedStart -= new BossRhino.NotifyBossDiedHandler(OnNotifyBossDiedStart);

        BossLeopard.OnNotifyBossDied -= new BossLeopard.NotifyBossDiedHandler(OnNotifyBossDied);
        BossLeopard.OnNotifyBossDiedStart -= new BossLeopard.NotifyBossDiedHandler(OnNotifyBossDiedStart);

        BossSnake.OnNotifyBossDied -= new BossSnake.NotifyBossDiedHandler(OnNotifyBossDied);
        BossSnake.OnNotifyBossDiedStart -= new BossSnake.NotifyBossDiedHandler(OnNotifyBossDiedStart);

        BossHunshi.OnNotifyBossDied -= new BossHunshi.NotifyBossDiedHandler(OnNotifyBossDied);
        BossHunshi.OnNotifyBossDiedStart -= new BossHunshi.NotifyBossDiedHandler(OnNotifyBossDiedStart);

        MonsterBase.OnNotifyMonsterDied -= new MonsterBase.NotifyMonsterDiedHandler(OnNotifyMonsterDied);

        //道具通知
        PlayerCollider.OnNotifyCollectProp -= new PlayerCollider.NotifyCollectPropHandler(OnNotifyCollectProp);

        PlayerController.OnNotifyMonsterPause -= new PlayerController.NotifyMonsterPauseHandler(OnNotifyMonsterPause);
        PlayerController.OnNotifyMonsterResume -= new PlayerController.NotifyMonsterResumeHandler(OnNotifyMonsterResume);
        PlayerController.OnNotifyMonsterDing -= new PlayerController.NotifyMonsterDingHandler(OnNotifyMonsterDing);

    }

    /// <summary>
    /// Disposes the singletons the battle used, starts unloading unused assets, and then detaches
    /// from the static events.
    /// </summary>
    void OnDestroy()
    {
        PropGenMgr.GetInstance().Dispose();
        PlayerDataMgr.GetInstance().Dispose();
        ObjCacheMgr.GetInstance().Dispose();
        TerrGenMgr.GetInstance().Dispose();
        StageCompleteDataMgr.GetInstance().Dispose();
        if (SysSerMgr.Instance != null)
        {
            SysSerMgr.Instance.Dispose();
        }

        //切换场景清除资源
        Resources.UnloadUnusedAssets();
        removeListener();
    }
    /// <summary>
    /// Hides the top panel after 2 scaled seconds.
    /// </summary>
    IEnumerator delayHideBtnPause()
    {
        yield return new WaitForSeconds(2.0f);
        m_PanelTop.SetActive(false);
    }

    //显示暂停
    public void OnClickShowPause()
    {
        // Ignored until the entrance has ended, and while m_btnUseHM is disabled.
        if (!PlayerDataMgr.GetInstance().IsEndSceneIn || !m_btnUseHM.enabled)
        {
            return;
        }
        m_PanelTop.SetActive(true);
        // Stopping and restarting by name restarts the countdown. A tap at 0 s and another at 1.5
        // s hide the panel at 3.5 s.
        StopCoroutine("delayHideBtnPause");
        StartCoroutine("delayHideBtnPause");
    }

    /// <summary>
    /// Polls until the task panel closes, then briefly shows the top panel.
    /// </summary>
    IEnumerator checkTaskHide()
    {
        while (m_PanelTaskTips.activeSelf)
        {
            yield return null;
        }
        OnClickShowPause();
    }
    //显示任务完成度界面
    void showTaskPanel()
    {
        m_PanelTaskTips.GetComponent<PanelTask>().ShowPanel();
        StartCoroutine("checkTaskHide");
    }
    //点击暂停按钮
    public void OnClickPause()
    {
        // Does nothing while the task panel is open, which includes the resume case in
        // OnApplicationPause.
        if (!m_PanelTaskTips.activeSelf)
        {
            AudioController.GetInstance().PlayEffect((int)eAudioEffectDefine.UI_CHANGE_PANEL, 1.0f);
            m_PanelTop.SetActive(false);
            AudioController.GetInstance().StopMoveSound();
            m_PanelPause.GetComponent<PanelPause>().ShowPanel();
            //观察成就
            AchievementDataMgr.GetInstance().CheckClickState(AchievementDataMgr.eClickType.E_CLICK_PAUSE);
        }
    }

    //任务按钮
    public void OnClickTask()
    {
        // The task panel cannot be opened while the player is dead.
        if (PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().GetRoleState() == RoleBase.eRoleState.E_DIED)
        {
            return;
        }
        AudioController.GetInstance().PlayEffect((int)eAudioEffectDefine.UI_CHANGE_PANEL, 1.0f);
        m_PanelTop.SetActive(false);
        showTaskPanel();
        //观察成就
        AchievementDataMgr.GetInstance().CheckClickState(AchievementDataMgr.eClickType.E_CLICK_TASK);
    }
    //商城按钮
    public void OnClickStore()
    {
        // Also reached from OnClickReborn when the player has no gold.
        AudioController.GetInstance().PlayEffect((int)eAudioEffectDefine.UI_CHANGE_PANEL, 1.0f);
        m_PanelTop.SetActive(false);
        m_PanelShop.GetComponent<PanelShop>().ShowPanel();
        //观察成就
        AchievementDataMgr.GetInstance().CheckClickState(AchievementDataMgr.eClickType.E_CLICK_SHOP);
    }


    //音效开启
    public void OnClickAudioOpen()
    {
        AudioController.GetInstance().AudioOpen = true;

        // If OnClickAudioClose paused the music earlier, it resumes. Otherwise, the background and
        // ambient tracks start from the beginning.
        if (m_bAudioPause)
        {
            AudioController.GetInstance().ResumeMusic();
        }
        else
        {
            AudioController.GetInstance().PlayBgMusic();
            AudioController.GetInstance().PlayAmbientMusic();
        }
        m_bAudioPause = false;

        m_BtnSoundOpen.SetActive(true);
        m_BtnSoundClose.SetActive(false);

        //观察成就
        AchievementDataMgr.GetInstance().CheckClickState(AchievementDataMgr.eClickType.E_CLICK_AUDIO);
    }
    //音效关闭
    public void OnClickAudioClose()
    {
        // Records that the music was paused here, so OnClickAudioOpen resumes it instead of
        // restarting it.
        m_bAudioPause = true;
        AudioController.GetInstance().PauseMusic();
        AudioController.GetInstance().AudioOpen = false;

        m_BtnSoundOpen.SetActive(false);
        m_BtnSoundClose.SetActive(true);

        //观察成就
        AchievementDataMgr.GetInstance().CheckClickState(AchievementDataMgr.eClickType.E_CLICK_AUDIO);
    }

    public void OnClickTest()
    {
    }
}
