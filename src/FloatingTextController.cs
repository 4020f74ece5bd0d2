/*
 * Spawns pooled floating text over a world position on the game UI canvas. Initialize must run
 * first, because it caches the canvas and loads the prefab that CreateFloatingText spawns. The hit
 * type chooses the shown text, its color and a float passed to the label's animator.
 */
using UnityEngine;
using PathologicalGames;

public class FloatingTextController : MonoBehaviour
{
    static FloatingText popupText;
    static Transform canvas;
    public static void Initialize()
    {
        canvas = GameUI.ins().transform;

        if (!popupText)
            popupText = Resources.Load<FloatingText>("Prefabs/Game/PopUpEffect/PopUpText");
    }

    public static void CreateFloatingText(float value, Transform location, HitType beenHitType = HitType.Normal)
    {
        FloatingText instance = PoolManager.Pools["PopUpText"].Spawn(popupText.transform, canvas).GetComponent<FloatingText>();
        // The world point is turned into screen coordinates by the main camera and used as the UI
        // element's position.
        Vector2 position = Camera.main.WorldToScreenPoint(location.position);
        instance.transform.position = position;
        int hitType = 0;
        Color FontColor = new Color();
        string PopWord = string.Empty;
        switch (beenHitType)
        {
            case HitType.Normal:
                // Normal hits are red with animator value -1 for negative values and green with 1
                // otherwise; the text is the absolute value, so -12 shows as 12.
                if (value < 0)
                {
                    FontColor = new Color32(255, 0, 0, 1);
                    hitType = -1;
                }
                else
                {
                    FontColor = new Color32(32, 170, 55, 1);
                    hitType = 1;
                }

                float tmp = Mathf.Abs(value);
                PopWord = (tmp).ToString();
                break;
            case HitType.Miss:
                FontColor = Color.white;
                hitType = 0;
                PopWord = "Miss";
                break;
            case HitType.CounterAttack:
                FontColor = new Color32(180, 0, 0, 1);
                hitType = -2;
                float tmp1 = Mathf.Abs(value);
                PopWord = (tmp1).ToString();
                break;
            case HitType.Critical:
                FontColor = new Color32(255, 0, 0, 1);
                hitType = -3;
                PopWord = Mathf.Abs(value).ToString();
                break;
            // Any other hit type keeps animator value 0, an empty string and a default color.
            default:
                break;
        }
        // Set Number AniType
        instance.GetComponent<Animator>().SetFloat("Value", hitType);
        instance.SetText(PopWord, FontColor);
    }
}
