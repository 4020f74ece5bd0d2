/*
 * Replaces the text of a Text or TMP_Text label with translations when the object starts. The text
 * is split on spaces, each piece is looked up as a key, and the results are joined with no
 * separator and written back.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LocalizationUI : MonoBehaviour
{
    public bool LoadFromRes;
    // Use this for initialization
    void Start()
    {
        string[] ss = new string[0];
        if (gameObject.GetComponent<Text>() != null)
        {
            ss = gameObject.GetComponent<Text>().text.Split(' ');
        }
        else if (gameObject.GetComponent<TMP_Text>() != null)
        {
            ss = gameObject.GetComponent<TMP_Text>().text.Split(' ');
        }
        string strs = string.Empty;
        // Labels flagged LoadFromRes, or shown while CheckUpdate reports a pending update, read
        // the resource table; only the game table path applies colour markers.
        if (LoadFromRes || CheckUpdate.ins().needUpdate)
        {
            for (int i = 0; i < ss.Length; i++)
            {
                strs += Localization.ins().Get_ResText(ss[i]);
            }
        }
        else
        {
            for (int i = 0; i < ss.Length; i++)
            {
                strs += Localization.ins().Get_Text(ss[i]);
            }
        }
        if (gameObject.GetComponent<Text>() != null)
        {
            gameObject.GetComponent<Text>().text = strs;
        }
        else if (gameObject.GetComponent<TMP_Text>() != null)
        {
            gameObject.GetComponent<TMP_Text>().text = strs;
        }
    }
}
