/*
 * Holds PositionLog, one record of self and enemy positions and rotations.
 */
using UnityEngine;

public partial class BattleLogSystem
{
    public partial class PositionLog
    {
        public Vector3 vec3SelfPos, vec3EnemyPos;
        public Quaternion qtnSelfRotation, qtnEnemyRotation;
    }
}
