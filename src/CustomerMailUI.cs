/*
 * Keeps a message draft and a chosen theme, selected from a row of toggles, across openings of the
 * panel through two static fields. It sends the message through MailProtocol once it is long
 * enough. Close saves the state, OnEnable restores it, and Reset clears it and allows another
 * send.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomerMailUI : MonoBehaviour
{
    public Transform themeContainer;
    public InputField txt_Content;
    public static int themeIndex;

    static public string content = string.Empty;
    /// <summary>
    /// Set on the first accepted Confirm, so further presses send nothing until Reset.
    /// </summary>
    private bool isSubmit;

    private void OnEnable()
    {
        SetTheme();
        txt_Content.text = content;
    }

    public void Close()
    {
        themeIndex = ThemeSwitchIndex();
        content = txt_Content.text;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the first toggle that is on, or 0 when none is.
    /// </summary>
    private int ThemeSwitchIndex()
    {
        int index = 0;
        for (int i = 0; i < themeContainer.childCount; i++)
        {
            if (themeContainer.GetChild(i).GetComponent<Toggle>().isOn)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    private void SetTheme(int? Index = null)
    {
        if (Index == null)
        {
            Index = themeIndex;
        }

        for (int i = 0; i < themeContainer.childCount; i++)
        {
            themeContainer.GetChild(i).GetComponent<Toggle>().isOn = Index.Value == i;
        }
    }

    public void Confirm()
    {
        // Text under 20 characters only raises a warning.
        if (txt_Content.text.Length < 20)
        {
            WarningUI.Ins().BoxWarningMessage(WarningUI.WarningOption.Warn_QuestWordTooLow, WarningUI.ButtonsOption.OkOnly);
            return;
        }

        if (!isSubmit)
        {
            isSubmit = true;
            // The theme is sent 1-based: the first toggle becomes 1.
            MailProtocol.GetIns().contactDeveloper((ThemeSwitchIndex() + 1), txt_Content.text);
        }
    }

    public void Reset()
    {
        isSubmit = false;
        SetTheme(0);
        // Clears only the stored draft; the field keeps its text until the next OnEnable.
        content = string.Empty;
    }

}
