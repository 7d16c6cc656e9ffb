/// <summary>
/// ProRacingAI maps the first five traits through 0.5*(1+t), so 1 keeps the sector's value and
/// 0 halves it.
/// </summary>
[System.Serializable]
public class DriverTraits
{
    public float speed = 1;
    public float aggressiveness = 1;
    public float anticipation = 1;
    public float driftBraking = 1;
    public float driftCounterSteering = 1;
    /// <summary>
    /// Steering is divided by this.
    /// </summary>
    public float steeringSensibility = 1;
    /// <summary>
    /// The angle in degrees between heading and velocity past which the car is drifting.
    /// </summary>
    public float driftThreshold = 15;
    public bool avoidTrackLimits = true;
    public float trackLimitsBraking = 1;
    public float trackLimitsSteering = 1;
}
