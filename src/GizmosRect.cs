/*
 * Builds an axis-aligned rectangle from a lower-left corner and size, keeps its four edges as
 * LevelBlockRectSide segments, and answers point-containment and segment-crossing queries against
 * them. Init must run before Draw, GetSide or FindIntersectSides, since they read the side list
 * that Construct creates, and DeInit drops that list. The Rect and CenterPoint setters don't edit
 * fields in place; they re-run Init, which rebuilds every side and moves the transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class GizmosRect : MonoBehaviour, ITickable
{
	protected List<LevelBlockRectSide> _sidesList;

	private Vector2 _centerPoint;
	private Rect _rect;

	public virtual void Init(float width, float height)
	{
		Init(Vector2.zero, width, height);
	}

	public virtual void Init(Vector2 posCoord, float width, float height)
	{
		_rect = new Rect(posCoord.x, posCoord.y, width, height);

		// posCoord becomes both the Rect's corner and the object's world position.
		gameObject.transform.position = posCoord;

		Construct(_rect);
	}

	public virtual void DeInit()
	{
		_sidesList = null;
	}

	public virtual void Tick()
	{
	}

	public virtual void Draw()
	{
		_sidesList.ForEach(side => side.Draw());
	}

	public virtual bool ExecuteActionIfContained(Vector2 position)
	{
		return _rect.Contains(position);
	}

	public LevelBlockRectSide GetSide(LevelBlockRectSide.SideType type)
	{
		// Returns null when no side has the requested type.
		return _sidesList.Find(side => side.Type == type);
	}

	private void Construct(Rect rect)
	{
		var pos = rect.position;
		var below = new LevelBlockRectSide(new Vector2(pos.x, pos.y), new Vector2(pos.x + rect.width, pos.y), LevelBlockRectSide.SideType.Below);
		var left = new LevelBlockRectSide(new Vector2(pos.x, pos.y), new Vector2(pos.x, pos.y + rect.height), LevelBlockRectSide.SideType.Left);
		var above = new LevelBlockRectSide(new Vector2(pos.x, pos.y + rect.height), new Vector2(pos.x + rect.width, pos.y + rect.height), LevelBlockRectSide.SideType.Above);
		var right = new LevelBlockRectSide(new Vector2(pos.x + rect.width, pos.y), new Vector2(pos.x + rect.width, pos.y + rect.height), LevelBlockRectSide.SideType.Right);

		// List order is above, left, below, right; FindIntersectSides returns its matches in this
		// order.
		_sidesList = new List<LevelBlockRectSide>() { above, left, below, right };

		_centerPoint = new Vector2(left.FromPoint.x + left.Lenght / 2, left.FromPoint.y + left.Lenght / 2);

	}

	public List<LevelBlockRectSide> FindIntersectSides(GizmosLine line)
	{
		List<LevelBlockRectSide> rectSides = new List<LevelBlockRectSide>();

		foreach(var side in _sidesList)
		{	
			var intersectionPoint = CzMathUtils.IsLinesIntersects(
				side.FromPoint, 
				side.ToPoint, 
				line.FromPoint, 
				line.ToPoint);

			// A null result from IsLinesIntersects means the segments don't cross; a line crossing
			// two edges adds both.
			if (intersectionPoint != null)
			{
				rectSides.Add(side);
			}
		}

		return rectSides;
	}

	// **** Properties ***** //

	public Vector3 CenterPoint
	{
		get
		{
			return _centerPoint;
		}
		set
		{
			Vector2 pos = new Vector2(value.x - _rect.width / 2, value.y - _rect.width / 2);
			Init(pos, _rect.width, _rect.height);
		}
	}

	public Rect Rect
	{
		get
		{
			return _rect;
		}
		set
		{
			Init(value.position, value.width, value.height);
		}
	}

	public float SideLenght
	{
		get
		{
			return _rect.width;
		}
	}
}
