/*
 * Plain 2D geometry helpers for Unity vectors and rectangles. They cover angle conversion, the
 * slope angle between two points, per-axis vector arithmetic, the point where a ray from a
 * rectangle's centre meets its edge, segment length and intersection, and the point a given
 * distance along a segment.
 */
using System;
using UnityEngine;

public static class CzMathUtils
{
    public static double ConvertRadiansToDegrees(double radians)
    {
        return (radians * 180) / Mathf.PI;
    }

    public static double ConvertDegreesToRadians(double degrees)
    {
        return Mathf.PI * degrees / 180;
    }

    public static double CalcAbsAngle(Vector2 vect1, Vector2 vect2)
    {
        return Math.Abs(CalcAngle(vect1, vect2));
    }

    public static double CalcAngle(Vector2 vect1, Vector2 vect2)
    {
        float dx = vect1.x - vect2.x;
        float dy = vect1.y - vect2.y;

        // Atan of dy/dx gives radians between -π/2 and π/2, so the order of the two points does
        // not change the angle; equal x with different y gives ±π/2 through the infinite quotient.
        return Math.Atan(dy / dx);
    }

    public static void MultVectorCoords(Vector2 vect1, Vector2 vect2, ref Vector2 resultVector)
    {
        resultVector.Set(vect1.x * vect2.x, vect1.y * vect2.y);
    }

    public static Vector2 Abs(Vector2 vector)
    {
        vector.x = Mathf.Abs(vector.x);
        vector.y = Mathf.Abs(vector.y);

        return vector;
    }

    public static Vector2 DivideBy(Vector2 vector, Vector2 divisor)
    {
        // Vector2 is a struct, so the caller's vector is unchanged; a zero divisor component gives
        // infinity.
        vector.x /= divisor.x;
        vector.y /= divisor.y;

        return vector;
    }

    public static Vector2 IntersectionWithRayFromCenter(Rect rect, Vector2 pointOnRay)
    {
        Vector2 difference = pointOnRay - rect.center; //Vector towards pointOnRay
        // Per axis, this is the half-size divided by the distance to the point, and the smaller
        // value is the scale at which the ray first reaches an edge. For a rect from 0 to 4 by 0
        // to 2 and the point (6,1), the difference is (4,0) and the slope is (0.5, infinity), so
        // the ray meets x = 4 at (4,1).
        Vector2 slope = DivideBy (new Vector2(rect.xMax, rect.yMax) - rect.center,
            CzMathUtils.Abs(difference));

        // A smaller x slope means the ray meets the left or right edge; otherwise it meets the top
        // or bottom edge.
        return slope.x < slope.y
            ? new Vector2(difference.x > 0 ? rect.xMax : rect.xMin, difference.y * slope.x + rect.center.y)
            : new Vector2(difference.x * slope.y + rect.center.x, difference.y > 0 ? rect.yMax : rect.yMin);
    }

    public static float LineLenght ( Vector2 firstPoint, Vector2 secondPoint )
    {
        float xCathetus = firstPoint.x - secondPoint.x;
        float yCathetus = firstPoint.y - secondPoint.y;

        return Mathf.Sqrt((xCathetus * xCathetus) + (yCathetus * yCathetus)); // Scalar = square root of (scalar + scalar)
    }

    public static Vector2? IsLinesIntersects(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
    {
        Vector2 A = a2 - a1;
        Vector2 B = b2 - b1;

        // A zero cross product means the segments are parallel or collinear, and both cases are
        // reported as no intersection.
        float cross = A.x * B.y - A.y * B.x;
        if (cross == 0)
            return null;

        Vector2 C = b1 - a1;
        // crossC is the position along a and crossCC the position along b, each 0 at the start and
        // 1 at the end, so touching ends count. For a from (0,0) to (2,2) and b from (0,2) to
        // (2,0), cross is -8, both values are 0.5, and the result is (1,1).
        float crossC = (C.x * B.y - C.y * B.x) / cross;
        if (crossC < 0 || crossC > 1) 
            return null;

        float crossCC = (C.x * A.y - C.y * A.x) / cross;
        if (crossCC < 0 || crossCC > 1)
            return null;

        return a1 + crossC * A;
    }

    /// <summary>
    /// Returns the point at segmentLenght from the first end, damping being its share of the full
    /// length; a length of 1 out of 2 gives damping 0.5 and the midpoint.
    /// </summary>
    public static Vector2 GetSegmentPartPointByLenght(Vector2 segmentPoint1, Vector2 segmentPoint2, float segmentLenght, float fullSegmentLenght)
    {
        // Values outside 0 to 1 give points beyond the ends of the segment.
        float damping = segmentLenght / fullSegmentLenght;

        float x = segmentPoint1.x + damping * (segmentPoint2.x - segmentPoint1.x);
        float y = segmentPoint1.y + damping * (segmentPoint2.y - segmentPoint1.y);

        return new Vector2(x, y);
    }
}
