/*
 * Shows a marquee panel that scrolls a prompt a set number of times and then hides itself. Either
 * Init overload resets the run counter and the repeat target, sets the text and speed, and opens
 * the panel. The overload without a colour blinks, and the other turns blinking off and sets a
 * fixed font colour. The marquee's completion event, subscribed in Start, counts finished runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class BroadcastUI : MonoBehaviour
{
    #region 變數參數 Parameter
    public GameObject panel_Marquee;
    public MarqueeUI marquee;

    private int counter;
    private int repeat;
    #endregion
    void Start()
    {
        marquee.OnComplete += new MarqueeUI.handlerOnComplete(OnRunComplete);
    }
    public void Init(string Prompt, int Repeat, float Speed=1.5f)
    {
        counter = 0;
        repeat  = Repeat;
        marquee.SetText(Prompt);
        marquee.isBlinking = true;
        marquee.MoveSpeed = Speed;
        
        panel_Marquee.SetActive(true);
    }
    public void Init(string Prompt, int Repeat, Color FontColor, float Speed = 1.5f)
    {
        counter = 0;
        repeat  = Repeat;
        marquee.SetText(Prompt);
        marquee.isBlinking = false;
        marquee.RGB.SetColor(FontColor);
        marquee.MoveSpeed = Speed;
        
        panel_Marquee.SetActive(true);
    }
    private void OnRunComplete()
    {
        counter++;

        // With Repeat 3 the panel closes on the third completion; a Repeat of 0 or less closes it
        // on the first.
        if (counter >= repeat)
        {
            panel_Marquee.SetActive(false);
        }
    }
}
