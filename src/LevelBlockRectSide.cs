/*
 * One edge of a LevelBlockRect, drawn as a gizmo line. It is tagged with its direction and may
 * link to the adjacent rect. IsHaveNeighbor is the null check that stops neighbor walks.
 */
using UnityEngine;

public class LevelBlockRectSide : GizmosLine
{
    public LevelBlockRectSide(Vector2 fromPoint, Vector2 toPoint, SideType type) : base(fromPoint, toPoint)
    {
        Type = type;
    }

    public enum SideType
    {
        Above,
        Left,
        Right,
        Below,
    }
    public SideType Type { get; private set; }
    public LevelBlockRect NeighborRect 
    { 
        get 
        { 
            return _neigborRect; 
        } 
        set 
        { 
            _neigborRect = value; 
        } 
    }

    public bool IsHaveNeighbor { get { return _neigborRect != null; } }

    private LevelBlockRect _neigborRect;
}
