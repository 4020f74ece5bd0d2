/*
 * Drives an enemy speech bubble. While idle, it animates a cycling ellipsis. On ShowDialogurRandom
 * it grows the panel, plays a random voice line with its text, holds it, then shrinks back and
 * resumes the ellipsis. The isQuicklyClose flag and the coro_Display handle coordinate the two
 * coroutines, so a repeat call can cut a line short or restart it. Listeners on OnTalk are told
 * each time a line begins.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class EnemyDialogUI : MonoBehaviour 
{
    public delegate void OnTalkHandler();
    public event OnTalkHandler OnTalk;

    public Animator anim;
    [HideInInspector] public RotateObjectBYUI panel_Rotate;
    public Text txt_Dialog;

    private Coroutine coro_Display;

    public Vector2 sizeStart = new Vector2(101f, 70f); 
    public Vector2 sizeEnd = new Vector2(570f, 200f);   
    public float resizeDuration = 1f;   
    public float displayTime = 2f;      
    public float dotSpeed = 0.75f;      
    private bool isQuicklyClose;
    private string previousVoiceKey;

    private byte index;

    void OnEnable()
    {
        index = 0;
        isQuicklyClose = false;
        StartCoroutine(HaveSomething2Say());
        gameObject.GetComponent<RectTransform>().sizeDelta = sizeStart;
    }

    void OnDisable()
    {
        StopAllCoroutines();
        coro_Display = null;
    }

    private IEnumerator HaveSomething2Say()
    {
        byte Num = 0;

        while (true)
        {
            // Num cycles 1, 2, 3, so the text goes ".", ". .", ". . ." and then starts over.
            Num = (byte)((Num % 3) + 1);
            if (Num == 1) txt_Dialog.text = string.Empty;
            txt_Dialog.text += (Num == 1 ? string.Empty : " ") + ".";
            yield return new WaitForSeconds(dotSpeed);
        }
    }

    public void ShowDialogurRandom()
    {
        if (isQuicklyClose && coro_Display != null)
        {
            isQuicklyClose = false;
            StopAllCoroutines();
            coro_Display = StartCoroutine(DialogurDisplay());
        }
        else if (!(isQuicklyClose = (coro_Display != null)))
        {
            StopAllCoroutines();
            coro_Display = StartCoroutine(DialogurDisplay());
        }
    }

    private IEnumerator DialogurDisplay()
    {
        bool isDisplay = false;

        anim.SetBool("isSpeak", true);

        if (OnTalk != null)
        {
            try
            {
                OnTalk();
            }
            catch (System.Exception exp) { Debug.LogError(exp); };
        }

        string voiceKey = string.Empty;
        // Up to five draws try to avoid repeating the last key; if every draw matches it, the
        // repeat is kept.
        for (int i = 0; i < 5; i++)
        {
            voiceKey = EffectManager.ins().GetActorVoiceKey(panel_Rotate.enemyID, 2);
            if (voiceKey != previousVoiceKey) break;
        }
        previousVoiceKey = voiceKey;

        AudioClip clip = EffectManager.ins().GetActorVoice(voiceKey);
        if (clip != null) OptionSetting.ins().setAudio.PlayActorSpeak(clip);

        string content = EffectManager.ins().GetActorVoiceContent(voiceKey);
        if (content == null) content = string.Empty;

        txt_Dialog.text = string.Empty;

        float timer = 0f;

        while (!isQuicklyClose)
        {
            timer += Time.deltaTime;
            if (timer > resizeDuration)
                timer = resizeDuration;

            // Lerps from the current size with t = timer/resizeDuration, so t reaches 1 and the
            // size lands exactly on sizeEnd.
            gameObject.GetComponent<RectTransform>().sizeDelta = Vector2.Lerp(gameObject.GetComponent<RectTransform>().sizeDelta, sizeEnd, timer / resizeDuration);

            if (!isDisplay)
            {
                if (timer / resizeDuration > 0.5f)
                {
                    isDisplay = true;
                    txt_Dialog.text = content;
                }
            }

            if (timer >= resizeDuration)
                break;

            yield return null;
        }

        // Hold time for 50 characters of text is 2 + 0.04 × 50 = 4 seconds. With a 3 s clip and
        // resizeDuration 1, it becomes 3 - 0.8 = 2.2 s instead.
        timer = displayTime + 0.04f * content.Length;
        if (clip != null)
            timer = clip.length - resizeDuration * 4f / 5f;

        while (!isQuicklyClose)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
                break;

            yield return null;
        }

        txt_Dialog.text = string.Empty;

        // Marks the line as closing, so a call made during the shrink restarts the line rather
        // than cutting it.
        isQuicklyClose = true;

        timer = 0f;

        while (true)
        {
            timer += Time.deltaTime;
            if (timer > resizeDuration)
                timer = resizeDuration;

            gameObject.GetComponent<RectTransform>().sizeDelta = Vector2.Lerp(gameObject.GetComponent<RectTransform>().sizeDelta, sizeStart, timer / resizeDuration);

            if (timer >= resizeDuration)
                break;

            yield return null;
        }

        coro_Display = null;
        StartCoroutine(HaveSomething2Say());
        anim.SetBool("isSpeak", false);
    }
}
