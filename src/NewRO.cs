/*
 * Spins an object tagged Player around the world Y axis with one finger. A touch that begins on it
 * selects it, and horizontal movement turns it by RotationSpeed degrees per pixel. The touch
 * ending stops the rotation.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class NewRO : MonoBehaviour
{
    public GameObject Target;
    public int RotationSpeed;
    bool hitJoyStick;
    bool canRotate;
    void Update()
    {
        if (Input.touchCount > 0)
        {
            // Touches over UI are skipped for the frame, so dragging on buttons or panels does not
            // turn the model.
            if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                return;
            Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
            RaycastHit hit;
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // A hit beyond 100 units, or on a collider not tagged Player, leaves Target and
                // canRotate as they were.
                if (Physics.Raycast(ray, out hit, 100))
                {
                    if (hit.collider.tag == "Player")
                    {
                        Target = hit.collider.gameObject;
                        canRotate = true;
                    }
                }

            }
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // Space.World keeps the turn about the vertical axis even when the object is
                // tilted.
                if (canRotate == true)
                    Target.transform.Rotate(new Vector3(0, Input.GetTouch(0).deltaPosition.x * RotationSpeed, 0), Space.World);
            }
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                canRotate = false;
            }
        }

    }

    void CheckEndRotation()
    {

    }
}
