using UnityEngine;

/// <summary>
/// A point of the racing line, looking along it, with its sector's speed limit and the
/// distances to the borders and walls on either side.
/// </summary>
public class RacingLineNode
{
    public Vector3      position;
    public Quaternion   rotation;
    public float        maxSpeed;
    public float        leftBorder;
    public float        rightBorder;
    public float        leftWall;
    public float        rightWall;

    public Vector3 GetLeftBorderPosition()
    {
        return position + rotation * Vector3.left * leftBorder;
    }

    public Vector3 GetRightBorderPosition()
    {
        return position + rotation * Vector3.right * rightBorder;
    }

    public Vector3 GetLeftWallPosition()
    {
        return position + rotation * Vector3.left * leftWall;
    }

    public Vector3 GetRightWallPosition()
    {
        return position + rotation * Vector3.right * rightWall;
    }
}
