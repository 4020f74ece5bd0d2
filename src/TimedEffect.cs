using UnityEngine;

/// <summary>
/// Base for effects set up in the Inspector. Timing starts in OnEnable, so the fields must be set
/// before the component is enabled.
/// </summary>
public class TimedEffect : MonoBehaviour
{
    public float duration;
    public float startTime;
    public float repeatTime;

    [HideInInspector]
    public PlayerControl target;

    void OnEnable()
    {
        // target is the PlayerControl on this same object.
        target = transform.GetComponent<PlayerControl>();
        // Decide whether to repeat the effect or not
        if (repeatTime > 0.0f)
        {
            InvokeRepeating("ApplyEffect", startTime, repeatTime);
        }
        else
        {
            Invoke("ApplyEffect", startTime);
        }

        // Stop the effect after a certain time ("duration")
        Invoke("EndEffect", duration);
    }

    protected virtual void ApplyEffect()
    {
    }

    protected virtual void EndEffect()
    {
        // Stop calling this.ApplyEffect()
        CancelInvoke();

        // DELETE THIS COMPONENT
        Destroy(this);
    }
}
