/*
 * Draws a control point as its square plus a solid sphere one third of the side length across.
 */
using UnityEngine;

[System.Serializable]
public class LinePointRect : GizmosRect
{
    public override void Draw()
    {
        base.Draw();
        Gizmos.DrawSphere(CenterPoint, SideLenght / 3);
    }
}
