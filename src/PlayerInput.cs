using UnityEngine;

namespace mu
{
    /// <summary>
    /// One step of a player's input for the predicted movement (MSFPlayerMove): forward and right
    /// move, rotate turns. Sent to the server with each step.
    /// </summary>
    public class PlayerInput
    {
        public float forward;
        public float right;
        public float rotate;
        public Vector3 movement;
    }
}
