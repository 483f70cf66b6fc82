/*
 * Runs the splash screen: Start initializes the SDK only when the network is reachable, shows the
 * studio picture, hides the bottom text for non-Chinese or Android, and plays splash. checkAnimEnd
 * polls each frame until splash, then splash2, reaches normalized time 1, then loads the main
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// 工作室开场动画播放
/// </summary>
public class PanelNotice : MonoBehaviour
{
	private Transform m_trans;
	private Animator m_anim;

	void Start ( )
	{
		m_trans = transform;
		m_anim = m_trans.GetComponent<Animator>();
		bool bIsNetOpen = true;
		if( Application.internetReachability == NetworkReachability.NotReachable )
			bIsNetOpen = false;
		if( bIsNetOpen == true )
			ThirdPtfMgr.Instance.SDKInit();
		m_trans.Find( "Studio/Picture_IOS" ).gameObject.SetActive( true );

		if( LocalMgr.GetInstance().IsChinese == false || Application.platform == RuntimePlatform.Android )
			m_trans.Find( "Text_Down/Text" ).gameObject.SetActive( false );

		// 开始动画
		m_anim.Play( "splash", 0, 0 );
		// Update(0) applies the Play at once so the first poll reads the new state.
		m_anim.Update( 0.0f );
		StartCoroutine ( "checkAnimEnd" );
	}

	/// <summary>
	/// 检查动画是否播放完毕
	/// </summary>
	IEnumerator checkAnimEnd( )
	{
		AnimatorStateInfo stateInfo;
		do {
			yield return null;
			stateInfo = m_anim.GetCurrentAnimatorStateInfo( 0 );
		} while( stateInfo.normalizedTime < 1.0f );

		// 播放下一个动画
		m_anim.Play( "splash2", 0, 0 );
		m_anim.Update( 0.0f );
		do {
			yield return null;
			stateInfo = m_anim.GetCurrentAnimatorStateInfo( 0 );
		} while( stateInfo.normalizedTime < 1.0f );

		// 切换到主菜单去
		SceneManager.LoadScene( GlobalDefine.LEVEL_MAIN );
	}
}
