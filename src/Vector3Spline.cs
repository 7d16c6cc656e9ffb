using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Catmull-Rom spline through a list of control points. The parameter runs from 0 to 1 over
/// the segments, evenly per segment; a closed spline has one more segment, from the last point
/// back to the first.
/// </summary>
public class Vector3Spline
{
    public static Vector3Spline instance = new Vector3Spline();

    // Chords summed per segment by GetDistance.
    protected const int samplesPerSegment = 32;

    public Vector3 GetPoint(List<Vector3> points, bool closed, float t)
    {
        int     segments = closed ? points.Count : points.Count - 1;
        float   s = Mathf.Clamp(t, 0, 1) * segments;
        int     segment = Mathf.Clamp((int)s, 0, segments - 1);
        float   u = s - segment;
        
        Vector3 p0 = GetControlPoint(points, closed, segment - 1);
        Vector3 p1 = GetControlPoint(points, closed, segment);
        Vector3 p2 = GetControlPoint(points, closed, segment + 1);
        Vector3 p3 = GetControlPoint(points, closed, segment + 2);
        return 0.5f * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (u * u) + (3 * p1 - p0 - 3 * p2 + p3) * (u * u * u));
    }

    public float GetDistance(List<Vector3> points, bool closed, float from, float to)
    {
        int     segments = closed ? points.Count : points.Count - 1;
        int     samples = Mathf.Max(1, (int)(Mathf.Abs(to - from) * segments * samplesPerSegment));
        float   distance = 0;
        Vector3 previous = GetPoint(points, closed, from);
        for(int i = 1; i <= samples; ++i)
        {
            Vector3 current = GetPoint(points, closed, from + (to - from) * i / samples);
            distance += (current - previous).magnitude;
            previous = current;
        }
        return distance;
    }

    // A closed spline wraps round its points; an open one repeats its end points.
    protected Vector3 GetControlPoint(List<Vector3> points, bool closed, int index)
    {
        int count = points.Count;
        return closed ? points[(index % count + count) % count] : points[Mathf.Clamp(index, 0, count - 1)];
    }
}
