/*
 * Keeps a camera rig centred over a set of target transforms and sizes its child orthographic
 * camera so every active target fits, easing both position and size toward their goals in
 * FixedUpdate. Targets arrive through SetTargets, and until then Update and FixedUpdate do
 * nothing. While SkillTestManager reports the game has not started, a one-finger drag orbits the
 * rig. FindAveragePosition writes m_DesiredPosition, which both Move and FindRequiredSize read.
 * SetStartPositionAndSize snaps both values at once without smoothing.
 */
using UnityEngine;

public partial class CameraSemiController : MonoBehaviour
{
    public float m_DampTime = 0.2f;
    public float m_ScreenEdgeBuffer = 4f;
    public float m_MinSize = 6.5f;
    public float m_ZoomDeeperSize = 5f;
    private Transform[] m_Targets;
    private Camera m_Camera;
    private float m_ZoomSpeed;
    public bool isZoomDeeper;
    float xAngle;
    float yAngle;
    float xAngTemp;
    float yAngTemp;

    private void Awake()
    {
        m_Camera = GetComponentInChildren<Camera>();
    }

    void Start()
    {
        xAngle = 0;
        // The starting pitch of 30 is also the lowest pitch the drag clamp allows.
        yAngle = 30;
        transform.rotation = Quaternion.Euler(yAngle, 0, 0);
    }

    private void Update()
    {
        if (m_Targets != null && m_Targets.Length > 0)
        {
            if (!SkillTestManager.ins().gameStart)
                EnableRoateCamera();
        }
    }

    private void FixedUpdate()
    {
        if (m_Targets != null && m_Targets.Length > 0)
        {
            // Zoom runs before Move, so the required size is measured against the desired position
            // left by the previous step.
            Zoom();
            Move();
        }
    }

    void EnableRoateCamera()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                firstpoint = Input.GetTouch(0).position;
                xAngTemp = xAngle;
                yAngTemp = yAngle;
            }
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                secondpoint = Input.GetTouch(0).position;
                // A drag across the full screen width adds 360 degrees of yaw, and a drag across
                // the full height changes pitch by 60 degrees; dragging up lowers the pitch. For
                // example, 540 px on a 1080-wide screen adds 180 degrees.
                xAngle = xAngTemp + (secondpoint.x - firstpoint.x) * 360 / Screen.width;
                yAngle = yAngTemp - (secondpoint.y - firstpoint.y) * 60 / Screen.height;
                // Pitch is held between 30 and 75 degrees.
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
        FindAveragePosition();
        transform.position = Vector3.SmoothDamp(transform.position, m_DesiredPosition, ref m_MoveVelocity, m_DampTime);
    }

    private void FindAveragePosition()
    {
        Vector3 averagePos = new Vector3();
        int numTargets = 0;
        for (int i = 0; i < m_Targets.Length; i++)
        {
            // A null entry stops the averaging, so m_DesiredPosition keeps its previous value.
            if (m_Targets[i] == null)
                return;

            if (!m_Targets[i].gameObject.activeSelf)
                continue;

            averagePos += m_Targets[i].position;
            numTargets++;
        }

        // With no active targets the sum stays zero, so the desired x and z become the origin.
        if (numTargets > 0)
            averagePos /= numTargets;

        // The rig keeps its own height and only follows targets horizontally.
        averagePos.y = transform.position.y;
        m_DesiredPosition = averagePos;
    }

    private void Zoom()
    {
        float requiredSize = FindRequiredSize();
        m_Camera.orthographicSize = Mathf.SmoothDamp(m_Camera.orthographicSize, requiredSize, ref m_ZoomSpeed, m_DampTime);
    }

    private float FindRequiredSize()
    {
        // Offsets are taken in the rig's local space, so x and y match the camera's horizontal and
        // vertical axes.
        Vector3 desiredLocalPos = transform.InverseTransformPoint(m_DesiredPosition);
        float size = 0f;
        for (int i = 0; i < m_Targets.Length; i++)
        {
            // Once the game has started this returns 0 before the buffer and clamps are applied,
            // and Zoom eases toward that value.
            if (SkillTestManager.ins().gameStart)
                return 0f;

            if (m_Targets[i] == null)
                return 0f;

            if (!m_Targets[i].gameObject.activeSelf)
                continue;

            Vector3 targetLocalPos = transform.InverseTransformPoint(m_Targets[i].position);
            Vector3 desiredPosToTarget = targetLocalPos - desiredLocalPos;
            size = Mathf.Max(size, Mathf.Abs(desiredPosToTarget.y));
            // A horizontal offset is divided by the aspect ratio to turn it into a vertical
            // half-size. For example, 8 units sideways at aspect 2 needs a size of 4.
            size = Mathf.Max(size, Mathf.Abs(desiredPosToTarget.x) / m_Camera.aspect);
        }
        size += m_ScreenEdgeBuffer;
        // Zoom-deeper mode caps the size from above, while normal mode sets a floor. With
        // defaults, an offset of 3 plus the buffer of 4 gives 7, which becomes 5 in zoom-deeper
        // mode and stays 7 otherwise.
        if (isZoomDeeper)
            size = Mathf.Min(size, m_ZoomDeeperSize);
        else
            size = Mathf.Max(size, m_MinSize);
        return size;
    }

    public void SetStartPositionAndSize()
    {
        // This has to run first because FindRequiredSize reads m_DesiredPosition.
        FindAveragePosition();
        transform.position = m_DesiredPosition;
        m_Camera.orthographicSize = FindRequiredSize();
    }

    public void SetTargets(Transform[] targets)
    {
        m_Targets = targets;
    }
}
