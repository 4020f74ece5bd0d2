using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The reward card that flies in and grows during the chest reveal (moved by UIOpenChest).
/// </summary>
public class UpdateItem : MonoBehaviour
{
    public Image img_Slot;
    public Text tx_getAmount;
    public Slider slider_LvExp;
}
