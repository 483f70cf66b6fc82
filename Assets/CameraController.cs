/*
 * Moves the main camera each LateUpdate so its target stays inside a follow window and the camera
 * stays inside a movable rectangle, then adds a random shake and broadcasts the frame's movement.
 * Start reads the margins and the rectangle from ConfigDataMgr as invariant-culture floats, so
 * that config must be loaded first. Each frame strips the previous shake offset before clamping
 * and then adds a fresh one, so shaking never drifts the camera. Shake, SetFollowObj and both
 * ResetCameraMoveRange overloads only set state that the next LateUpdate reads.
 */
using UnityEngine;
using System.Globalization;

/// <summary>
/// 主相机控制: 在可移动区域内跟随主角, 震屏, 每帧通知相机的位移
/// </summary>
public class CameraController : MonoBehaviour
{
    public delegate void CameraMovehander(Vector2 v2Move);
    /// <summary>
    /// The event is static, so subscribers hear every controller's moves, and the delta it reports
    /// includes shake.
    /// </summary>
    public static event CameraMovehander On_CameraMove;

    // 是否跟随主角 (剧情时关闭)
    public bool m_bFollowPlayer = true;
    // 相机可移动区域 (xMin,yMin 到 xMax,yMax)
    public Rect m_RectCameraMove;

    private Transform m_trans;
    private GameObject m_objFollow;
    // 跟随边界: 目标离相机超出左右下上时相机才移动
    private float m_fFollowLeft;
    private float m_fFollowRight;
    private float m_fFollowDown;
    private float m_fFollowUp;
    // 震屏: 幅度, 剩余时长, 上一帧的偏移
    private float m_fShakeRange;
    private float m_fShakeTime;
    private Vector3 m_v3ShakeOffset = Vector3.zero;
    private Vector3 m_v3LastPos;

    void Start()
    {
        m_trans = transform;
        ConfigDataMgr config = ConfigDataMgr.GetInstance();
        m_fFollowLeft = float.Parse(config.GetConfigData(ConfigDataMgr.eConfigType.E_F_CAMERA_FOLLOW_RANGE_LEFT), CultureInfo.InvariantCulture);
        m_fFollowRight = float.Parse(config.GetConfigData(ConfigDataMgr.eConfigType.E_F_CAMERA_FOLLOW_RANGE_RIGHT), CultureInfo.InvariantCulture);
        m_fFollowDown = float.Parse(config.GetConfigData(ConfigDataMgr.eConfigType.E_F_CAMERA_FOLLOW_RANGE_DOWN), CultureInfo.InvariantCulture);
        m_fFollowUp = float.Parse(config.GetConfigData(ConfigDataMgr.eConfigType.E_F_CAMERA_FOLLOW_RANGE_UP), CultureInfo.InvariantCulture);
        // 关卡配置在 BattleManager.initData 中读入
        m_RectCameraMove = Rect.MinMaxRect(
            float.Parse(config.GetConfigData(ConfigDataMgr.eConfigType.E_F_CAMERA_MIN_POS_X), CultureInfo.InvariantCulture),
            float.Parse(config.GetConfigData(ConfigDataMgr.eConfigType.E_F_CAMERA_MIN_POS_Y), CultureInfo.InvariantCulture),
            float.Parse(config.GetConfigData(ConfigDataMgr.eConfigType.E_F_CAMERA_MAX_POS_X), CultureInfo.InvariantCulture),
            float.Parse(config.GetConfigData(ConfigDataMgr.eConfigType.E_F_CAMERA_MAX_POS_Y), CultureInfo.InvariantCulture));
        m_v3LastPos = m_trans.position;
    }

    void LateUpdate()
    {
        Vector3 v3Pos = m_trans.position - m_v3ShakeOffset;
        GameObject objTarget = m_objFollow != null ? m_objFollow : PlayerDataMgr.GetInstance().m_ObjPlayer;
        if (m_bFollowPlayer && objTarget != null)
        {
            Vector3 v3Target = objTarget.transform.position;
            // Keeps target minus camera between the left and right margins: with target x 10, left
            // -2 and right 3, camera x is clamped into 7..12.
            v3Pos.x = Mathf.Clamp(v3Pos.x, v3Target.x - m_fFollowRight, v3Target.x - m_fFollowLeft);
            v3Pos.y = Mathf.Clamp(v3Pos.y, v3Target.y - m_fFollowUp, v3Target.y - m_fFollowDown);
            // The movable rectangle is applied last, so it wins over the follow window at the
            // area's edges.
            v3Pos.x = Mathf.Clamp(v3Pos.x, m_RectCameraMove.xMin, m_RectCameraMove.xMax);
            v3Pos.y = Mathf.Clamp(v3Pos.y, m_RectCameraMove.yMin, m_RectCameraMove.yMax);
        }

        m_v3ShakeOffset = Vector3.zero;
        // Shaking ends once the time drops to zero or below; Shake(Vector3.zero) sets it to 0, so
        // the next frame is unshaken.
        if (m_fShakeTime > 0)
        {
            m_fShakeTime -= Time.deltaTime;
            m_v3ShakeOffset = Random.insideUnitCircle * m_fShakeRange;
        }
        m_trans.position = v3Pos + m_v3ShakeOffset;

        // Converting to Vector2 drops z, and the delta is measured from last frame's shaken
        // position.
        Vector2 v2Move = m_trans.position - m_v3LastPos;
        m_v3LastPos = m_trans.position;
        if (On_CameraMove != null) On_CameraMove(v2Move);
    }

    /// <summary>
    /// 重设相机可移动区域
    /// </summary>
    public void ResetCameraMoveRange(Rect rect)
    {
        m_RectCameraMove = rect;
    }

    /// <summary>
    /// 只重设区域的下边界
    /// </summary>
    public void ResetCameraMoveRange(float fMinY)
    {
        // Setting yMin alone keeps yMax, so the area changes only from below.
        m_RectCameraMove.yMin = fMinY;
    }

    /// <summary>
    /// 震屏: x 幅度, y 时长; Vector3.zero 停止
    /// </summary>
    public void Shake(Vector3 v3Shake)
    {
        m_fShakeRange = v3Shake.x;
        m_fShakeTime = v3Shake.y;
    }

    /// <summary>
    /// 跟随的物体, null 为跟随当前主角
    /// </summary>
    public void SetFollowObj(GameObject obj)
    {
        m_objFollow = obj;
    }
}
