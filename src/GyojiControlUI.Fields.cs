using UnityEngine;

public partial class GyojiControlUI
{
    // Local position and rotation of the referee at the ring and at the waiting spot.
    Vector3 posInit, rotInit, posWait, rotWait;
}
