/*
 * Draws gizmo lines that end in a small triangular arrowhead. The head uses the last segment's
 * direction, flattened onto the horizontal plane, turned 25 degrees each way about the up axis and
 * scaled to 0.1 units back from the tip.
 */
using UnityEngine;

public static class DrawUtility
{
	public static void DrawLine(Vector3 start, Vector3 end, Color color) 
	{
		Gizmos.color = color;
		Gizmos.DrawLine(start, end);
		// Draw arrows at end
		Vector3 arrowDir = (end-start).normalized;
		// Zeroing y keeps the arrowhead flat in the XZ plane. A purely vertical segment leaves a
		// zero direction, so the head shrinks onto the end point.
		arrowDir.y = 0;
		Vector3 arrowPointOne = end + Quaternion.AngleAxis(-25,Vector3.up) * (-arrowDir  * 0.1f );
		Vector3 arrowPointTwo = end + Quaternion.AngleAxis(25,Vector3.up)* (-arrowDir * 0.1f );
		Gizmos.DrawLine(end , arrowPointOne);
		Gizmos.DrawLine(end , arrowPointTwo);
		Gizmos.DrawLine(arrowPointOne, arrowPointTwo);
	}

	public static void DrawLine(Vector3[] points, Color color) 
	{
		// With fewer than two points there is no segment and no direction for an arrow, so nothing
		// is drawn.
		if (points.Length <= 1) return;
		Gizmos.color = color;
		for (int i = 0; i < points.Length - 1; ++i) {
			Gizmos.DrawLine(points[i], points[i + 1]);
		}
		// Draw arrows at end
		Vector3 end = points[points.Length - 2];
		Vector3 start = points[points.Length-1];
		Debug.DrawLine(end, start, color);
		Vector3 arrowDir = (start - end).normalized;
		arrowDir.y = 0f;
		Vector3 arrowPointOne = start + Quaternion.AngleAxis(-25,Vector3.up)* (-arrowDir  * 0.1f );
		Vector3 arrowPointTwo = start + Quaternion.AngleAxis(25,Vector3.up)* (-arrowDir * 0.1f );
		Gizmos.DrawLine(start , arrowPointOne);
		Gizmos.DrawLine(start , arrowPointTwo);
		Gizmos.DrawLine(arrowPointOne, arrowPointTwo);
	}
}
