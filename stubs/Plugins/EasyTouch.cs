// Stands in for the EasyTouch asset: a virtual joystick that the host holds through EasyJoystick.Hold.
using UnityEngine;

public class EasyJoystick : MonoBehaviour
{
	public delegate void JoystickMoveHandler(MovingJoystick move);
	public delegate void JoystickMoveEndHandler(MovingJoystick move);
	public static event JoystickMoveHandler On_JoystickMove;
	public static event JoystickMoveEndHandler On_JoystickMoveEnd;

	public bool RestrictArea;
	public bool enable = true;

	static Vector2 held;
	bool moving;

	// The host's hand on the stick; (0,0) lets go.
	public static void Hold(Vector2 axis)
	{
		held = axis;
	}

	void Update()
	{
		if (!enable)
			return;
		if (held.x != 0 || held.y != 0)
		{
			moving = true;
			if (On_JoystickMove != null)
				On_JoystickMove(Moving());
		}
		else if (moving)
		{
			moving = false;
			if (On_JoystickMoveEnd != null)
				On_JoystickMoveEnd(Moving());
		}
	}

	MovingJoystick Moving()
	{
		MovingJoystick m = new MovingJoystick();
		m.joystick = this;
		m.joystickName = name;
		m.joystickAxis = held;
		m.joystickValue = held;
		return m;
	}
}

public class EasyTouch : MonoBehaviour
{
	public enum GestureType { }
}
