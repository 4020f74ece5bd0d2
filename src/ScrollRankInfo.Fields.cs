/*
 * Declares one private Color field, named Gray, on this partial class.
 */
using UnityEngine;

public partial class ScrollRankInfo
{
    Color Gray;
}
