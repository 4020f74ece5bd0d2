using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The ranked competition's message window: a title and a text, closed by its button.
/// </summary>
public class TraditionalDialogueUI : MonoBehaviour
{
    public Text txt_Title;
    public Text txt_Content;

    public void Show(string title, string content)
    {
        txt_Title.text = title;
        txt_Content.text = content;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
