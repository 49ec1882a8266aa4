/*
 * Edits the path line of a level block in the editor. Init sets up fixed beginning and end points
 * and, from the panel positions, may create draggable LinePointRect control points.
 * GenerateLevelLinePoints joins the beginning points, a Bezier curve through the control points
 * and fixed lead-in and lead-out points, and the end point. PathLines holds one GizmosLine for
 * each pair of consecutive points. The mouse and key handlers add, drag or delete control points
 * and rebuild PathLines after each change, and Split cuts every segment into short pieces. Init
 * must run first, because it creates PathLines and sets the level block that the other methods
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelBlockLine : MonoBehaviour
{
    [SerializeField] public LevelBlockRect _levelBlockRectPrefab;
    [SerializeField] public LinePointRect _linePointRectPrefab;
    /// <summary>
    /// Serves both as the piece length in SplitLine and as an argument to BezierPath.SetPoints.
    /// </summary>
    private const float SplitCoeficient = 0.1f;
    private const int StartIndentPointsCount = 4;
    private const int EndIndentPointsCount = 6;
    /// <summary>
    /// In Init, every sixth panel index becomes a control point. It is also the first offset, in
    /// panel distances, of the lead-out points.
    /// </summary>
    private const int EditBezierRectsPointsInterval = 6;

    private readonly List<LinePointRect> _linePointsRectsList = new List<LinePointRect>();
    private readonly List<Vector3> _beginningLinePointsRectsList = new List<Vector3>();
    private readonly List<Vector3> _endingLinePointsRectsList = new List<Vector3>();
    private LevelBlock _levelBlock;

    /// <summary>
    /// Set on mouse down when a control point takes the click and cleared on mouse up. Drags move
    /// only this point.
    /// </summary>
    private LinePointRect _dragingPoint;
    private Rect _activeFieldRect;

    /// <summary>
    /// Panel 1 becomes the second beginning point. Panels whose index is above 2, below Count - 6
    /// and a multiple of 6 get a control point half a panel distance lower. With 20 panels only
    /// indexes 6 and 12 qualify, which gives two control points.
    /// </summary>
    public void Init(LevelBlock levelBlock, Vector2 startPoint, Rect fieldRect)
    {
        // Must be assigned before GenerateLevelLineBezierLines runs, because that method clears
        // PathLines and would throw on null.
        PathLines = new List<GizmosLine>();
        _levelBlock = levelBlock;
        _activeFieldRect = fieldRect;
        _beginningLinePointsRectsList.Add(startPoint);
        // With exactly one panel, index 1 is never reached, so the beginning list holds only the
        // start point.
        if (levelBlock.PanelsInfosList.Count != 0)
        {
            for (var i = 0; i < levelBlock.PanelsInfosList.Count; i++)
            {
                if (i == 1)
                {
                    _beginningLinePointsRectsList.Add(levelBlock.PanelsInfosList[i].GlobalPosition);
                }
                else
                {
                    if (i > 2 && i < levelBlock.PanelsInfosList.Count - EndIndentPointsCount &&
                        i % EditBezierRectsPointsInterval == 0)
                    {
                        var panelInfo = levelBlock.PanelsInfosList[i];
                        AddNewLinePointRect(new Vector2(panelInfo.GlobalPosition.x,
                            panelInfo.GlobalPosition.y - levelBlock.PanelDistance / 2f));
                    }
                }
            }
        }
        else
        {
            // With no panels, the second beginning point lies one panel distance to the right of
            // the start, at the same height.
            _beginningLinePointsRectsList.Add(new Vector2(startPoint.x + _levelBlock.PanelDistance,
                _beginningLinePointsRectsList.First().y));
        }

        // The end point is one field width to the right of the start, at the same height.
        var endPointPosition = new Vector2(startPoint.x + fieldRect.width, startPoint.y);
        _endingLinePointsRectsList.Add(endPointPosition);
        PathLines = GenerateLevelLineBezierLines();
    }

    public void Draw()
    {
        var lastColor = Gizmos.color;
        Gizmos.color = Color.green;
        _linePointsRectsList.ForEach(pointRect => { pointRect.Draw(); });
        PathLines.ForEach(line => { line.Draw(); });
        Gizmos.color = lastColor;
    }

    public void DeInit()
    {
        _linePointsRectsList.ForEach(rect => { rect.DeInit(); });
    }

    /// <summary>
    /// A click outside every control point creates a new one there first. Then every point is
    /// tested, and the last one whose ExecuteActionIfContained returns true becomes the drag
    /// target.
    /// </summary>
    public void OnMouseDown(Vector3 mousePosition)
    {
        var containingPointRect = _linePointsRectsList.Find(checkedPointRect => checkedPointRect.Rect.Contains(mousePosition));
        if (containingPointRect == null)
        {
            AddNewLinePointRect(mousePosition);
            PathLines = GenerateLevelLineBezierLines();
        }
        foreach (var point in _linePointsRectsList)
        {
            if (point.ExecuteActionIfContained(mousePosition))
            {
                _dragingPoint = point;
            }
        }
        PathLines = GenerateLevelLineBezierLines();
    }

    public void OnMouseUp(Vector3 mousePosition)
    {
        _dragingPoint = null;
    }

    public void OnMouseDrag(Vector3 mousePosition)
    {
        // Positions outside the field rect are ignored, so the point stays at its last position
        // inside it.
        if (_dragingPoint != null && _activeFieldRect.Contains(mousePosition))
        {
            ChangeLinePointPosition(_dragingPoint, mousePosition);
            PathLines = GenerateLevelLineBezierLines();
        }
    }

    public void OnKeyDown(KeyCode keyCode)
    {
        if (keyCode == KeyCode.X)
        {
            DeleteLastLinePoint();
        }
    }

    /// <summary>
    /// Removes the most recently added control point, which is the last in the list. Nothing
    /// happens when the list is empty.
    /// </summary>
    public void DeleteLastLinePoint()
    {
        if (_linePointsRectsList.Count != 0)
        {
            // DeInit runs before the GameObject is destroyed, and the entry is removed only after
            // both calls have read it through Last().
            _linePointsRectsList.Last().DeInit();
            DestroyImmediate(_linePointsRectsList.Last().gameObject);
            _linePointsRectsList.RemoveAt(_linePointsRectsList.Count - 1);
            PathLines = GenerateLevelLineBezierLines();
        }
    }

    private void AddNewLinePointRect(Vector2 position)
    {
        var point = CzUnityUtils.InstantiateObjectByPrefab<LinePointRect>(_linePointRectPrefab.gameObject, false);
        point.transform.parent = transform;
        _linePointsRectsList.Add(point);
        ChangeLinePointPosition(point, position);
    }

    /// <summary>
    /// Clears and refills the same PathLines list and returns it. N points give N - 1 segments.
    /// </summary>
    private List<GizmosLine> GenerateLevelLineBezierLines()
    {
        var checkpoints = GenerateLevelLinePoints();
        PathLines.Clear();
        for (var i = 0; i + 1 < checkpoints.Count; i++)
        {
            PathLines.Add(new GizmosLine(checkpoints[i], checkpoints[i + 1]));
        }
        return PathLines;
    }

    /// <summary>
    /// Replaces PathLines with a new list. The next edit clears that list and rebuilds unsplit
    /// segments.
    /// </summary>
    public void Split()
    {
        var splittedLines = new List<GizmosLine>();
        foreach (var line in PathLines)
        {
            splittedLines.AddRange(SplitLine(line));
        }
        PathLines = splittedLines;
    }

    /// <summary>
    /// Cuts pieces from the start of the line while the remaining length is at least
    /// SplitCoeficient. The pieces alternate green, red, green and so on, starting with green. The
    /// remainder is added last with no color set here.
    /// </summary>
    private List<GizmosLine> SplitLine(GizmosLine line)
    {
        var splittedLine = new List<GizmosLine>();
        var lineTemp = line;
        var i = 0;
        while (SplitCoeficient <= lineTemp.Lenght)
        {
            i++;
            var color = i % 2 == 0 ? Color.red : Color.green; 
            var lineSegmentPartPoint = CzMathUtils.GetSegmentPartPointByLenght(lineTemp.FromPoint, lineTemp.ToPoint, SplitCoeficient, lineTemp.Lenght);
            var segment = new GizmosLine(lineTemp.FromPoint, lineSegmentPartPoint);
            segment.Color = color;
            splittedLine.Add(segment);
            lineTemp = new GizmosLine(lineSegmentPartPoint, lineTemp.ToPoint);
        }
        splittedLine.Add(lineTemp);
        return splittedLine;
    }


    /// <summary>
    /// With no control points, the result is just the beginning points followed by the end point.
    /// Otherwise the Bezier input is: last beginning point, a point four panel distances to its
    /// right, the control points, then the lead-out points and the end point. The curve's points
    /// are reversed before they go between the beginning and end lists.
    /// </summary>
    private List<Vector3> GenerateLevelLinePoints()
    {
        var checkpoints = new List<Vector3>();
        if (_linePointsRectsList.Count != 0)
        {
            var list = new List<Vector3>();
            list.AddRange(_linePointsRectsList.Select(checkedPointRect => checkedPointRect.CenterPoint));
            var last = new Vector3(_beginningLinePointsRectsList.Last().x + _levelBlock.PanelDistance*4,_beginningLinePointsRectsList.Last().y);
            list.Insert(0, last);
            list.Insert(0, _beginningLinePointsRectsList.Last());
            var pointRectAdd = EditBezierRectsPointsInterval;
            var subtrahend = StartIndentPointsCount;
            // The offset goes 6, then 2, then 0, so the points added are end - 6d, end - 2d and
            // the end itself. The end is then added once more below.
            while (true)
            {
                last = new Vector3(_endingLinePointsRectsList.First().x - _levelBlock.PanelDistance * pointRectAdd, _endingLinePointsRectsList.First().y);
                list.Add(last);
                if (pointRectAdd <= 0)
                {
                    break;
                }
                pointRectAdd -= subtrahend;
                subtrahend -= 2;
            }

            list.Add(_endingLinePointsRectsList.First());

            var path = new BezierPath();
            path.SetPoints(list, SplitCoeficient, 10, 0.33f);
            checkpoints = path.GetDrawingPoints2();
        }
        var finalList = new List<Vector3>();
        finalList.AddRange(_beginningLinePointsRectsList);
        checkpoints.Reverse(0, checkpoints.Count);
        finalList.AddRange(checkpoints);
        finalList.AddRange(_endingLinePointsRectsList);
        return finalList;
    }

    /// <summary>
    /// Each control point is a square whose side is one panel distance.
    /// </summary>
    private void ChangeLinePointPosition(LinePointRect pointRect, Vector3 position)
    {
        pointRect.Init(position, _levelBlock.PanelDistance, _levelBlock.PanelDistance);
    }

    /// <summary>
    /// Null until Init runs.
    /// </summary>
    public List<GizmosLine> PathLines { get; private set; }
}
