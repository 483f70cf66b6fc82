// Stands in for the iTween asset: Catmull-Rom paths through points, and a MoveTo that puts the object at its path's end.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class iTween
{
	public enum EaseType { linear }

	public static float PathLength(Transform[] path)
	{
		Vector3[] pts = Controls(Positions(path));
		int steps = path.Length * 20;
		Vector3 prev = Interp(pts, 0);
		float length = 0;
		for (int i = 1; i <= steps; i++)
		{
			Vector3 p = Interp(pts, (float)i / steps);
			length += Vector3.Distance(prev, p);
			prev = p;
		}
		return length;
	}

	public static Vector3 PointOnPath(Transform[] path, float percent)
	{
		return Interp(Controls(Positions(path)), percent);
	}

	public static void PutOnPath(GameObject target, Transform[] path, float percent)
	{
		target.transform.position = PointOnPath(path, percent);
	}

	// Turns the target toward looktarget, by the share of time that one frame is.
	public static void LookUpdate(GameObject target, Vector3 looktarget, float time)
	{
		Transform t = target.transform;
		Vector3 d = looktarget - t.position;
		float flat = Mathf.Sqrt(d.x * d.x + d.z * d.z);
		if (flat == 0 && d.y == 0)
			return;
		float k = time > Time.deltaTime ? Time.deltaTime / time : 1;
		Vector3 from = t.eulerAngles;
		t.eulerAngles = new Vector3(Turn(from.x, -Mathf.Atan2(d.y, flat) * Mathf.Rad2Deg, k),
			Turn(from.y, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, k), Turn(from.z, 0, k));
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		// Unlike iTween, which moves the object along the path over the given time, this stub puts
		// the object at the path's last point at once and ignores every other argument.
		Vector3[] path = args["path"] as Vector3[];
		if (path != null && path.Length > 0)
			target.transform.position = path[path.Length - 1];
	}

	static float Turn(float from, float to, float k)
	{
		return from + (((to - from) % 360 + 540) % 360 - 180) * k;
	}

	static Vector3[] Positions(Transform[] path)
	{
		Vector3[] p = new Vector3[path.Length];
		for (int i = 0; i < path.Length; i++)
			p[i] = path[i].position;
		return p;
	}

	// The path with one extra control point at each end (the wrapped neighbour when the path closes on itself).
	static Vector3[] Controls(Vector3[] path)
	{
		int n = path.Length;
		Vector3[] pts = new Vector3[n + 2];
		System.Array.Copy(path, 0, pts, 1, n);
		bool loop = n > 2 && Vector3.Distance(path[0], path[n - 1]) == 0;
		pts[0] = loop ? path[n - 2] : path[0] + (path[0] - path[1]);
		pts[n + 1] = loop ? path[1] : path[n - 1] + (path[n - 1] - path[n - 2]);
		return pts;
	}

	static Vector3 Interp(Vector3[] pts, float t)
	{
		int sections = pts.Length - 3;
		int i = Mathf.Clamp(Mathf.FloorToInt(t * sections), 0, sections - 1);
		float u = t * sections - i;
		Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
		return ((d - a + (b - c) * 3f) * (u * u * u) + (a * 2f - b * 5f + c * 4f - d) * (u * u) + (c - a) * u + b * 2f) * 0.5f;
	}
}

public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	static Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();

	void OnEnable()
	{
		paths[pathName.ToLower()] = this;
	}

	void OnDisable()
	{
		paths.Remove(pathName.ToLower());
	}

	public static Vector3[] GetPath(string requestedName)
	{
		iTweenPath p;
		if (paths.TryGetValue(requestedName.ToLower(), out p))
			return p.nodes.ToArray();
		Debug.Log("No path named " + requestedName);
		return null;
	}
}
