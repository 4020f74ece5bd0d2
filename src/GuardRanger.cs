/*
 * Caches the parent object's PlayerControl at Start and does nothing else.
 */
using UnityEngine;

public class GuardRanger : MonoBehaviour {
    private PlayerControl playerControl;

    void Start()
    {
        playerControl = transform.parent.GetComponent<PlayerControl>();
    }
}
