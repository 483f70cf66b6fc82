/*
 * Holds one joystick's name and its axis and value readings, and converts the axis into an angle.
 */
using UnityEngine;

public class MovingJoystick
{

	public string joystickName;
	public Vector2 joystickAxis;
	public Vector2 joystickValue;
	public EasyJoystick joystick;


	public float Axis2Angle(bool inDegree = true){
		// Atan2(x, y) measures from +y toward +x: (1,0) gives 90, (0,-1) gives 180, (-1,0) gives
		// -90.
		float angle = Mathf.Atan2(joystickAxis.x, joystickAxis.y);
		if (inDegree) {
			return angle * Mathf.Rad2Deg;
		}
		return angle;
	}
}
