/*
 * On click, restarts the updater according to the warning type last set on WarningUI. For a
 * lost-file warning, it first deletes publish/vc.bytes under the persistent data path.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class UpdateConditionBtn : MonoBehaviour, IPointerClickHandler
{
    public Text tx_Condition;
    public void ConditionMsg(string value)
    {
        tx_Condition.text = value;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log(WarningUI.Ins().warningType);
        if (WarningUI.Ins().warningType == WarningType.Connection)
        {
            WarningUI.Ins().warningType = WarningType.None;
            CheckUpdate.ins().StartUpdater();
        }
        // This runs after the first branch has set the type to None, so one click runs at most one
        // branch.
        if (WarningUI.Ins().warningType == WarningType.FileLost)
        {
            WarningUI.Ins().warningType = WarningType.None;
            File.Delete(Application.persistentDataPath + "/publish/vc.bytes");
            CheckUpdate.ins().StartUpdater();
        }
    }

}
