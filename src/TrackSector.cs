/// <summary>
/// The track's data from the percentage start up to the next sector's start.
/// </summary>
[System.Serializable]
public class TrackSector
{
    public float start;
    /// <summary>
    /// A share of the lap, added to the track percentage.
    /// </summary>
    public float lookAheadDistance = 0.02f;
    public float gripModifier = 1;
    public float decelerationModifier = 1;
    /// <summary>
    /// This speed is in m/s.
    /// </summary>
    public float maxSpeed = 100;
    /// <summary>
    /// The distances in metres from the racing line to the track's edges and walls.
    /// </summary>
    public float leftBorder = 5;
    public float rightBorder = 5;
    public float leftWall = 8;
    public float rightWall = 8;
}
