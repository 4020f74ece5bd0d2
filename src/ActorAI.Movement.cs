using UnityEngine;

/// <summary>
/// The enemy's legs: it turns toward its target and walks to the Destination its decisions pick.
/// PlayerMovement runs this each physics step while the fighter may move.
/// </summary>
public partial class ActorAI
{
    /// <summary>
    /// Where the last decision sends this fighter; set by FixedUpdate at each judgment.
    /// </summary>
    public Vector3 Destination;

    /// <summary>
    /// A dazed enemy stands still. Otherwise it turns toward the target at the movement's
    /// enemyRotateSpeed (degrees a second) and walks toward Destination at its moveForce, both
    /// slowed while a rotate or move event runs (ParameterValue). During a rotate event it looks
    /// ToleranceAngle to either side of the target, during a move event it also steps sideways;
    /// the side changes with each second of the event's timer.
    /// </summary>
    public void MoveToDestination()
    {
        PlayerMovement movement = playerControl.movement;
        if (IsDaze())
        {
            moveSpeed = 0f;
            movement.MoveAnimating(false);
            return;
        }

        float span = TowardTargetSpan();
        if (EventTrigger["rotate"].Continue())
            span += ToleranceAngle * Mathf.Sign(Mathf.Sin(eventRotateTimer * Mathf.PI));
        float maxTurn = movement.enemyRotateSpeed * ParameterValue("rotate") * Time.deltaTime;
        // Angles count counter-clockwise, the yaw clockwise.
        transform.rotation = Quaternion.Euler(0f, transform.eulerAngles.y - Mathf.Clamp(span, -maxTurn, maxTurn), 0f);

        moveSpeed = movement.moveForce * ParameterValue("move");
        Vector3 way = Destination - transform.position;
        way.y = 0f;
        if (way.magnitude <= ToleranceDistance)
            way = Vector3.zero;
        if (EventTrigger["move"].Continue())
            way = way.normalized + transform.right * Mathf.Sign(Mathf.Sin(eventMoveTimer * Mathf.PI));

        if (way == Vector3.zero)
        {
            movement.MoveAnimating(false);
            return;
        }
        Vector3 step = way.normalized * moveSpeed * Time.deltaTime;
        if (!EventTrigger["move"].Continue() && step.magnitude > way.magnitude)
            step = way;
        playerControl.rigid.MovePosition(transform.position + step);
        movement.MoveAnimating(true);
    }
}
