using UnityEngine;

/// <summary>
/// A circle on the ground (XZ) plane around a transform, e.g. the ring around the place centre or
/// the keep-away circle around the target. The centre follows the transform as it moves.
/// </summary>
public class Cricle
{
    public Transform center;
    public float radius;

    public Cricle(Transform center, float radius)
    {
        this.center = center;
        this.radius = radius;
    }

    /// <summary>
    /// The centre on the ground plane (y = 0).
    /// </summary>
    public Vector3 Point
    {
        get { return new Vector3(center.position.x, 0f, center.position.z); }
    }
}
