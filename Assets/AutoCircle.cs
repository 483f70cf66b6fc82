/*
 * Keeps every child within m_fWidth of the main camera on x by shifting any child that strays
 * farther by 2 * m_fWidth toward the other side, so the children tile an endless horizontal strip.
 */
using UnityEngine;

public class AutoCircle : MonoBehaviour {
	private Transform m_trans;
	public float m_fWidth;

	void Start () {
		m_trans = transform;
	}
	
	void Update () {
		for (int i = 0; i < m_trans.childCount; i++)
		{
			float fX = m_trans.GetChild(i).position.x - Camera.main.transform.position.x;
			if (fX > m_fWidth)
			{
				// Example: m_fWidth 10 with a child 12 to the right of the camera moves it to 8 on
				// the left.
				m_trans.GetChild(i).transform.position -= new Vector3(2 * m_fWidth, 0.0f, 0.0f);
			}
			else if (fX < -m_fWidth)
			{
				m_trans.GetChild(i).transform.position += new Vector3(2 * m_fWidth, 0.0f, 0.0f);
			}
		}
	}
}
