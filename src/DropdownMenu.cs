using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A drop-down list of option buttons (the equipment screen's sorting and filter menus). The
/// buttons' own click events carry the choice to the screen; picking one also closes the list.
/// </summary>
public class DropdownMenu : MonoBehaviour
{
    /// <summary>
    /// Which menu of the screen this is, as the screen counts them.
    /// </summary>
    public int Number;
    public GameObject panel_Options;
    public Button[] buttons = new Button[0];

    bool isOpen = false;

    void Awake()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].onClick.AddListener(() => OnClick(null, false));
        }
        panel_Options.SetActive(isOpen);
    }

    /// <summary>
    /// Shows one button per localisation key, labelled with its text, and hides the rest.
    /// </summary>
    public void ResetButton(string[] localisationKeys)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            bool used = i < localisationKeys.Length;
            buttons[i].gameObject.SetActive(used);
            if (used)
            {
                Text label = buttons[i].GetComponentInChildren<Text>(true);
                if (label != null) label.text = Localization.ins().Get_Text(localisationKeys[i]);
            }
        }
    }

    /// <summary>
    /// Opens the list when closed, closes it when open.
    /// </summary>
    public void OnClick()
    {
        OnClick(null, !isOpen);
    }

    public void OnClick(GameObject sender, bool open)
    {
        isOpen = open;
        panel_Options.SetActive(open);
    }
}
