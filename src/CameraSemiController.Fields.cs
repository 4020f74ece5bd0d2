/*
 * Declares the same three fields as CameraController: desired position, move velocity, two points.
 */
using UnityEngine;

public partial class CameraSemiController
{
    private Vector3 m_DesiredPosition;
    private Vector3 m_MoveVelocity;
    private Vector2 firstpoint, secondpoint;
}
