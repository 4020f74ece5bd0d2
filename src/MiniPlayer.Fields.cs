/*
 * Declares MiniPlayer's movement vector, visible to every part of this partial class.
 */
using UnityEngine;

public partial class MiniPlayer
{
    Vector3 movement;
}
