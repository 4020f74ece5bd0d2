/*
 * Holds an Inspector-assigned list of Transforms and adds no behaviour.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetActorPivot : MonoBehaviour
{
    public List<Transform> piovts;
}
