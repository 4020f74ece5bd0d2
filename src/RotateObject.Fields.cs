/*
 * Declares one private Vector3 field, mouseOrigin, on this partial class.
 */
using UnityEngine;

public partial class RotateObject
{
    Vector3 mouseOrigin;
}
