using UnityEngine;

public partial class CameraController
{
    private Vector3 m_DesiredPosition;              // The position the camera is moving towards.
    private Vector3 m_MoveVelocity;                 // Reference velocity for the smooth damping of the position.
    private Vector2 firstpoint, secondpoint;        // Touch start and current points of the orbit drag.
}
