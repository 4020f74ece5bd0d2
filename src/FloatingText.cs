/*
 * A pooled UI label for pop-up numbers: callers set its text and color, and recycling returns it
 * to the "PopUpText" pool.
 */
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;

public class FloatingText : MonoBehaviour
{
    public Animator animator;
    public Text damageText;

    void OnEnable()
    {
    }

    public void SetText(string text, Color color)
    {
        damageText.text = text;
        damageText.color = color;
    }

    public void RecycleFloatingText()
    {
        PathologicalGames.PoolManager.Pools["PopUpText"].Despawn(this.transform);
    }
}
