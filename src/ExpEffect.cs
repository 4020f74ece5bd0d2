/*
 * Moves a particle effect in a straight line from a recorded start transform to a target transform
 * over `duration` seconds. It then asks the actor panel to show the experience gain, waits four
 * seconds and deactivates itself. SetInitPosition must run before StartEffect, and each
 * StartEffect call restarts the flight from the start.
 */
using System.Collections;
using UnityEngine;

public class ExpEffect : MonoBehaviour
{
    public Transform ExpMoveTo;
    public float duration;
    private Transform InitPos;
    WaitForSeconds expEffectWFS = new WaitForSeconds(4);

    public void SetInitPosition(Transform pos)
    {
        InitPos = pos;
    }

    public void StartEffect()
    {
        StopAllCoroutines();
        // The start point is read once here as a Vector3 copy, so later motion of InitPos does not
        // bend the path.
        StartCoroutine(Execute(InitPos.position));
    }

    IEnumerator Execute(Vector3 initPos)
    {
        float progress = 0;
        GetComponent<ParticleSystem>().Simulate(0, true, true);
        GetComponent<ParticleSystem>().Play();

        while (progress < duration)
        {
            progress += Time.deltaTime;
            // Clamping makes the final frame use a fraction of exactly 1, so the effect ends on
            // the target.
            if (progress > duration)
            {
                progress = duration;
            }
            transform.position = Vector3.Lerp(initPos, ExpMoveTo.position, progress / duration);

            yield return null;
        }
        MenuUI.ins().panel_Actor.CharExpAddDisplay();
        yield return expEffectWFS;
        gameObject.SetActive(false);
    }
}
