using UnityEngine;

namespace mu
{
    /// <summary>
    /// Where a player stands after the input of step timestamp, as the server computed it
    /// (MSFPlayerMove.state) or as the owner predicts it.
    /// </summary>
    public struct PlayerState
    {
        public int timestamp;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 movement;
        public bool isSleep;
    }
}
