// Stands in for Unity's Standard Assets image effects; nothing is drawn here, so they hold only what the game sets.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class VignetteAndChromaticAberration : MonoBehaviour
	{
		public float intensity = 0.036f;
	}

	public class MotionBlur : MonoBehaviour
	{
	}

	public class ScreenOverlay : MonoBehaviour
	{
	}
}
