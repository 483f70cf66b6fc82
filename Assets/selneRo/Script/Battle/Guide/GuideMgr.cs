/*
 * Runs two scripted tutorials: one on stage 1 while PlayerPrefs lacks GUIDE_COMPLETE_1, and one on
 * stage 9 while it lacks GUIDE_COMPLETE_2. SetGuidePanel must run before CreateGuideObj.
 * CreateGuideObj loads the prompt and trigger prefabs into m_listGameObjGuide, looks up the
 * level's monsters and markers under the given transform, and sets the starting step. Each later
 * NextGuide call moves m_eCurStep to the next enum member and applies that step's effects: it
 * shows or hides prompts, sets the ForbitMove and ForbitJump flags on PlayerDataMgr, pauses or
 * resumes monsters and starts timed coroutines. EndGuide stores the completion key and blocks
 * further steps, and the final stage 9 step raises OnNotifyGuideEnd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace selneRo.Script.Battle.Guide
{
    public class GuideMgr : MonoBehaviour
    {
        /// <summary>
        /// Awake makes the scene instance the singleton and destroys any earlier one.
        /// </summary>
        private static GuideMgr instance = null;
        /// <summary>
        /// Returns the component registered by Awake when one exists.
        /// </summary>
        public static GuideMgr GetInstance()
        {
            if (instance == null)
            {
                instance = new GuideMgr();
            }
            return instance;
        }

        private Vector2 m_v2Adapt;
        /// <summary>
        /// Must be called before CreateGuideObj, which parents every UI prompt to this panel's
        /// transform.
        /// </summary>
        public void SetGuidePanel(GameObject obj)
        {
            m_goGuidePanel = obj;
        }

        void Awake()
        {
            if (instance != null && instance != this)
                Destroy(instance);
            instance = this;
            // Stores the screen size as a percentage of the UI reference size. For example, a
            // 1920-wide screen with UI_SCALE.x 960 gives 200. Screen is read here, as Unity
            // allows no engine call in a component's constructor.
            m_v2Adapt = new Vector2(100 * Screen.width / GlobalDefine.UI_SCALE.x, 100 * Screen.height / GlobalDefine.UI_SCALE.y);
        }

        /// <summary>
        /// False only while a tutorial runs: CreateGuideObj clears it and EndGuide sets it back.
        /// NextGuide refuses to advance while it is true.
        /// </summary>
        private bool m_bIsGuide = true;
        /// <summary>
        /// Index meaning depends on the stage. On stage 1: 0 is the XYD_02 UI prompt, 1 is the
        /// guide_2 trigger and 2 is the XYD_01 UI prompt. On stage 9: 0 is the guide_2 trigger and
        /// 1 is the XYD_03 UI prompt. NextGuide indexes it directly, so changing the Add order in
        /// CreateGuideObj changes which object each step shows.
        /// </summary>
        private List<GameObject> m_listGameObjGuide = new List<GameObject>();
        /// <summary>
        /// WH and GTH are markers found under the level transform. The two coroutines show them one
        /// after the other above the player.
        /// </summary>
        private GameObject m_objWH = null;
        private GameObject m_objGTH = null;
		private GameObject m_goGuidePanel=null;
        private GameObject m_objPig;
        private GameObject m_objPig2;
        private GameObject m_objBird;
        private GameObject m_objBird2;
        private GameObject m_objBird3;
        /// <summary>
        /// Found in the stage 1 level and hidden at E_STEP_JUMP_END.
        /// </summary>
        GameObject m_objGuideJump;
        GameObject m_objGuideJump2;

        /// <summary>
        /// Places a guide_2 trigger for the given index. Indices 2 and 4 set a position and a
        /// trigger count of 2. Index 5 sets a position but keeps the component's own trigger count.
        /// Index 7 sets a count of 1 without moving the object. Any other index adds nothing.
        /// </summary>
        void setObjParams(GameObject obj, int nIndex)
        {
            switch (nIndex)
            {
                case 1:
                    break;
                case 2:
                    obj.transform.position = new Vector3(-41.1f, 3.4f, 0.8f);
                    TerrTriggerGuide comp = obj.AddComponent<TerrTriggerGuide>();
                    comp.m_nTriggerTimes = 2;
                    break;
                case 4:
                    obj.transform.position = new Vector3(-61.32f, 3.5f, -1f);
                    comp = obj.AddComponent<TerrTriggerGuide>();
                    comp.m_nTriggerTimes = 2;
                    break;
                case 5:
                    obj.transform.position = new Vector3(137.3f, 5.8f, -50f);
                    comp = obj.AddComponent<TerrTriggerGuide>();
                    break;
                case 7:
                    comp = obj.AddComponent<TerrTriggerGuide>();
                    comp.m_nTriggerTimes = 1;
                    break;
                default:
                    break;
            }

            // Every object passes through here hidden; NextGuide activates it at the matching
            // step.
            obj.SetActive(false);
        }

        public delegate void NotifyGuideEnd();
        /// <summary>
        /// Static, so subscriptions belong to the class rather than to one instance. It is raised
        /// only at E_STEP_CLIMB_5, after a null check, because an event with no subscribers is
        /// null.
        /// </summary>
        public static event NotifyGuideEnd OnNotifyGuideEnd;

        /// <summary>
        /// The first yield pushes the calls to the next frame. By then CreateGuideObj has already
        /// assigned the pig and bird fields, because it sets them before StartCoroutine. The two
        /// pigs and the first bird stay held until the attack steps call Resume.
        /// </summary>
        IEnumerator delayForbit()
        {
            yield return null;
            PigController comp = m_objPig.GetComponent<PigController>();
            comp.SetPigStupid(true);
            comp.Forbit();

            comp = m_objPig2.GetComponent<PigController>();
            comp.SetPigStupid(true);
            comp.Forbit();

            m_objBird.GetComponent<BirdController>().Forbit();
        }

        public void CreateGuideObj(Transform trans)
        {
            // The first matching branch wins. A stage is tutored only until its completion key
            // exists; only the key's presence is checked, not its value.
            if (!PlayerPrefs.HasKey(GlobalDefine.GUIDE_COMPLETE_1) && PlayerDataMgr.GetInstance().CurStageId == 1)
            {
                // Starting at E_STEP_WAIT makes the first NextGuide call land on E_STEP_MOVE.
                m_bIsGuide = false;
                m_eCurStep = eGuideStep.E_STEP_WAIT;
                // Monster spawning stays off for the scripted encounter. In this class it is
                // switched back on only at E_STEP_CLIMB_4.
                MonsterGenMgr.GetInstance().enabled = false;
                string szPath = "prefab/effect/guide/";
                string szNamePerStep = "guide_";

                Object res = Resources.Load(szPath + "XYD_02");
                GameObject obj = GameObject.Instantiate(res) as GameObject;
                // SetParent keeps the world transform by default. Resetting both offsets to zero
                // and the scale to one afterwards makes the prompt fill the guide panel's rect.
                RectTransform rt = obj.GetComponent<RectTransform>();
                rt.SetParent(m_goGuidePanel.transform);
                rt.offsetMax = new Vector2(0, 0);
                rt.offsetMin = new Vector2(0, 0);
                rt.localScale = new Vector3(1, 1, 1);
                m_listGameObjGuide.Add(obj);
                obj.SetActive(false);

                res = Resources.Load(szPath + szNamePerStep + "2");
                obj = GameObject.Instantiate(res) as GameObject;
                obj.transform.parent = trans;
                m_listGameObjGuide.Add(obj);
                // Becomes index 1: a hidden trigger at (-41.1, 3.4, 0.8) with a trigger count of
                // 2. E_STEP_JUMP2 later moves it and lowers the count to 1.
                setObjParams(obj, 2);

                // Six copies of guide_5 are placed along y 6.72, each with a trigger count of 1.
                // They are not added to the list and are not hidden, so they are live from the
                // start, and no step here refers to them again.
                res = Resources.Load(szPath + szNamePerStep + "5");
                obj = GameObject.Instantiate(res) as GameObject;
                obj.transform.parent = trans;
                obj.transform.position = new Vector3(10.67f, 6.72f, 0f);
                TerrTriggerGuide comp = obj.AddComponent<TerrTriggerGuide>();
                comp.m_nTriggerTimes = 1;
                obj = GameObject.Instantiate(res) as GameObject;
                obj.transform.parent = trans;
                obj.transform.position = new Vector3(13.1f, 6.72f, 0f);
                comp = obj.AddComponent<TerrTriggerGuide>();
                comp.m_nTriggerTimes = 1;
                obj = GameObject.Instantiate(res) as GameObject;
                obj.transform.parent = trans;
                obj.transform.position = new Vector3(23.49f, 6.72f, 0f);
                comp = obj.AddComponent<TerrTriggerGuide>();
                comp.m_nTriggerTimes = 1;
                obj = GameObject.Instantiate(res) as GameObject;
                obj.transform.parent = trans;
                obj.transform.position = new Vector3(41.9f, 6.72f, 0f);
                comp = obj.AddComponent<TerrTriggerGuide>();
                comp.m_nTriggerTimes = 1;
                obj = GameObject.Instantiate(res) as GameObject;
                obj.transform.parent = trans;
                obj.transform.position = new Vector3(42.9f, 6.72f, 0f);
                comp = obj.AddComponent<TerrTriggerGuide>();
                comp.m_nTriggerTimes = 1;
                obj = GameObject.Instantiate(res) as GameObject;
                obj.transform.parent = trans;
                obj.transform.position = new Vector3(71.23f, 6.72f, 0f);
                comp = obj.AddComponent<TerrTriggerGuide>();
                comp.m_nTriggerTimes = 1;

                res = Resources.Load(szPath + "XYD_01");
                obj = GameObject.Instantiate(res) as GameObject;
                rt = obj.GetComponent<RectTransform>();
                rt.SetParent(m_goGuidePanel.transform);
                rt.offsetMax = new Vector2(0, 0);
                rt.offsetMin = new Vector2(0, 0);
                rt.localScale = new Vector3(1, 1, 1);
                m_listGameObjGuide.Add(obj);
                obj.SetActive(false);

                // Transform.Find returns null for a missing child, so the .gameObject access
                // throws if the level lacks any of these names.
                m_objPig = trans.Find("monster_1").gameObject;
                m_objPig2 = trans.Find("monster_2").gameObject;
                m_objBird = trans.Find("monster_3").gameObject;
                m_objBird2 = trans.Find("monster_4").gameObject;
                m_objBird3 = trans.Find("monster_5").gameObject;

                StartCoroutine("delayForbit");
                m_objGuideJump = trans.Find("guide_jump").gameObject;
                m_objGuideJump2 = trans.Find("guide_jump2").gameObject;

                m_objWH = trans.Find("WH").gameObject;
                m_objGTH = trans.Find("GTH").gameObject;
            }
            else if (!PlayerPrefs.HasKey(GlobalDefine.GUIDE_COMPLETE_2) && PlayerDataMgr.GetInstance().CurStageId == 9)
            {
                // The stage 9 tutorial starts at E_STEP_GUIDE2_BEG, so its first NextGuide call
                // lands on E_STEP_CLIMB_1 and skips every stage 1 step.
                m_bIsGuide = false;
                m_eCurStep = eGuideStep.E_STEP_GUIDE2_BEG;
                MonsterGenMgr.GetInstance().enabled = false;
                string szPath = "prefab/effect/guide/";
                string szNamePerStep = "guide_";

                Object res = Resources.Load(szPath + szNamePerStep + "2");
                GameObject obj = GameObject.Instantiate(res) as GameObject;
                obj.transform.parent = trans;
                m_listGameObjGuide.Add(obj);
                // Becomes index 0: a hidden trigger at (-61.32, 3.5, -1) with a trigger count of
                // 2. E_STEP_CLIMB_3 later moves it.
                setObjParams(obj, 4);

                res = Resources.Load(szPath + "XYD_03");
                obj = GameObject.Instantiate(res) as GameObject;
                RectTransform rt = obj.GetComponent<RectTransform>();
                rt.SetParent(m_goGuidePanel.transform);
                rt.offsetMax = new Vector2(0, 0);
                rt.offsetMin = new Vector2(0, 0);
                rt.localScale = new Vector3(1, 1, 1);
                m_listGameObjGuide.Add(obj);
                obj.SetActive(false);

                // Jumping is blocked from the start. E_STEP_CLIMB_2 lifts the block.
                PlayerDataMgr.GetInstance().ForbitJump = true;
            }
        }

        /// <summary>
        /// Stores GUIDE_COMPLETE_2 for the stage 9 tutorial, GUIDE_COMPLETE_1 otherwise.
        /// </summary>
        public void EndGuide()
        {
            // Runs once per tutorial. Repeated calls do nothing until CreateGuideObj starts
            // another one.
            if (!m_bIsGuide)
            {
                PlayerPrefs.SetInt(PlayerDataMgr.GetInstance().CurStageId == 9 ? GlobalDefine.GUIDE_COMPLETE_2 : GlobalDefine.GUIDE_COMPLETE_1, 1);
                m_bIsGuide = true;
            }
        }

        /// <summary>
        /// Waits for the player to land before placing the WH marker 0.5 to the left of and 0.5
        /// above the player. It shows WH for one second, releases the given monster, then after 0.3
        /// s puts GTH where WH was. The GTH marker stays up until showGTHandDelayShowTips hides it
        /// at the next step.
        /// </summary>
        IEnumerator showWHandDelaySetMonster(GameObject objMonster)
        {
            PlayerController comp = PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>();
            while (comp.PosState != RoleColliderController.ePosState.E_ON_THE_GROUND)
            {
                yield return null;
            }
            m_objWH.transform.position = new Vector3(comp.transform.position.x - 0.5f, comp.transform.position.y + 0.5f, 0);
            m_objWH.SetActive(true);
            yield return new WaitForSeconds(1.0f);
            m_objWH.SetActive(false);
            // Only m_objPig is treated as a pig; any other monster passed here must carry a
            // BirdController.
            if (objMonster == m_objPig)
                objMonster.GetComponent<PigController>().Resume();
            else
                objMonster.GetComponent<BirdController>().Resume();
            yield return new WaitForSeconds(0.3f);
            m_objGTH.transform.position = m_objWH.transform.position;
            m_objGTH.SetActive(true);
        }

        /// <summary>
        /// Hides GTH after 0.2 s and shows the given tip. The tip object also decides which control
        /// is released: index 0, the pig tip, frees movement, and any other object, the bird tip at
        /// index 2, frees jumping.
        /// </summary>
        IEnumerator showGTHandDelayShowTips(GameObject objGuide)
        {
            yield return new WaitForSeconds(0.2f);
            m_objGTH.SetActive(false);
            objGuide.SetActive(true);
            if (objGuide == m_listGameObjGuide[0])
                PlayerDataMgr.GetInstance().ForbitMove = false;
            else
                PlayerDataMgr.GetInstance().ForbitJump = false;
        }

        /// <summary>
        /// Ends the player's current operation 0.3 s after E_STEP_ATTACK_BIRD3.
        /// </summary>
        IEnumerator delayendOpe()
        {
            yield return new WaitForSeconds(0.3f);
            PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().endOperate();
        }

        /// <summary>
        /// The declared order is the tutorial script, since NextGuide advances by adding one.
        /// Inserting or reordering members changes which effects follow each step. Stage 1 starts
        /// at E_STEP_WAIT and stage 9 starts at E_STEP_GUIDE2_BEG.
        /// </summary>
        public enum eGuideStep
        {
            E_STEP_WAIT,
            E_STEP_MOVE,
            E_STEP_MOVE_ING,
            E_STEP_JUMP,
            E_STEP_JUMP_ING,
            E_STEP_JUMP2,
            E_STEP_JUMP2_ING,
            E_STEP_JUMP_END,
            E_STEP_ATTACK_PIG,
            E_STEP_ATTACK_PIG2,
            E_STEP_ATTACK_PIG3,
            E_STEP_ATTACK_PIG4,
            E_STEP_ATTACK_BIRD,
            E_STEP_ATTACK_BIRD2,
            E_STEP_ATTACK_BIRD3,
            E_STEP_ATTACK_BIRD4,
            E_STEP_ATTACK_BIRD5,
            E_STEP_GET_DJUMP,
            E_STEP_DOOR,
            E_STEP_GUIDE2_BEG,
            E_STEP_CLIMB_1,
            E_STEP_CLIMB_2,
            E_STEP_CLIMB_3,
            E_STEP_CLIMB_4,
            E_STEP_CLIMB_5,
        }

        private eGuideStep m_eCurStep = eGuideStep.E_STEP_WAIT;
        /// <summary>
        /// Returns true when it advanced. Passing the step the caller expects makes repeated
        /// triggers harmless. For example, if the current step is E_STEP_JUMP,
        /// NextGuide(E_STEP_JUMP) moves to E_STEP_JUMP_ING, and a second identical call returns
        /// false. Calling it with no argument advances without any check.
        /// </summary>
        public bool NextGuide(eGuideStep curStep = eGuideStep.E_STEP_WAIT)
        {
            if (m_bIsGuide || (curStep != eGuideStep.E_STEP_WAIT && curStep != m_eCurStep))
                return false;
            // Steps with no case below, such as E_STEP_GET_DJUMP or E_STEP_DOOR, only move the
            // counter on.
            m_eCurStep = m_eCurStep + 1;
            switch (m_eCurStep)
            {
                case eGuideStep.E_STEP_MOVE:
                    // From here the player may only walk; the XYD_02 prompt and the guide_2
                    // trigger appear together.
                    PlayerDataMgr.GetInstance().ForbitJump = true;
                    PlayerDataMgr.GetInstance().ForbitDJump = true;
                    m_listGameObjGuide[0].SetActive(true);
                    m_listGameObjGuide[1].SetActive(true);
                    PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().StopAnim();
                    break;
                case eGuideStep.E_STEP_MOVE_ING:
                    PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().ResumeAnim();
                    m_listGameObjGuide[0].SetActive(false);
                    break;
                case eGuideStep.E_STEP_JUMP:
                    m_listGameObjGuide[2].SetActive(true);
                    PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().StopAnim();
                    PlayerDataMgr.GetInstance().ForbitMove = true;
                    PlayerDataMgr.GetInstance().ForbitJump = false;
                    break;
                case eGuideStep.E_STEP_JUMP_ING:
                    m_listGameObjGuide[2].SetActive(false);
                    PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().ResumeAnim();
                    break;
                case eGuideStep.E_STEP_JUMP2:
                    // Reuses the same trigger object for the second jump by moving it up to
                    // (-34.9, 7.13) and dropping its count to 1.
                    m_listGameObjGuide[1].transform.position = new Vector3(-34.9f, 7.13f, 0.8f);
                    m_listGameObjGuide[1].GetComponent<TerrTriggerGuide>().m_nTriggerTimes = 1;
                    break;
                case eGuideStep.E_STEP_JUMP2_ING:
                    PlayerDataMgr.GetInstance().ForbitMove = false;
                    PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().endOperate();
                    break;
                case eGuideStep.E_STEP_JUMP_END:
                    m_listGameObjGuide[1].SetActive(false);
                    m_objGuideJump.SetActive(false);
                    m_objGuideJump2.SetActive(false);
                    break;
                case eGuideStep.E_STEP_ATTACK_PIG:
                    PlayerDataMgr.GetInstance().ForbitMove = true;
                    PlayerDataMgr.GetInstance().ForbitJump = true;
                    PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().endOperate();
                    // Movement and jumping stay locked until the tip shown at the next step
                    // releases them.
                    StartCoroutine("showWHandDelaySetMonster", m_objPig);
                    break;
                case eGuideStep.E_STEP_ATTACK_PIG2:
                    // Passing null stops the camera from following anything while the pig is held
                    // and the tip is shown.
                    Camera.main.GetComponent<CameraController>().SetFollowObj(null);
                    m_objPig.GetComponent<PigController>().Forbit();
                    StartCoroutine("showGTHandDelayShowTips", m_listGameObjGuide[0]);
                    break;
                case eGuideStep.E_STEP_ATTACK_PIG3:
                    PlayerDataMgr.GetInstance().ForbitJump = false;
                    // Resumes the pig that E_STEP_ATTACK_PIG2 held and removes the XYD_02 prompt
                    // that step showed.
                    m_objPig.GetComponent<PigController>().Resume();
                    m_listGameObjGuide[0].SetActive(false);
                    break;
                case eGuideStep.E_STEP_ATTACK_PIG4:
                    m_objPig2.GetComponent<PigController>().Resume();
                    break;
                case eGuideStep.E_STEP_ATTACK_BIRD:
                    PlayerDataMgr.GetInstance().ForbitMove = true;
                    PlayerDataMgr.GetInstance().ForbitJump = true;
                    StartCoroutine("showWHandDelaySetMonster", m_objBird);
                    break;
                case eGuideStep.E_STEP_ATTACK_BIRD2:
                    Camera.main.GetComponent<CameraController>().SetFollowObj(null);
                    PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().endOperate();
                    m_objBird.GetComponent<BirdController>().Forbit();
                    // Passes index 2, so showGTHandDelayShowTips frees jumping rather than
                    // movement.
                    StartCoroutine("showGTHandDelayShowTips", m_listGameObjGuide[2]);
                    break;
                case eGuideStep.E_STEP_ATTACK_BIRD3:
                    PlayerDataMgr.GetInstance().ForbitMove = false;
                    m_objBird.GetComponent<BirdController>().Resume();
                    m_listGameObjGuide[2].SetActive(false);
                    StartCoroutine("delayendOpe");
                    break;
                case eGuideStep.E_STEP_ATTACK_BIRD4:
                    // The second and third birds are activated here; they were never hidden in
                    // this class, so their start state comes from the level.
                    m_objBird2.SetActive(true);
                    m_objBird3.SetActive(true);
                    break;
                case eGuideStep.E_STEP_ATTACK_BIRD5:

                    break;
                case eGuideStep.E_STEP_CLIMB_1:
                    // For stage 9 this shows the guide_2 trigger at index 0 and keeps jumping
                    // locked.
                    PlayerDataMgr.GetInstance().ForbitJump = true;
                    m_listGameObjGuide[0].SetActive(true);
                    break;
                case eGuideStep.E_STEP_CLIMB_2:
                    PlayerDataMgr.GetInstance().ForbitMove = true;
                    PlayerDataMgr.GetInstance().ForbitJump = false;
                    // Shows the XYD_03 prompt and freezes the player's animation while only
                    // jumping is allowed.
                    m_listGameObjGuide[1].SetActive(true);
                    PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().StopAnim();
                    break;
                case eGuideStep.E_STEP_CLIMB_3:
                    // Moves the same trigger up to (-54.01, 7.98, 0) for the next climb.
                    m_listGameObjGuide[0].transform.position = new Vector3(-54.01f, 7.98f, 0f);
                    m_listGameObjGuide[1].SetActive(false);
                    PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>().ResumeAnim();
                    break;
                case eGuideStep.E_STEP_CLIMB_4:
                    PlayerDataMgr.GetInstance().ForbitMove = false;
                    // Turns back on the spawning that CreateGuideObj switched off.
                    MonsterGenMgr.GetInstance().enabled = true;
                    break;
                case eGuideStep.E_STEP_CLIMB_5:
                    // Hides the trigger and notifies subscribers. m_bIsGuide is not set here, so
                    // the completion key is stored only when EndGuide is called.
                    m_listGameObjGuide[0].SetActive(false);
                    if (OnNotifyGuideEnd != null)
                        OnNotifyGuideEnd();
                    break;
                default:
                    break;
            }
           
            return true;
        }
    }
}
