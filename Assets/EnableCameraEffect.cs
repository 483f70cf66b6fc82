/*
 * Half a second after Start, enables the vignette and chromatic aberration effect and every
 * ScreenOverlay on this object; the coroutine is started by its string name.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// 开启相机光束效果
/// </summary>
public class EnableCameraEffect : MonoBehaviour {
	// Use this for initialization
	void Start () 
	{
		StartCoroutine("dealyEnable");
	}

	IEnumerator dealyEnable()
	{
		yield return new WaitForSeconds( 0.5f );
		GetComponent<VignetteAndChromaticAberration>().enabled = true;
		ScreenOverlay[] coms = GetComponents<ScreenOverlay>();
		for( int i = 0; i < coms.Length; i++ )
			coms[i].enabled = true;

	}
}
