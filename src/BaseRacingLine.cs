using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// One racing line: a spline through its control points, and the track sectors along it. Its
/// percentage is the spline's parameter, 0 at the first control point and 1 at the end.
/// </summary>
public class BaseRacingLine : MonoBehaviour
{
    public List<Vector3>        racingLinePositionControlPoints = new List<Vector3>();
    public bool                 closedPath;
    /// <summary>
    /// Sectors in order of rising start.
    /// </summary>
    public List<TrackSector>    trackSectors = new List<TrackSector>();

    public static BaseRacingLine FromJson(string json, GameObject gameObject)
    {
        BaseRacingLine racingLine = gameObject.AddComponent<BaseRacingLine>();
        JsonConvert.PopulateObject(json, racingLine);
        return racingLine;
    }

    public RacingLineNode GetNode(float percentage)
    {
        percentage = Wrap(percentage);
        Vector3Spline spline = Vector3Spline.instance;
        Vector3 ahead = spline.GetPoint(racingLinePositionControlPoints, closedPath, Wrap(percentage + 0.001f))
                      - spline.GetPoint(racingLinePositionControlPoints, closedPath, Wrap(percentage - 0.001f));
        TrackSector sector = GetTrackInformation(percentage);

        RacingLineNode node = new RacingLineNode();
        node.position = spline.GetPoint(racingLinePositionControlPoints, closedPath, percentage);
        node.rotation = Quaternion.LookRotation(ahead);
        node.maxSpeed = sector.maxSpeed;
        node.leftBorder = sector.leftBorder;
        node.rightBorder = sector.rightBorder;
        node.leftWall = sector.leftWall;
        node.rightWall = sector.rightWall;
        return node;
    }

    public TrackSector GetTrackInformation(float percentage)
    {
        percentage = Wrap(percentage);
        // Before the first sector, a closed line is still in its last sector.
        TrackSector sector = closedPath && trackSectors.Count > 0 ? trackSectors[trackSectors.Count - 1] : new TrackSector();
        foreach(TrackSector s in trackSectors)
        {
            if(s.start <= percentage)
            {
                sector = s;
            }
        }
        return sector;
    }

    /// <summary>
    /// One sector for the whole range, each value the lowest among the sectors that it touches.
    /// </summary>
    public TrackSector GetTrackInformation(float from, float to)
    {
        float           end = Wrap(from) + (to - from);
        from = Wrap(from);
        TrackSector     lowest = GetTrackInformation(from);
        foreach(TrackSector s in trackSectors)
        {
            if((s.start > from && s.start <= end) || (closedPath && s.start + 1 > from && s.start + 1 <= end))
            {
                lowest = Lowest(lowest, s);
            }
        }
        return lowest;
    }

    protected static TrackSector Lowest(TrackSector a, TrackSector b)
    {
        TrackSector lowest = new TrackSector();
        lowest.start = a.start;
        lowest.lookAheadDistance = Mathf.Min(a.lookAheadDistance, b.lookAheadDistance);
        lowest.gripModifier = Mathf.Min(a.gripModifier, b.gripModifier);
        lowest.decelerationModifier = Mathf.Min(a.decelerationModifier, b.decelerationModifier);
        lowest.maxSpeed = Mathf.Min(a.maxSpeed, b.maxSpeed);
        lowest.leftBorder = Mathf.Min(a.leftBorder, b.leftBorder);
        lowest.rightBorder = Mathf.Min(a.rightBorder, b.rightBorder);
        lowest.leftWall = Mathf.Min(a.leftWall, b.leftWall);
        lowest.rightWall = Mathf.Min(a.rightWall, b.rightWall);
        return lowest;
    }

    // A closed line wraps past its ends; an open one stops at them.
    protected float Wrap(float percentage)
    {
        return closedPath ? percentage - Mathf.Floor(percentage) : Mathf.Clamp(percentage, 0, 1);
    }
}
