/*
 * Holds a fixed segment for gizmo drawing, stored as Vector3 with z at zero, with its midpoint and
 * length; Draw(Color) changes Gizmos.color only for its own DrawLine call.
 */
using UnityEngine;

public class GizmosLine
{
	private Vector3 _fromPoint;
	private Vector3 _toPoint;

	public GizmosLine(Vector2 fromPoint, Vector2 toPoint)
	{
		// Captures the gizmo color current at construction; neither Draw overload reads it.
		Color = Gizmos.color;
		_fromPoint = fromPoint;
		_toPoint = toPoint;

		CenterPoint = new Vector2((fromPoint.x + toPoint.x) / 2, (fromPoint.y + toPoint.y) / 2);
	}

	public virtual void Draw()
	{
		Gizmos.DrawLine(_fromPoint, _toPoint);
	}

	public virtual void Draw(Color color)
	{
		var initColor = Gizmos.color;
		Gizmos.color = color;
		Gizmos.DrawLine(_fromPoint, _toPoint);
		Gizmos.color = initColor;
	}

	// **** Properties ***** //
	public Vector3 FromPoint { get { return _fromPoint; } }

	public Vector3 ToPoint { get { return _toPoint; } }

	public Vector2 CenterPoint { get; private set; }

	public float Lenght { get { return CzMathUtils.LineLenght(FromPoint, ToPoint); } }

	public Color Color { get; set; }
}
