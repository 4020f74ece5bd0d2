/*
 * Holds an item's icon image, amount text and new-item flag.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SimpleItem : MonoBehaviour {

    public Image img_Icon;
    public Text txt_Amount;
    public bool isNewItem;
}
