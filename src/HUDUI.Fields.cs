/*
 * Holds the player's and the target's screen positions as shared fields.
 */
using UnityEngine;

public partial class HUDUI
{
    Vector3 playerScreenPos, TargetScreenPos;
}
