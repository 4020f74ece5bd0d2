/*
 * Either turns the object toward a target every frame or, in on-screen mode, pins a UI element's
 * anchors to the target's viewport position. The target is resolved on each enable, by tag when
 * targetTag is set and otherwise from tragetTransf.
 */
using UnityEngine;

public class LookAtTarget : MonoBehaviour
{
    public string targetTag;
    public Transform tragetTransf;
    private Transform target;
    public bool OnYaxis;
    public bool OnScreen;
    public int objectHeight;

    void OnEnable()
    {
        if (targetTag != string.Empty)
        {
            target = GameObject.FindGameObjectWithTag(targetTag).transform;
        }
        else
        {
            target = tragetTransf;
        }
        if (OnScreen == true)
        {
            // Offsets the element objectHeight units above the anchor point that Update moves.
            GetComponent<RectTransform>().anchoredPosition = new Vector2(0, objectHeight);
        }

    }

    void Update()
    {
        if (OnScreen == true)
        {
            // Viewport coordinates run from 0 to 1 across the screen, which matches the range of
            // the anchors.
            Vector2 ViewportPosition = Camera.main.WorldToViewportPoint(target.position);
            GetComponent<RectTransform>().anchorMin = ViewportPosition;
            GetComponent<RectTransform>().anchorMax = ViewportPosition;
        }
        else
        {
            if (OnYaxis == true)
            {
                Vector3 targetInYAxis = target.position;
                // Setting the target's Y to the object's own height limits the turn to yaw.
                targetInYAxis.y = transform.position.y;
                transform.LookAt(targetInYAxis);
            }
            else
            {
                transform.LookAt(target);
            }
        }
    }
}
