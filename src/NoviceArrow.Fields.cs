using UnityEngine;

public partial class NoviceArrow
{
    // The local waypoints the arrow steps through, one per touch.
    public Vector3[] Position;
}
