/*
 * Checks BaseRacingLine sampling and sector lookup, spline length, the KD-tree nearest-point
 * search, and how ProRacingAI.Init finds its lines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RacingLineTests : Scene
{
    [Fact]
    public void InitLoadsLinesFromFilesOrTheScene()
    {
        ProRacingAI none = Car(new Vector3(0, 0, 100), Vector3.forward);
        // With no line in the scene, the AI's index is -1 and it gives no throttle.
        Assert.Equal(-1, none.currentRacingLine);
        ProRacingAI.InputParameters input = Input(none);
        Assert.Equal(0, input.throttle);

        ProRacingAI fromFile = new ProRacingAI();
        // The JSON describes an open line of three points along z and one sector capped at 20.
        fromFile.racingLineFiles = new TextAsset[] { new TextAsset("{\"closedPath\": false, \"racingLinePositionControlPoints\": [{\"x\": 0, \"y\": 0, \"z\": 0}, {\"x\": 0, \"y\": 0, \"z\": 100}, {\"x\": 0, \"y\": 0, \"z\": 200}], \"trackSectors\": [{\"start\": 0, \"maxSpeed\": 20}]}") };
        // The asset's name becomes the name of the loaded line's GameObject, which the Find below
        // depends on.
        fromFile.racingLineFiles[0].name = "track";
        fromFile.Init(Body().rigidbody);
        BaseRacingLine loaded = GameObject.Find("track").GetComponent<BaseRacingLine>();
        Assert.Equal(3, loaded.racingLinePositionControlPoints.Count);
        Assert.Equal(20, loaded.trackSectors[0].maxSpeed);
        Assert.Equal(0, fromFile.currentRacingLine);

        // Init without files takes the scene's lines, here the one loaded above, and samples it.
        ProRacingAI fromScene = Car(new Vector3(0, 0, 100), Vector3.forward);
        Assert.Equal(0, fromScene.currentRacingLine);
        Input(fromScene);
        // The car at z 100 is halfway along the 200 m line and sits on it.
        Assert.Equal(0.5f, fromScene.trackPercentage, 0.01f);
        Assert.Equal(0, fromScene.racingLineDistance, 0.1f);
    }

    [Fact]
    public void GetNodeWrapsOnAClosedLineAndClampsOnAnOpenOne()
    {
        BaseRacingLine loop = Loop();
        // A closed line wraps, so 1.25 lands on 0.25 and -0.25 lands on 0.75.
        Assert.Equal(0, (loop.GetNode(1.25f).position - loop.GetNode(0.25f).position).magnitude, 0.01f);
        Assert.Equal(0, (loop.GetNode(-0.25f).position - loop.GetNode(0.75f).position).magnitude, 0.01f);
        // Looking along the line: it leaves the origin along z.
        Assert.Equal(0, (loop.GetNode(0).rotation * Vector3.forward - Vector3.forward).magnitude, 0.01f);

        BaseRacingLine straight = Straight();
        // An open line clamps parameters to its ends, giving z 200 and z 0.
        Assert.Equal(200, straight.GetNode(1.3f).position.z, 0.01f);
        Assert.Equal(0, straight.GetNode(-0.2f).position.z, 0.01f);
        // The borders lie to either side of the line.
        Assert.Equal(-5, straight.GetNode(0.5f).GetLeftBorderPosition().x, 0.01f);
        // With no sectors, the left border lies 5 m left and the right wall 8 m right of the line
        // at x 0.
        Assert.Equal(8, straight.GetNode(0.5f).GetRightWallPosition().x, 0.01f);
    }

    [Fact]
    public void GetTrackInformationTakesTheLowestValuesAcrossTheRange()
    {
        BaseRacingLine loop = Loop();
        loop.trackSectors = new List<TrackSector>
        {
            new TrackSector { start = 0, maxSpeed = 10 },
            new TrackSector { start = 0.5f, maxSpeed = 20, gripModifier = 0.8f },
            new TrackSector { start = 0.9f, maxSpeed = 30, leftBorder = 2 },
        };
        // A single position reads the sector containing it: 0.6 falls in the one starting at 0.5.
        Assert.Equal(20, loop.GetTrackInformation(0.6f).maxSpeed);
        Assert.Equal(30, loop.GetTrackInformation(0.95f).maxSpeed);

        // The range 0.4 to 0.6 spans the first two sectors, so maxSpeed takes the lower 10 and
        // grip the lower 0.8. leftBorder keeps its default of 5.
        TrackSector range = loop.GetTrackInformation(0.4f, 0.6f);
        Assert.Equal(10, range.maxSpeed);
        Assert.Equal(0.8f, range.gripModifier);
        Assert.Equal(5, range.leftBorder);
        // Past the end, a closed line wraps into its first sector.
        range = loop.GetTrackInformation(0.95f, 1.05f);
        // The range 0.95 to 1.05 covers the last sector and, after wrapping, the first. It gives
        // the first sector's 10 and the last sector's border of 2.
        Assert.Equal(10, range.maxSpeed);
        Assert.Equal(2, range.leftBorder);
        // The range 1.45 to 1.55 wraps to 0.45 to 0.55, which reaches into the sector with grip
        // 0.8.
        Assert.Equal(0.8f, loop.GetTrackInformation(1.45f, 1.55f).gripModifier);

        // An open line with no sectors reads the defaults.
        Assert.Equal(100, Straight().GetTrackInformation(0.9f, 1.1f).maxSpeed);
    }

    [Fact]
    public void GetDistanceOfAStraightIsItsLength()
    {
        BaseRacingLine straight = Straight();
        // Five collinear points 50 m apart measure 200 m between parameters 0 and 1.
        Assert.Equal(200, Vector3Spline.instance.GetDistance(straight.racingLinePositionControlPoints, false, 0, 1), 0.01f);
    }

    [Fact]
    public void FindNearestAgreesWithAScan()
    {
        // A fixed seed keeps the points and queries the same on every run.
        Random random = new Random(1);
        Vector3[] points = new Vector3[300];
        for(int i = 0; i < points.Length; ++i)
        {
            // Every tenth point copies the one five places back, so the tree is also built with
            // duplicate points.
            points[i] = i % 10 == 9 ? points[i - 5] : new Vector3(random.Next(-50, 50), random.Next(-5, 5), random.Next(-50, 50));
        }
        KDTree tree = KDTree.MakeFromPoints(points);
        for(int q = 0; q < 200; ++q)
        {
            Vector3 position = new Vector3(random.Next(-60, 60), random.Next(-8, 8), random.Next(-60, 60)) * 1.1f;
            float nearest = float.MaxValue;
            foreach(Vector3 p in points)
            {
                nearest = Math.Min(nearest, (p - position).sqrMagnitude);
            }
            // The result is compared by squared distance rather than by index, because duplicates
            // can make several indices equally near.
            Assert.Equal(nearest, (points[tree.FindNearest(position)] - position).sqrMagnitude);
        }
        // A tree of one point returns index 0 for any query.
        Assert.Equal(0, KDTree.MakeFromPoints(new Vector3[] { Vector3.up }).FindNearest(new Vector3(9, 9, 9)));
    }
}
