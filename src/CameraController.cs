using UnityEngine;
using DG.Tweening;

public partial class CameraController : MonoBehaviour
{
    public float m_DampTime = 0.2f;							// Approximate time for the camera to refocus.
    public float m_ScreenEdgeBuffer = 4f;           // Space between the top/bottom most target and the screen edge.
    public float m_MinSize = 6.5f;                  // The smallest orthographic size the camera can be.
    public float m_ZoomDeeperSize = 5f;
    public bool isZoomDeeper;
    public int endRotateSpeed = 25;

    private Transform[] m_Targets;
    private Camera m_Camera;
    private float m_ZoomSpeed;

    private float xAngle, yAngle;
    private float xAngTemp, yAngTemp;

    void Awake()
    {
        m_Camera = GetComponentInChildren<Camera>();
    }

    void Start()
    {
        // Starts at a 30° pitch with no yaw, and 30 is also the lowest pitch the touch orbit
        // allows.
        xAngle = 0;
        yAngle = 30;
        transform.rotation = Quaternion.Euler(yAngle,0,0);
    }

    void FixedUpdate()
    {
        if (m_Targets == null || m_Targets.Length == 0)         // If there are no targets...
        {
            return;                         // ... don't bother running the rest of the function.
        }
        // While a NoviceUI instance exists, the camera only follows and never zooms.
        if (NoviceUI.ins() != null)
        {
            Move();
        }
        else
        {
            // Before the end state it follows and zooms. Afterwards it spins about the world Y
            // axis at endRotateSpeed degrees per second.
            if(BattleSetup.ins().GameState < GAMESTATES.GAMESTATE_END)
            {
                Zoom();
                Move();
            }
            else
                transform.Rotate(Vector3.up, Time.deltaTime * endRotateSpeed, Space.World);
        }
    }

