/*
 * A draggable gizmo marker. A mouse down inside it sets IsClicked, each drag then moves it to the
 * cursor, and a mouse up releases it. It draws in its own color with a wire sphere of radius one.
 */
using UnityEngine;

[SerializeField]
public class RespawnPointRect : GizmosRect
{
    [SerializeField] private Color _color = Color.red;
  
    public bool IsClicked { get; private set; }

    public override void Draw()
    {
        var lastColor = Gizmos.color;
        Gizmos.color = _color;
        base.Draw();
        Gizmos.DrawWireSphere(CenterPoint, 1f);
        Gizmos.color = lastColor;
    }

    public void OnMouseDrag(Vector3 mousePosition)
    {
        if (IsClicked)
        {
            // Passes the current width and height, so dragging moves the rect without resizing it.
            Init(mousePosition, Rect.width, Rect.height);
        }
    }

    public void OnMouseDown(Vector3 mousePosition)
    {
        IsClicked = ExecuteActionIfContained(mousePosition);
    }

    public void OnMouseUp(Vector3 mousePosition)
    { 
        IsClicked = false;
    }
}
