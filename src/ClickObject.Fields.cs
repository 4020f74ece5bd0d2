using UnityEngine;

public partial class ClickObject
{
    private Vector3 screenPoint;    // The object's position on screen when the drag began (z keeps its depth).
}
