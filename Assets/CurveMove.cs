/*
 * Moves this object along the iTween path through waypointArray at a roughly constant world speed
 * once m_fDelayTime has passed, looping back to the start. Start turns percentsPerSecond into a
 * target speed from the path length, and each Update probes ahead on the path and rescales its
 * percent step to match that speed.
 */
using UnityEngine;

/// <summary>
/// 曲线移动
/// </summary>
public class CurveMove : MonoBehaviour
{
	public Transform[] waypointArray; //路径点数组
	public float m_fDelayTime;
	private float m_fTimeBeg;
	private float currentPathPercent; //角色当前在路径点的位置(0~1).
	private float pathVelocity; //平滑速度	
	private float pathLength;
	public float percentsPerSecond = 0.2f;

	void Start ()
	{
		pathLength = iTween.PathLength(waypointArray);
		pathVelocity = pathLength * percentsPerSecond;
		Debug.Log( pathLength );
		Debug.Log( pathVelocity );
		m_fTimeBeg = Time.time;
	}

	void Update ()
	{
		// A paused frame (time scale 0) moves nothing, as its step would divide zero by zero.
		if ( Time.time - m_fTimeBeg > m_fDelayTime && Time.deltaTime > 0 ) {
			float _distPerSecond = percentsPerSecond * Time.deltaTime;
			Vector3 position = iTween.PointOnPath (waypointArray, currentPathPercent + _distPerSecond);
			float distance = Vector3.Magnitude (position - transform.position);
			float distancePerSecond = distance / Time.deltaTime;
			// For example, a path length of 10 and 0.2 percent per second give pathVelocity 2; a
			// 0.02 s frame probes 0.004 ahead, and if that point is 0.05 away (2.5 per second) the
			// step shrinks to 0.0032.
			float ratio = pathVelocity / distancePerSecond;
			currentPathPercent += _distPerSecond * ratio;
			if (currentPathPercent > 1) {
				currentPathPercent--;
			} else if (currentPathPercent < 0) {
				currentPathPercent++;
			}
			iTween.LookUpdate (gameObject, position, currentPathPercent);
			iTween.PutOnPath (gameObject, waypointArray, currentPathPercent);			
		}
	}
}
