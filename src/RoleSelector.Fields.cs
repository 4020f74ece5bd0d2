/*
 * Declares two private Vector3 fields, mouseTouch and mouseEnd, on this class.
 */
using UnityEngine;

public partial class RoleSelector
{
    Vector3 mouseTouch, mouseEnd;
}
