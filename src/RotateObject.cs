/*
 * Spins the object around its own up axis with physics torque driven by touch. Update watches the
 * first touch: it stores where the touch began, turns rotation on when the touch moves and off
 * when it ends. While rotation is on, FixedUpdate adds torque from the horizontal viewport offset
 * between the mouse position and that start point, damped by turnDrag.
 */
using UnityEngine;

public partial class RotateObject : MonoBehaviour
{
    public float turnSpeed = 30.0f; // 旋轉速度
    public float turnDrag = 5.0f; // 慣性
    public bool touchObject;
    bool isRotating; // 正在旋轉
    Rigidbody rigid;
    // Use this for initialization
    void Start()
    {
        rigid = gameObject.AddComponent<Rigidbody>();
        rigid.useGravity = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount > 0)
        {
            print("!");
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                mouseOrigin = Input.GetTouch(0).position;
            }
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                isRotating = true;
            }
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                isRotating = false;
            }
        }
    }
    void TouchScreenRotate()
    {
        mouseOrigin = Input.mousePosition;
        isRotating = true;
    }
    /// <summary>
    /// Sets the same start state as a touch, but only when a ray within 100 units hits this
    /// object's own collider.
    /// </summary>
    void TouchObjectRotate()
    {
        RaycastHit hitObj;
        Ray ray2 = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray2, out hitObj, 100))
        {
            print("2" + "," + hitObj.collider.transform.name);
            if (hitObj.collider.transform == transform)
            {
                print("3");
                mouseOrigin = Input.mousePosition;
                isRotating = true;
            }
        }
    }
    void FixedUpdate()
    {
        // 旋轉驅動
        if (isRotating)
        {
            // The offset is in viewport units, so with turnSpeed 30 a pointer half a screen width
            // to the right adds 15 to the spin about up every physics step.
            Vector3 velocity = Camera.main.ScreenToViewportPoint(Input.mousePosition - mouseOrigin);
            rigid.angularDrag = turnDrag;
            rigid.AddTorque(velocity.x * turnSpeed * transform.up, ForceMode.VelocityChange);
        }
    }
}
