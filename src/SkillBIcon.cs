/*
 * Toggles a skill icon between a 90×90 highlighted size and a 60×60 default through its
 * LayoutElement's preferred size.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillBIcon : MonoBehaviour {
    public Image icon;
    public LayoutElement layout;

    public void LightUp()
    {
        layout.preferredHeight = 90;
        layout.preferredWidth = 90;
    }

    public void Reset()
    {
        layout.preferredHeight = 60;
        layout.preferredWidth = 60;
    }
}
