/*
 * On start, stops physics collisions between layers 15 and 16.
 */
using UnityEngine;

public class IgnoreCollider : MonoBehaviour
{
    void Start()
    {
        Physics.IgnoreLayerCollision(15, 16);
    }
}
