// Stand-in for the on-screen joystick plug-in (global Joystick component): its axes are set by the host, which plays the thumb.
using UnityEngine;

public class Joystick : MonoBehaviour
{
    /// <summary>Stick position along x, -1 to 1.</summary>
    public float Horizontal { get; set; }
    /// <summary>Stick position along y, -1 to 1.</summary>
    public float Vertical { get; set; }
}
