/*
 * Scrolls a background strip. When auto move is on, the object drifts at m_V3AutoMoveSpeed. On
 * each camera move event it shifts by the share of the move not matched by m_V3FollowCameraRate,
 * which gives a parallax effect. Its RectTransform children, kept sorted by x, are recycled in a
 * loop: when the camera nears the right end the leftmost tile jumps past the rightmost, and the
 * left end is handled the same way in mirror.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class TerrScrollScript : MonoBehaviour
{
    public Vector3 m_V3FollowCameraRate = new Vector3(1f, 1f, 1f);
    public Vector3 m_V3AutoMoveSpeed    = new Vector3(0f, 0f, 0f);
    public bool m_BAutoMove = false;

    private Transform m_trans;
	private List<RectTransform> backgroundPart;

    void Start()
    {
        m_trans = transform;

        // background part
        backgroundPart = new List<RectTransform>();
        for (int i = 0; i < m_trans.childCount; i++)
        {
            Transform t = m_trans.GetChild(i);
            RectTransform r = t as RectTransform;
            if (r != null)
            {
                backgroundPart.Add(r);
            }
        }

        // Sorting lets the first and last entries stand for the left and right ends; the recycling
        // below keeps the order by moving each repositioned tile to the matching end of the list.
        backgroundPart = backgroundPart.OrderBy(t => t.position.x).ToList<RectTransform>();
		
        CameraController.On_CameraMove += OnCameraMove;
    }

    private void Update()
    {
        // auto move
        if (m_BAutoMove)
        {
            Vector3 v3 = m_V3AutoMoveSpeed * Time.deltaTime;
            m_trans.Translate(v3);
        }
		
        // 刷新背景图
        RectTransform mostLeft = backgroundPart.FirstOrDefault();
        
        float size = Camera.main.orthographicSize;
        float ratio = (float)Screen.width / Screen.height;
        float height = size * 2;
        float width = height * ratio;

        RectTransform mostRight = backgroundPart.LastOrDefault();
        if (mostLeft != null && mostRight != null)
        {
            // At most one tile moves per frame, and edges are taken as position plus or minus half
            // the rect width, which matches a centred pivot. A full view width is added to the
            // camera x, e.g. size 5 at 16:9 gives width about 17.8, so a tile moves before the
            // right edge is visible.
            if (Camera.main.transform.position.x + width > (mostRight.position.x + mostRight.rect.width / 2))
            {
                Vector3 p = mostRight.transform.position;
                Vector3 size3 = new Vector3(mostRight.rect.width, mostRight.rect.height, 0);
                mostLeft.position = new Vector3(p.x + size3.x,
                    mostLeft.position.y,
                    mostLeft.position.z);
                backgroundPart.Remove(mostLeft);
                backgroundPart.Add(mostLeft);
            }
            else if (Camera.main.transform.position.x - width < (mostLeft.position.x - mostLeft.rect.width / 2))
            {
                Vector3 p = mostLeft.transform.position;
                Vector3 size3 = new Vector3(mostLeft.rect.width, mostLeft.rect.height, 0);
                mostRight.position = new Vector3(p.x - size3.x,
                    mostRight.position.y,
                    mostRight.position.z);
                backgroundPart.Remove(mostRight);
                backgroundPart.Insert(0, mostRight);
            }
        }
    }

    private void OnCameraMove(Vector2 move)
    {
        // A rate of 1 leaves the object fixed in the world on that axis, a rate of 0 moves it
        // fully with the camera; e.g. rate 0.25 and a move of 4 shift it by 3.
        Vector3 v3 = new Vector3(move.x * (1 - m_V3FollowCameraRate.x), move.y * (1 - m_V3FollowCameraRate.y), 0);
        m_trans.Translate(v3);
    }

    void OnDisable()
    {
        // Removes the camera move handler so a disabled strip receives no further moves.
        CameraController.On_CameraMove -= OnCameraMove;
    }
}
