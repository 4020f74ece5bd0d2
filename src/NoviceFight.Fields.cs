/*
 * Adds one private colour field to the NoviceFight class.
 */
using UnityEngine;

public partial class NoviceFight
{
    /// <summary>
    /// Private by default, so only NoviceFight's own code reaches it.
    /// </summary>
    Color colorOriginal;
}