    /// <summary>
    /// Touch drag orbits the rig relative to where the touch began. A full screen width of drag
    /// gives 360° of yaw, so half the width adds 180°. A full screen height gives 60° of pitch.
    /// </summary>
    private void EnableRoateCamera()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                //記錄起始觸控位置
                firstpoint = Input.GetTouch(0).position;
                xAngTemp = xAngle;
                yAngTemp = yAngle;
            }
            if (touch.phase == TouchPhase.Moved)
            {
                //記錄移動後位置
                secondpoint = Input.GetTouch(0).position;
                //X座標角度
                xAngle = xAngTemp + (secondpoint.x - firstpoint.x) * 360 / Screen.width;
                //Y座標角度
                yAngle = yAngTemp - (secondpoint.y - firstpoint.y) * 60 / Screen.height;
                // Pitch is kept between 30° and 75°.
                if (yAngle < 30)
                    yAngle = 30;
                else if (yAngle > 75)
                    yAngle = 75;
                transform.rotation = Quaternion.Euler(yAngle, xAngle, 0);

            }
        }

    }

    private void Move()
    {
        // Find the average position of the targets.
        FindAveragePosition();
        // Smoothly transition to that position.
        transform.position = Vector3.SmoothDamp(transform.position, m_DesiredPosition, ref m_MoveVelocity, m_DampTime);
    }

    private void FindAveragePosition()
    {
        Vector3 averagePos = new Vector3();
        int numTargets = 0;

        for (int i = 0; i < m_Targets.Length; i++)
        {
            // If the target isn't active, go on to the next one.
            if (m_Targets[i] == null)
            {
                // A null target stops the scan and keeps the previous desired position.
                return;
            }
            // Inactive targets are skipped and do not count toward the average.
            if (!m_Targets[i].gameObject.activeSelf)
                continue;

            // Add to the average and increment the number of targets in the average.
            averagePos += m_Targets[i].position;
            numTargets++;
        }

        // If there are targets divide the sum of the positions by the number of them to find the average.
        if (numTargets > 0)
            averagePos /= numTargets;

        // Keep the same y value.
        averagePos.y = transform.position.y;
        // The desired position is the average position;
        m_DesiredPosition = averagePos;
    }

    private void Zoom()
    {
        // Find the required size based on the desired position and smoothly transition to that size.
        float requiredSize = FindRequiredSize();
        // Damps the orthographic size over about m_DampTime seconds, the same time the position
        // uses.
        m_Camera.orthographicSize = Mathf.SmoothDamp(m_Camera.orthographicSize, requiredSize, ref m_ZoomSpeed, m_DampTime);
    }

    /// <summary>
    /// Size is half the view height. Sideways distance is divided by aspect to match it: at 16:9 a
    /// target 8 units to the side needs 4.5, before the edge buffer is added.
    /// </summary>
    private float FindRequiredSize()
    {
        // Find the position the camera rig is moving towards in its local space.
        Vector3 desiredLocalPos = transform.InverseTransformPoint(m_DesiredPosition);

        // Start the camera's size calculation at zero.
        float size = 0f;

        // Go through all the targets...
        for (int i = 0; i < m_Targets.Length; i++)
        {
            // In the end state, or on a null target, this returns 0 directly, skipping the buffer
            // and the limits.
            if(BattleSetup.ins() != null && BattleSetup.ins().GameState == GAMESTATES.GAMESTATE_END)
            { 
                return 0;
            }
            // ... and if they aren't active continue on to the next target.
            if (m_Targets[i] == null)
            {
                return 0;
            }
            if (!m_Targets[i].gameObject.activeSelf)
                continue;

            // Otherwise, find the position of the target in the camera's local space.
            Vector3 targetLocalPos = transform.InverseTransformPoint(m_Targets[i].position);

            // Find the position of the target from the desired position of the camera's local space.
            Vector3 desiredPosToTarget = targetLocalPos - desiredLocalPos;

            // Choose the largest out of the current size and the distance of the tank 'up' or 'down' from the camera.
            size = Mathf.Max(size, Mathf.Abs(desiredPosToTarget.y));

            // Choose the largest out of the current size and the calculated size based on the tank being to the left or right of the camera.
            size = Mathf.Max(size, Mathf.Abs(desiredPosToTarget.x) / m_Camera.aspect);
        }

        // Add the edge buffer to the size.
        size += m_ScreenEdgeBuffer;

        // Make sure the camera's size isn't below the minimum.
        if (isZoomDeeper)
            size = Mathf.Min(size, m_ZoomDeeperSize);
        else
            size = Mathf.Max(size, m_MinSize);

        // isZoomDeeper caps the size at m_ZoomDeeperSize in place of the m_MinSize floor.
        return size;
    }


    /// <summary>
    /// Snaps position and size without damping. Targets must be set first.
    /// </summary>
    public void SetStartPositionAndSize()
    {
        // Find the desired position.
        FindAveragePosition();

        // Set the camera's position to the desired position without damping.
        transform.position = m_DesiredPosition;

        // Find and set the required size of the camera.
        m_Camera.orthographicSize = FindRequiredSize();
    }

    /// <summary>
    /// Keeps the caller's array. A null entry halts following and zoom sizing until it is filled.
    /// </summary>
    public void SetTargets(Transform[] targets)
    {
        m_Targets = targets;
    }

    public void SetTargets(GameObject[] objTargets)
    {
        Transform[] targets = new Transform[objTargets.Length];
        for (int i = 0; i < targets.Length; i++)
        {
            targets[i] = objTargets[i].transform;
        }
        m_Targets = targets;
    }

    /// <summary>
    /// Pulls the camera back to z -14, adds 30° of pitch and a 360° turn (540° to finish facing the
    /// other way) over 5 linear seconds, then returns the camera to z -12.
    /// </summary>
    public void RotateAroundStage(bool needRotateHalfCircle = false)
    {
        m_Camera.transform.DOLocalMove(new Vector3(0, -0.2f, -14.0f), 0.5f).OnComplete(() => {
            transform.DOLocalRotate(new Vector3(30, needRotateHalfCircle? 540: 360, 0), 5.0f, RotateMode.LocalAxisAdd)
            .SetEase(Ease.Linear).OnComplete(() =>
            {
                m_Camera.transform.DOLocalMove(new Vector3(0, -0.2f, -12.0f), 0.5f);
            });
        });
    }

    public void CamYRotate(int value)
    {
        // Resets pitch to 30°, the same as Start, with the given yaw.
        transform.rotation = Quaternion.Euler(30, value, 0);
    }
}
