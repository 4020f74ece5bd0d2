/*
 * Single shared helper that shows or hides a CanvasGroup by setting alpha to 1 or 0, and sets
 * raycast blocking to the given flag.
 */
using UnityEngine;

public class UICanvasGSwitch{

    private static UICanvasGSwitch pIns = new UICanvasGSwitch();
    public static UICanvasGSwitch ins() { return pIns; }

    public void SwitchOn(CanvasGroup canvasG, bool blockRay)
    {
        canvasG.alpha = 1f;
        canvasG.blocksRaycasts = blockRay;
    }
    public void SwitchOff(CanvasGroup canvasG, bool blockRay)
    {
        canvasG.alpha = 0f;
        canvasG.blocksRaycasts = blockRay;
    }
}
