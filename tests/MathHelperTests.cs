/*
 * Checks MathHelper's signed angle, circle radius and speed limit against hand-worked geometry.
 */
using UnityEngine;
using Xunit;

public class MathHelperTests
{
    [Fact]
    public void GetAngleIsPositiveToTheRight()
    {
        Assert.Equal(90, MathHelper.GetAngle(Vector3.forward, Vector3.right, Vector3.up), 0.01f);
        // The angle is measured around up, so the 5 in y does not count: (-1, 5, 1) lies 45° to
        // the left of forward.
        Assert.Equal(-45, MathHelper.GetAngle(Vector3.forward, new Vector3(-1, 5, 1), Vector3.up), 0.01f);
        Assert.Equal(180, Mathf.Abs(MathHelper.GetAngle(Vector3.forward, -Vector3.forward, Vector3.up)), 0.01f);
        Assert.Equal(-135, MathHelper.GetAngle(Vector3.forward, new Vector3(-1, 0, -1), Vector3.up), 0.01f);
    }

    [Fact]
    public void RadiiOfTheArcAndOfTheGrip()
    {
        // A point straight ahead needs no turn, so the radius is infinite.
        Assert.True(float.IsPositiveInfinity(MathHelper.GetCircleRadius(Vector3.zero, Quaternion.identity, new Vector3(0, 0, 30))));
        // A quarter circle of radius 20 ends 20 along and 20 aside.
        Assert.Equal(20, MathHelper.GetCircleRadius(Vector3.zero, Quaternion.identity, new Vector3(20, 0, 20)), 0.01f);
        Assert.Equal(40, MathHelper.GetCircleRadius(20, 0.5f, 20), 0.01f);
    }

    /// <summary>
    /// A corner of radius 20 at grip 1 and gravity 10 allows sqrt(1·10·20) = √200 m/s, below the
    /// 100 otherwise allowed. Braking to 10 m/s over 30 m at 1 g allows sqrt(10² + 2·10·30) = √700
    /// m/s.
    /// </summary>
    [Fact]
    public void GetMaxSpeedTakesTheLowerOfCornerAndBraking()
    {
        // The corner: radius 20, grip 1, gravity 10.
        Assert.Equal(Mathf.Sqrt(200), MathHelper.GetMaxSpeed(Vector3.zero, Quaternion.identity, new Vector3(20, 0, 20), 100, 1, 1, 10), 0.01f);
        // The braking: from 10 m/s over 30 m at 1 g.
        Assert.Equal(Mathf.Sqrt(100 + 600), MathHelper.GetMaxSpeed(Vector3.zero, Quaternion.identity, new Vector3(0, 0, 30), 10, 1, 1, 10), 0.01f);
    }
}
