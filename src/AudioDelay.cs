/*
 * Each time the component is enabled, this stops the AudioSource and then plays it once after each
 * entry of delayTime. In multiClips mode it first switches to clips[i] before the i-th play, so
 * clips needs at least as many entries as delayTime or the index throws.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioDelay : MonoBehaviour
{
    public AudioSource source;
    [Header("Multiclips (should be the same size as DelayTime)")]
    public bool multiClips;
    public List<float> delayTime = new List<float>();
    public List<AudioClip> clips = new List<AudioClip>();

    private void OnEnable()
    {
        source.Stop();
        if (!multiClips)
            StartCoroutine(PlayClipDelayed());
        else
            StartCoroutine(PlayClipsDelayed());
    }

    private IEnumerator PlayClipDelayed()
    {
        for (int i = 0; i < delayTime.Count; i++)
        {
            // Each wait starts when the previous play happens, not when the component was enabled.
            // Delays {1, 2} play at 1 s and 3 s.
            yield return new WaitForSeconds(delayTime[i]);
            source.Play();
        }
    }

    private IEnumerator PlayClipsDelayed()
    {
        for (int i = 0; i < delayTime.Count; i++)
        {
            yield return new WaitForSeconds(delayTime[i]);
            source.clip = clips[i];
            source.Play();
        }
    }
}
