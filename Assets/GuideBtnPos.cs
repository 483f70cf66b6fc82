/*
 * Each frame, pins the object to a point 150 and 180 scaled units in from the screen's
 * bottom-right corner, projected at depth 47.6, with z forced to -5.
 */
using UnityEngine;

public class GuideBtnPos : MonoBehaviour {
	private Transform m_trans;
	private Vector2 m_v2Adapt;
	
	void Start () {
		m_trans = transform;
		// Scales 150 and 180 from the UI_SCALE resolution to the current screen pixels.
		m_v2Adapt = new Vector2(150 * Screen.width / GlobalDefine.UI_SCALE.x, 180 * Screen.height / GlobalDefine.UI_SCALE.y);
	}
	
	void Update () {
		Vector3 v3 = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width - m_v2Adapt.x, m_v2Adapt.y, 47.6f));
		m_trans.position = new Vector3(v3.x, v3.y, -5.0f);
	}
}
