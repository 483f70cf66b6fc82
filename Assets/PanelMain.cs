/*
 * Sets up the main scene: Start resets the time scale to 1, shows the stage, scroll bar and scroll
 * view, enables the AudioSource only when audio is on, and swaps in the English title when the
 * language is not Chinese. A coroutine then waits one second, plays the Main animation once and
 * afterwards shows the SDK login view if the SDK is initialized but not logged in.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// 主场景控制脚本
/// </summary>
public class PanelMain : MonoBehaviour
{
	private const float m_fIntensity = 0.29f; // 镜面最大强度

	public VignetteAndChromaticAberration m_vig;
	public UnityEngine.UI.ScrollRect m_sr;
	public UnityEngine.GameObject m_objBtn;
	public UnityEngine.GameObject m_objStage;
	public UnityEngine.GameObject m_objScrollBar;

	void Start ()
	{
		Time.timeScale = 1.0f;
		m_objStage.SetActive( true );
		m_objScrollBar.SetActive( true );
		m_sr.enabled = true;
		StartCoroutine( "playAnimSceneIn" );

		if( galvaTra.Audio.AudioController.GetInstance().AudioOpen == true )
			GetComponent<AudioSource>().enabled = true;

		// 英语
		if( LocalMgr.GetInstance().IsChinese == false )
		{
			// 去掉中文表头
			transform.Find( "Bg/Title/Text" ).gameObject.SetActive( false );

			// 显示英语表头
			transform.Find( "Bg/Title/TextA" ).gameObject.SetActive( true );
		}
	}

	IEnumerator playAnimSceneIn()
	{
		yield return new WaitForSeconds( 1.0f );
		Animator anim = GetComponent<Animator>();
		anim.enabled = true;
		anim.Play( "Main", 0, 0 );
		AnimatorStateInfo stateInfo;
		do {
			yield return null;
			stateInfo = anim.GetCurrentAnimatorStateInfo( 0 );
		} while( stateInfo.normalizedTime < 1.1f );
		anim.enabled = false;


		// check login
		if( ThirdPtfMgr.Instance != null && 
			ThirdPtfMgr.Instance.IsInit &&
			ThirdPtfMgr.Instance.IsSDKLoginIn == false )
			ThirdPtfMgr.Instance.ShowLoginView();

		yield break;
	}
}
