/*
 * Moves a tutorial target through the Position list each time the player touches it. After the
 * last point it hides itself, advances the tutorial and turns off the player's movement.
 */
using UnityEngine;

public partial class NoviceArrow : MonoBehaviour
{
    private byte steps;

    public byte Steps { get { return steps; } }

    public void Init()
    {
        steps = 0;
        transform.localPosition = Position[steps];
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            steps++;
            OptionSetting.ins().setAudio.PlayMenuSFX(2);
            if (steps < Position.Length)
                transform.localPosition = Position[steps];
            else
            {
                gameObject.SetActive(false);
                NoviceUI.ins().OnGlobalClick();
                NoviceUI.ins().panel_Fight.SetMoveEnabled(0, false);
            }
        }
    }
}
