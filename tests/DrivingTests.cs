/*
 * Checks ProRacingAI's driving decisions using the Scene helpers. Each test builds a racing line
 * and a car, calls GetInput through Input, and reads back the pedals and steering or the state
 * GetInput updates, such as lap number, track percentage, wrong-way counters and the out-of-track
 * flag. Car initialises the AI on whatever lines exist when it is called, so tests build their
 * line before the car. Between calls the car is moved through Body, which finds the object named
 * "car". The expected timings assume each GetInput call advances 0.02 s.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DrivingTests : Scene
{
    [Fact]
    public void DrivesUnderTheLimitAndTowardTheLine()
    {
        // The line gets a single sector capped at 10 m/s. At a speed of 2 the car is under that
        // cap, so it asks for full throttle and no brake.
        Straight().trackSectors = new List<TrackSector> { new TrackSector { maxSpeed = 10 } };
        ProRacingAI ai = Car(new Vector3(0, 0, 50), Vector3.forward, 2);
        ProRacingAI.InputParameters input = Input(ai);
        Assert.Equal(1, input.throttle);
        Assert.Equal(0, input.brake);

        // At 60 m/s, six times the sector cap, the expected inputs flip to no throttle and full
        // brake.
        Body().rigidbody.velocity = new Vector3(0, 0, 60);
        input = Input(ai);
        Assert.Equal(0, input.throttle);
        Assert.Equal(1, input.brake);

        // Slow and facing backwards, with the line's node beside the car: it brakes and steers
        // so that backing up turns its nose toward the line.
        Body().position = new Vector3(1, 0, 50);
        Body().rotation = Quaternion.LookRotation(-Vector3.forward);
        Body().rigidbody.velocity = Vector3.zero;
        // Steering is preset to 0.5 so the asserts show that GetInput overwrites the value already
        // in the reused input object.
        input.steering = 0.5f;
        ai.GetInput(input);
        Assert.Equal(0, input.throttle);
        Assert.Equal(1, input.brake);
        Assert.Equal(-1, input.steering);
        // Moving the car to the other side of the line mirrors the expected steering from -1 to 1.
        Body().position = new Vector3(-1, 0, 50);
        ai.GetInput(input);
        Assert.Equal(1, input.steering);
    }

    [Fact]
    public void SteersRightOnALineThatBendsRight()
    {
        Loop();
        // The loop bends right from the origin, so a positive steering value here means steering
        // right.
        Assert.True(Input(Car(Vector3.zero, Vector3.forward, 10)).steering > 0);
    }

    [Fact]
    public void FollowsLapsShortcutsAndTrackLimits()
    {
        BaseRacingLine loop = Loop();
        ProRacingAI ai = Car(Vector3.zero, Vector3.forward);
        // Stepping the car along the loop in 5% increments to just past 1 takes it once round the
        // closed line. The lap counter reaches 1 and the percentage wraps to about 0.05.
        for(float p = 0; p < 1.1f; p += 0.05f)
        {
            Body().position = loop.GetNode(p).position;
            Input(ai);
        }
        Assert.Equal(1, ai.lapNumber);
        Assert.Equal(0.05f, ai.trackPercentage, 0.01f);

        // A jump of 40% is replaced by dead reckoning, here 10 m/s for 0.02 s.
        Body().position = loop.GetNode(0.45f).position;
        Body().rigidbody.velocity = new Vector3(10, 0, 0);
        Input(ai);
        // The expected value is 0.05 plus 0.2 m (10 m/s times 0.02 s) over the loop's length of
        // about 314 m (2π times 50).
        Assert.Equal(0.05f + 0.2f / 314, ai.trackPercentage, 0.001f);
        // With shortcuts allowed, the same 40% jump is accepted and the percentage follows the
        // position to 0.45.
        ai.respawn.allowShortcuts = true;
        Input(ai);
        Assert.Equal(0.45f, ai.trackPercentage, 0.01f);

        // The circle's centre is 50 m to the right of the line: past the 5 m border.
        Assert.False(ai.isOutOfTrack);
        // Scaling the offset from the circle's centre by 0.88 moves the car 12% of the 50 m radius
        // toward the centre. That is 6 m, past the 5 m border, and it is the racingLineDistance
        // asserted below.
        Body().position = new Vector3(50, 0, 0) + (loop.GetNode(0.45f).position - new Vector3(50, 0, 0)) * 0.88f;
        Input(ai);
        Assert.True(ai.isOutOfTrack);
        Assert.Equal(6, ai.racingLineDistance, 0.1f);
    }

    [Fact]
    public void CountsAWrongWayEpisodeOnce()
    {
        Straight();
        // The car faces -z at 10 m/s on a line that runs toward +z, so it is going the wrong way
        // from the first call.
        ProRacingAI ai = Car(new Vector3(0, 0, 50), -Vector3.forward, 10);
        ai.respawn.respawnOnWrongWay = true;
        for(int i = 0; i < 3; ++i)
        {
            Input(ai);
        }
        // Three calls add up to 0.06 s of wrong-way time, yet the count stays at 1 because one
        // continuous episode counts once, not once per call.
        Assert.Equal(1, ai.wrongWayCount);
        Assert.Equal(0.06f, ai.timeWrongWay, 0.001f);
    }

    [Fact]
    public void RespawnsOnTheLine()
    {
        Straight();
        // The car starts 3 m beside and 7 m above the line, facing sideways and spinning.
        ProRacingAI ai = Car(new Vector3(3, 7, 50), Vector3.right, 10);
        Body().rigidbody.angularVelocity = Vector3.up;
        ai.Respawn();
        // Comparing formatted strings tolerates tiny float differences. In the default distance
        // mode the car keeps its own 7 m height plus 1 m, so it lands at y 8 beside the nearest
        // line point.
        Assert.Equal(new Vector3(0, 8, 50).ToString(), Body().position.ToString());
        Assert.Equal(0, (Body().forward - Vector3.forward).magnitude, 0.01f);
        Assert.Equal(Vector3.zero, Body().rigidbody.velocity);
        Assert.Equal(Vector3.zero, Body().rigidbody.angularVelocity);

        // With Distance3D the respawn height comes from the line itself: 0 plus 1 m, rather than
        // the car's 7 m.
        ai.distance = ProRacingAI.Distance.Distance3D;
        Body().position = new Vector3(3, 7, 50);
        ai.Respawn();
        Assert.Equal(new Vector3(0, 1, 50).ToString(), Body().position.ToString());

        // Stuck for longer than timeStuckTillRespawn.
        ai.respawn.respawnOnStuck = true;
        // Three calls at 0.02 s each keep the car still for longer than the 0.05 s limit. The car
        // is put back on the line at x 0 and the stuck timer returns to 0.
        ai.respawn.timeStuckTillRespawn = 0.05f;
        Body().position = new Vector3(3, 0, 100);
        for(int i = 0; i < 3; ++i)
        {
            Input(ai);
        }
        Assert.Equal(0, Body().position.x, 0.01f);
        Assert.Equal(0, ai.TimeStuck);

        // Near the end of an open line, back to its start.
        ai.respawn.allowShortcuts = true;
        // At z 199 the car is one metre from the end of the 200 m open line, and it is expected to
        // be moved back to z 0.
        Body().position = new Vector3(0, 0, 199);
        Input(ai);
        Assert.Equal(0, Body().position.z, 0.01f);
    }

    [Fact]
    public void DrivesToAnOverrideTarget()
    {
        ProRacingAI ai = Car(Vector3.zero, Vector3.forward);
        NavMeshAgent agent = Body().gameObject.AddComponent<NavMeshAgent>();
        Transform target = new GameObject("target").transform;
        target.position = new Vector3(0, 0, 50);
        ai.OvrideDest = target;
        // Setting OvrideDest passes the target to the NavMeshAgent straight away. The asserted
        // destination sits 105 m below the target's own height.
        Assert.Equal(new Vector3(0, -105, 50), agent.destination);

        ProRacingAI.InputParameters input = Input(ai);
        Assert.Equal(1, input.throttle);
        Assert.Equal(0, input.handBreak);
        Assert.Equal(0, input.steering, 0.01f);

        // With the target behind and to the right of the car, the expected steering is 10, outside
        // the -1 to 1 seen on the racing line, and the handbrake is pulled.
        target.position = new Vector3(50, 0, -1);
        input = Input(ai);
        Assert.Equal(10, input.steering, 0.1f);
        Assert.Equal(1, input.handBreak);

        // Out of the arena, whose radius is its first child's offset, back to its centre.
        GameObject arena = new GameObject("AreanaCenter");
        // The object named AreanaCenter sits 200 m ahead, and its child placed 30 m to the side
        // gives the arena a 30 m radius.
        arena.transform.position = new Vector3(0, 0, 200);
        Transform edge = new GameObject("edge").transform;
        edge.parent = arena.transform;
        edge.position = new Vector3(30, 0, 200);
        // At z 150 the car is 50 m from the centre, outside the 30 m radius, so Respawn moves it
        // to the centre raised 1 m. At z 190 it is 10 m from the centre, stays where it is and is
        // only lifted 1 m.
        Body().position = new Vector3(0, 0, 150);
        ai.Respawn();
        Assert.Equal(new Vector3(0, 1, 200), Body().position);
        Body().position = new Vector3(0, 0, 190);
        ai.Respawn();
        Assert.Equal(new Vector3(0, 1, 190), Body().position);

        // Clearing the target hands the car back to the racing line.
        ai.OvrideDest = null;
        // With no target and no racing line in this test, the handbrake is released again.
        Assert.Equal(0, Input(ai).handBreak);
    }

    [Fact]
    public void ResetRigidStopsTheCar()
    {
        Straight();
        ProRacingAI ai = Car(new Vector3(0, 0, 50), Vector3.forward, 20);
        Body().rigidbody.angularVelocity = Vector3.up;
        // ResetRigid must zero both the linear and the angular velocity of a car moving at 20 m/s
        // and spinning.
        ai.ResetRigid();
        Assert.Equal(Vector3.zero, Body().rigidbody.velocity);
        Assert.Equal(Vector3.zero, Body().rigidbody.angularVelocity);
    }

    [Fact]
    public void SetRacingLineMakesItTheOneDriven()
    {
        Straight();
        BaseRacingLine other = Straight(100);
        ProRacingAI ai = Car(new Vector3(100, 0, 50), Vector3.forward);
        // A negative index reads back as 0.
        ai.currentRacingLine = -3;
        Assert.Equal(0, ai.currentRacingLine);
        Input(ai);
        // Index 0 is the first straight at x 0, 100 m from the car.
        Assert.Equal(100, ai.racingLineDistance, 0.1f);

        // SetRacingLine makes the given line the one driven. The index still reads 0, but the
        // distance drops to 0 because the car sits on that line at x 100.
        ai.SetRacingLine(other);
        Assert.Equal(0, ai.currentRacingLine);
        Input(ai);
        Assert.Equal(0, ai.racingLineDistance, 0.1f);
    }

    [Fact]
    public void DrawsTheLineAndWhereTheCarIsHeading()
    {
        Straight();
        ProRacingAI ai = Car(new Vector3(2, 0, 50), Vector3.forward);
        Input(ai);
        ai.Draw();
        // The line is drawn as 199 or 200 cyan segments. The blue segment ends at the line point
        // beside the car, and the red one ends 4 m further along, where the car is heading.
        Assert.InRange(Gizmos.lines.FindAll(l => l.color.Equals(Color.cyan)).Count, 199, 200);
        Assert.Equal(new Vector3(0, 0, 50).ToString(), Gizmos.lines.Find(l => l.color.Equals(Color.blue)).to.ToString());
        Assert.Equal(new Vector3(0, 0, 54).ToString(), Gizmos.lines.Find(l => l.color.Equals(Color.red)).to.ToString());

        Gizmos.lines.Clear();
        Transform target = new GameObject("target").transform;
        target.position = new Vector3(9, 0, 9);
        ai.OvrideDest = target;
        ai.Draw();
        // With an override target set, only one segment is drawn, and it ends at the target.
        Assert.Single(Gizmos.lines);
        Assert.Equal(target.position, Gizmos.lines[0].to);
    }
}
