using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A k-d tree of points, split on x, y and z in turn at the median. The tree is kept in one
/// array of point indices: each slice holds its median at its middle, the smaller half before
/// it and the larger half after it.
/// </summary>
public class KDTree
{
    protected Vector3[]     points;
    protected int[]         indices;

    public static KDTree MakeFromPoints(Vector3[] points)
    {
        KDTree tree = new KDTree();
        tree.points = points;
        tree.indices = new int[points.Length];
        for(int i = 0; i < points.Length; ++i)
        {
            tree.indices[i] = i;
        }
        tree.Build(0, points.Length, 0);
        return tree;
    }

    /// <summary>
    /// Gives the index, in the array the tree was made from, of the point nearest position.
    /// </summary>
    public int FindNearest(Vector3 position)
    {
        int     nearest = -1;
        float   nearestDistance = float.MaxValue;
        Search(0, indices.Length, 0, position, ref nearest, ref nearestDistance);
        return nearest;
    }

    protected void Build(int from, int to, int axis)
    {
        if(to - from < 2)
        {
            return;
        }
        Array.Sort(indices, from, to - from, Comparer<int>.Create((a, b) => Axis(points[a], axis).CompareTo(Axis(points[b], axis))));
        int middle = (from + to) / 2;
        Build(from, middle, (axis + 1) % 3);
        Build(middle + 1, to, (axis + 1) % 3);
    }

    protected void Search(int from, int to, int axis, Vector3 position, ref int nearest, ref float nearestDistance)
    {
        if(from >= to)
        {
            return;
        }
        int     middle = (from + to) / 2;
        Vector3 point = points[indices[middle]];
        float   distance = (point - position).sqrMagnitude;
        if(distance < nearestDistance)
        {
            nearest = indices[middle];
            nearestDistance = distance;
        }

        // The half on position's side first; the other only if the splitting plane is nearer
        // than the nearest point found.
        float   delta = Axis(position, axis) - Axis(point, axis);
        int     next = (axis + 1) % 3;
        if(delta < 0)
        {
            Search(from, middle, next, position, ref nearest, ref nearestDistance);
            if(delta * delta < nearestDistance)
            {
                Search(middle + 1, to, next, position, ref nearest, ref nearestDistance);
            }
        }
        else
        {
            Search(middle + 1, to, next, position, ref nearest, ref nearestDistance);
            if(delta * delta < nearestDistance)
            {
                Search(from, middle, next, position, ref nearest, ref nearestDistance);
            }
        }
    }

    protected static float Axis(Vector3 v, int axis)
    {
        return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
    }
}
