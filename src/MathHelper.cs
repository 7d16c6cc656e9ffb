using UnityEngine;

public static class MathHelper
{
    /// <summary>
    /// The signed angle in degrees, -180 to 180, from from to to in the plane whose normal is
    /// up. It is positive when to lies to the right, clockwise seen from above.
    /// </summary>
    public static float GetAngle(Vector3 from, Vector3 to, Vector3 up)
    {
        up = up.normalized;
        from = from - up * Vector3.Dot(from, up);
        to = to - up * Vector3.Dot(to, up);
        return Mathf.Atan2(Vector3.Dot(Vector3.Cross(from, to), up), Vector3.Dot(from, to)) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// The radius of the arc that leaves origin heading along rotation and passes through
    /// destination: the chord over twice the sine of the angle between heading and chord.
    /// It is infinite when destination is straight ahead.
    /// </summary>
    public static float GetCircleRadius(Vector3 origin, Quaternion rotation, Vector3 destination)
    {
        Vector3 chord = destination - origin;
        float   sin = Vector3.Cross((rotation * Vector3.forward).normalized, chord.normalized).magnitude;
        return chord.magnitude / (2 * sin);
    }

    /// <summary>
    /// The tightest radius that the grip holds at this speed.
    /// </summary>
    public static float GetCircleRadius(float speed, float grip, float gravity)
    {
        return speed * speed / (grip * gravity);
    }

    /// <summary>
    /// The highest speed from which the car can both follow the arc to destination and brake
    /// down to maxSpeed over the distance to it.
    /// </summary>
    public static float GetMaxSpeed(Vector3 origin, Quaternion rotation, Vector3 destination, float maxSpeed, float grip, float deceleration, float gravity)
    {
        float   cornerSpeed = Mathf.Sqrt(grip * gravity * GetCircleRadius(origin, rotation, destination));
        float   brakingSpeed = Mathf.Sqrt(maxSpeed * maxSpeed + 2 * deceleration * gravity * (destination - origin).magnitude);
        return Mathf.Min(cornerSpeed, brakingSpeed);
    }
}
