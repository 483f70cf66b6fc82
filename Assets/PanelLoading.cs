/*
 * Persistent loading overlay that hides a scene change behind an animation and then shows the next
 * stage's text while the battle scene loads in the background. ShowPanel starts the ShowLoading
 * animation and the showLoading coroutine. When the clip ends, showLoading loads the loading scene
 * and then either returns to the main scene or starts the stage text and the asynchronous battle
 * load. The text chain runs loadStory, then OnNotifyDialogEnd1, then OnNotifyDialogEnd2, then
 * OnNotifyDialogEnd4, which lets the battle scene activate and shows the click prompt once loading
 * finishes. m_bLoading is false only while text is still being revealed, and only then does
 * OnClick jump the text to its end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using selneRo;
using UnityEngine.UI;

public class PanelLoading : MonoBehaviour {


	/// <summary>
	/// Set by loadScene one frame after it starts; checkShowClickAnim waits for it to be non-null.
	/// </summary>
	AsyncOperation m_asyn = null;
	/// <summary>
	/// False only between the loading-scene switch and the end of the text reveal; OnClick skips
	/// the text only while this is false.
	/// </summary>
	private bool m_bLoading = true;
	public  bool m_bReturnMain = false;
	public bool m_bIsClickSkip = true;
	
	
	private Transform m_trans;
	public TypewriterEffect m_textStage;
	public TypewriterEffect m_textTitle;
	public TypewriterEffect m_textDes;

	private GameObject m_objClickAnim;

	private int m_nCurStageId= 0;
	private Animator m_anim;

	/// <summary>
	/// Returns the shared instance that Awake registers.
	/// </summary>
	public static PanelLoading GetInstance()
	{
		if (instance == null) 
		{
			instance = new PanelLoading ();
		}
		return instance;
	}
	/// <summary>
	/// Keeps the first instance and destroys later duplicates. The kept object survives scene loads
	/// so its coroutines keep running after LoadScene.
	/// </summary>
	private void Awake()
	{
		if (instance != null && instance != this) 
		{
			Destroy (this.gameObject);
			return;
		} 
		else 
		{
			DontDestroyOnLoad(this.gameObject);
			instance=this;
		}


	}

	static private PanelLoading instance = null;
	// Use this for initialization
	void Start () {

		m_trans = transform;
		m_anim = GetComponent<Animator> ();
		m_bIsClickSkip = true;
		// Non-Chinese text is laid out differently, and each language uses its own click prompt
		// child.
		if (!LocalMgr.GetInstance().IsChinese)
		{
			m_textStage.GetComponent<RectTransform>().localPosition=new Vector3(0,20,0);
			m_textStage.GetComponent<Text>().fontSize = 40;
			m_textStage.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
			m_textStage.GetComponent<RectTransform>().sizeDelta = new Vector2(300,100);
			m_textTitle.GetComponent<RectTransform>().localPosition=new Vector3(0,10.79f,0);

			m_textTitle.GetComponent<Text>().fontSize = 33;
			m_textTitle.GetComponent<RectTransform>().sizeDelta = new Vector2(1124,100);
			m_textTitle.GetComponent<Text>().alignment = TextAnchor.UpperCenter;
			
			m_textDes.GetComponent<RectTransform>().localPosition=new Vector3(0,32,0);
			m_textDes.GetComponent<Text>().fontSize = 31;
			m_textDes.GetComponent<Text>().lineSpacing = 0.9f;
			m_textDes.GetComponent<Text>().resizeTextForBestFit = true;
			m_textDes.GetComponent<RectTransform>().sizeDelta = new Vector2(1124,409);
			
			m_objClickAnim = m_trans.Find("child/4/DJ_y").gameObject;
		}
		else
			m_objClickAnim = m_trans.Find("child/4/DJ_z").gameObject;

	}

	/// <summary>
	/// Polls the ShowLoading clip each frame until it passes its end, then switches scenes and
	/// picks the next step.
	/// </summary>
	IEnumerator showLoading()
	{
		while(true)
		{
			// Reset every frame so the animator and WaitForSeconds advance even if the game had
			// paused time.
			Time.timeScale = 1;
			AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
			// The threshold of 1.1 waits slightly past the end of the clip before acting.
			if(info.normalizedTime>1.1f)
			{
				m_anim.enabled = false;
				yield return new WaitForSeconds(0.5f);
				SceneManager.LoadScene (GlobalDefine.LEVEL_LOADING);
				// Opens the window in which OnClick may skip the text.
				m_bLoading = false;
				PlayerDataMgr.GetInstance().Immortal = false;
				m_nCurStageId =PlayerDataMgr.GetInstance().CurStageId;
				// A stage id beyond the last stage, or an explicit return request, goes back to
				// the main scene instead of battle.
				if(m_bReturnMain || m_nCurStageId> GlobalDefine.N_STAGE_NUM){
					StartCoroutine("delayReturnMain");
				}else
				{
	
					// Stage 0 shows no text, but the battle scene still loads.
					if(m_nCurStageId > 0)
					{
						if(LocalMgr.GetInstance().IsChinese)
						{
							// Single-digit and tenth stages (ids 1 to 10) shift the stage label to
							// x = 23.5.
							if(m_nCurStageId <= 10)
							{
								Vector3 v = this.m_textStage.gameObject.transform.localPosition;
								this.m_textStage.gameObject.transform.localPosition =new Vector3(23.5f,v.y,v.z);
							}
							loadStory();
						}
						else
						{
							// Each stage owns four text ids, and three are used: stage 3 shows ids
							// 9, 10 and 11.
							m_textStage.ShowImmediate((m_nCurStageId-1)*4+1);
							m_textTitle.ShowImmediate((m_nCurStageId-1)*4+2);
							m_textDes.ShowImmediate((m_nCurStageId-1)*4+3);
							StartCoroutine("delayChangeSceneEn");
						}
						
					}
					StartCoroutine(loadScene());
				}
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Plays ShowEn and waits for it to finish, then closes the skip window and moves on to the
	/// click-prompt wait.
	/// </summary>
	IEnumerator delayChangeSceneEn()
	{
		AnimatorStateInfo info;
		m_anim.enabled = true;
		m_anim.Play("ShowEn", 0, 0f);  
		// Applies the Play immediately so the state check after the next frame already sees
		// ShowEn.
		m_anim.Update(0f); 
		yield return null;
		while (true) 
		{
			info  = m_anim.GetCurrentAnimatorStateInfo(0);
			// Leaves the loop when the state is no longer ShowEn or the clip has played through.
			if(info.IsName ("ShowEn") && info.normalizedTime<1.0f)
				yield return null; 
			else
			{
				m_anim.enabled = false;
				m_bLoading =true;
				OnNotifyDialogEnd4();
				break;
			}

		}

	}

	public void ShowPanel()
	{
		Time.timeScale = 1;
		m_bIsClickSkip = false;
		m_textDes.gameObject.SetActive (false);
		m_textStage.gameObject.SetActive (false);
		m_textTitle.gameObject.SetActive (false);
		m_objClickAnim.SetActive (false);
		m_trans.GetChild (0).gameObject.SetActive (true);
		// Blocks player input and makes the player immortal during the transition; showLoading
		// clears Immortal after the scene switch.
		PlayerDataMgr.GetInstance ().ForbitOperate = true;
		PlayerDataMgr.GetInstance ().Immortal = true;
		m_anim.enabled = true;
		m_anim.Play ("ShowLoading", 0, 0f);  
		m_anim.Update (0f); 
		StartCoroutine("showLoading");

		GameObject playerobj= PlayerDataMgr.GetInstance().m_ObjPlayer;
		if (playerobj != null)
			playerobj.GetComponent<PlayerController> ().PauseMonster ();
			

	}
	/// <summary>
	/// Waits one frame so HideLoading is the current state, then hides the panel's first child once
	/// the clip passes 1.1.
	/// </summary>
	IEnumerator checkHide()
	{
		AnimatorStateInfo info;
		yield return null;
		while (true) 
		{
			info  = m_anim.GetCurrentAnimatorStateInfo(0);
			if(info.normalizedTime<1.1f)
				yield return null; 
			else
			{
				m_anim.enabled = false;
				m_trans.GetChild(0).gameObject.SetActive(false);
				break;
			}
		}
	}
	public void HidePanel()
	{
		m_anim.enabled = true;
		m_anim.Play ("HideLoading", 0, 0f);  
		m_anim.Update (0f); 
		m_objClickAnim.SetActive (false);
		// Closes the skip window so clicks during hiding do nothing.
		m_bLoading = true; 
		StartCoroutine ("checkHide");
			
	}
	IEnumerator delayReturnMain()
	{
		// Shows a wait message for half a second before loading the main scene and hiding the
		// panel.
		Transform trans = m_trans.GetChild (0).Find ("Text_Wait");
		if (!LocalMgr.GetInstance ().IsChinese)
			trans.GetComponent<Text> ().text = "Wait and watch";
		trans.gameObject.SetActive (true);
		yield return new WaitForSeconds (0.5f);
		trans.gameObject.SetActive (false);
		SceneManager.LoadScene(GlobalDefine.LEVEL_MAIN);
		this.HidePanel ();
	}
	private void OnNotifyDialogEnd1()
	{
		int[] nArrPlotTextId = new int[1] { (m_nCurStageId - 1)*4 + 2 };
		m_textTitle.StartDialog(nArrPlotTextId, 0.1f, 0.8f, OnNotifyDialogEnd2);
	}
	
	private void OnNotifyDialogEnd2()
	{
		int[] nArrPlotTextId = new int[1] { (m_nCurStageId -1) *4 + 3};
		m_textDes.StartDialog(nArrPlotTextId, 0.1f, 0.8f, OnNotifyDialogEnd4);

	}
	
	/// <summary>
	/// Waits for loadScene to create the operation, then releases activation. Progress stays below
	/// 1 while activation is held back, so the prompt appears only after the battle scene is fully
	/// loaded.
	/// </summary>
	IEnumerator checkShowClickAnim()
	{
		yield return null;
		while (m_asyn == null)
		{
			yield return null;
		}
		m_asyn.allowSceneActivation = true;
		
		while(m_asyn.progress<1.0f)
		{
			yield return null; 
		}
		
		m_objClickAnim.SetActive (true);
	}
	private void OnNotifyDialogEnd4()
	{

		StartCoroutine ("checkShowClickAnim");
	
	}

	void loadStory()
	{

		int[] nArrPlotTextId = new int[1] { (m_nCurStageId-1)*4 + 1 };
		m_textStage.StartDialog(nArrPlotTextId, 0.1f, 0.8f, OnNotifyDialogEnd1);
	}

	IEnumerator delayChangeScene()
	{

		yield return null;
		PlayerDataMgr.GetInstance().LastStage = PlayerDataMgr.GetInstance().CurStageId;
		OnNotifyDialogEnd4();
	}

	/// <summary>
	/// A click while the prompt shows dismisses it. A click while text is revealing shows all three
	/// texts at once and goes straight to the load wait.
	/// </summary>
	public void OnClick()
	{
		if(m_objClickAnim.activeSelf)
		{
			m_objClickAnim.SetActive(false);
			m_bIsClickSkip = true;
		}	
		else
		{
			if (m_nCurStageId <= GlobalDefine.N_STAGE_NUM && !m_bReturnMain) 
			{
				if (!m_bLoading)
				{
					m_anim.enabled = false;
					m_textStage.ShowImmediate((m_nCurStageId-1)*4+1);
					m_textTitle.ShowImmediate((m_nCurStageId-1)*4+2);
					m_textDes.ShowImmediate((m_nCurStageId-1)*4+3);
					// Stops the English animation path so it does not call OnNotifyDialogEnd4 a
					// second time.
					StopCoroutine ("delayChangeSceneEn");
					StartCoroutine("delayChangeScene");
					// Closes the skip window so repeated clicks do not restart delayChangeScene.
					m_bLoading = true;
				}
			}
		}
	}
	/// <summary>
	/// Waits one frame, then starts the battle load with activation held back until
	/// checkShowClickAnim releases it; the loop body runs only once.
	/// </summary>
	IEnumerator loadScene()
	{
		while(true)
		{
			yield return null;
			m_asyn = SceneManager.LoadSceneAsync(GlobalDefine.LEVEL_BATTLE);
			m_asyn.allowSceneActivation = false;
			break;
		}


	}
}
