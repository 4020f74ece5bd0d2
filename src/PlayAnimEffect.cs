/*
 * Fires an Animator trigger on demand, either once or every loopInterval seconds. Each time, it
 * restarts a set of particle objects by switching them off and back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayAnimEffect : MonoBehaviour
{
    public Animator actorAnim;
    public List<GameObject> particles;

    public bool loop;
    public string animName;
    public float loopInterval = 1;

    private void Start()
    {
        for (int i = 0; i < particles.Count; i ++)
        {
            particles[i].SetActive(false);
        }
    }

    public void PlayAnim()
    {
        // Stopping earlier coroutines keeps repeated calls from running several loops at once.
        StopAllCoroutines();
        if (!loop)
            TriggerAnim();
        else
            StartCoroutine(PlayLoop());
    }

    private IEnumerator PlayLoop()
    {
        TriggerAnim();
        yield return new WaitForSeconds(loopInterval);
        // Each pass starts the next one, so the loop runs until StopAllCoroutines is called or the
        // GameObject is deactivated.
        StartCoroutine(PlayLoop());
    }

    private void TriggerAnim()
    {
        for (int i = 0; i < particles.Count; i++)
        {
            particles[i].SetActive(false);
        }

        actorAnim.SetTrigger(animName);

        for (int i = 0; i < particles.Count; i++)
        {
            particles[i].SetActive(true);
        }
    }
}
