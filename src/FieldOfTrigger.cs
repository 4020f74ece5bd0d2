using UnityEngine;

/// <summary>
/// The trigger field of a B skill, on the fighter the skill is aimed at ("View Visualisation"): a
/// sector viewAngle wide and viewRadius long (the skill's round_angle and effective_range), turned
/// attack_direction degrees from that fighter's facing, or from the arena's forward when the
/// skill has fixed_direction. When the caster (SetPlayerControl) steps inside while it can fight,
/// the field closes and the caster's PlayerSkill.DoActiveSkill fires the skill. pivot marks the
/// middle of the field, where the enemy AI heads.
/// </summary>
public class FieldOfTrigger : MonoBehaviour
{
    public float viewRadius;
    public float viewAngle;
    public Transform pivot;
    public bool hidden;

    private PlayerControl playerControl;
    private InventorySys.SkillItem skill;
    private int direction;
    private bool fixedDirection;
    private int reverseAngle;

    public void SetPlayerControl(PlayerControl playerControl)
    {
        this.playerControl = playerControl;
    }

    /// <summary>
    /// Shows the field of this skill; with hide it works unseen.
    /// </summary>
    public void Init(InventorySys.SkillItem skill, bool hide)
    {
        this.skill = skill;
        viewAngle = skill.angle;
        viewRadius = skill.radius;
        direction = skill.direction;
        fixedDirection = skill.fixed_direction != 0;
        hidden = hide;
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            r.enabled = !hide;
        enabled = true;
        Place();
    }

    /// <summary>
    /// Closes the field.
    /// </summary>
    public void Reset()
    {
        skill = null;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Turns a fixed-direction field for a player who sees the arena from the other side.
    /// </summary>
    public void ReverseField(int deg)
    {
        reverseAngle = deg;
        if (skill != null)
            Place();
    }

    void LateUpdate()
    {
        if (skill == null)
            return;
        Place();
        if (playerControl == null || !playerControl.skill.enabled || !Inside(playerControl.transform.position))
            return;

        InventorySys.SkillItem cast = skill;
        Reset();
        playerControl.skill.DoActiveSkill(cast);
    }

    void Place()
    {
        Transform owner = transform.parent;
        float yaw = fixedDirection ? direction + reverseAngle : owner.eulerAngles.y + direction;
        transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        pivot.position = owner.position + transform.forward * viewRadius / 2f;
    }

    bool Inside(Vector3 point)
    {
        Vector3 toPoint = point - transform.position;
        toPoint.y = 0f;
        return toPoint.magnitude <= viewRadius && Vector3.Angle(transform.forward, toPoint) <= viewAngle / 2f;
    }
}
