using UnityEngine;

public partial class RankLevelUp
{
    // The rank badge's resting scale.
    public Vector3 normalSize = Vector3.one;
}
