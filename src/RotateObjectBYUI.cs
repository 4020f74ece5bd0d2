/*
 * Rotates a target around the world Y axis while a pointer is held on this UI element, at
 * rotationSpeed degrees per pixel of the first touch's horizontal movement. When a dialog panel is
 * linked, Awake registers this component on the panel. Each enable shows the panel only if the
 * enemy table has a row for the selected politician with status "2", and then asks the panel for a
 * random dialog line.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
public class RotateObjectBYUI : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public Transform actor;
    public Transform target;
    public int rotationSpeed;
    public bool canRotate;
    public EnemyDialogUI panel_Dialog;
    public string racialID;
    public string enemyID;
    public float defaultYRot = 168.7f;

    private void Awake()
    {
        if(panel_Dialog!=null)
            panel_Dialog.panel_Rotate = this;
    }

    private void OnEnable()
    {
        if (panel_Dialog != null)
        {
            panel_Dialog.gameObject.SetActive(false);
            //目前一位政治家只對應到各自一個agent
            var _dataCleared = TableManager.ins().get_EnemySE_All().Where(t => string.Equals(t["enemy_id"], PlayerManager.ins().selectPoliticianID.ToString())
                            && string.Equals(t["status"], "2")).GroupBy(t => t["enemy_id"]).Count();
            panel_Dialog.gameObject.SetActive(_dataCleared > 0);
            // Calls the click handler with no event data just to show a line when the panel is
            // visible.
            OnPointerClick(null);
        }
    }

    private void OnDisable()
    {
        enemyID = null;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        canRotate = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        canRotate = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (panel_Dialog != null && panel_Dialog.gameObject.activeSelf)
        {
            panel_Dialog.ShowDialogurRandom();
        }
    }

    void Update()
    {
        if (canRotate)
            target.Rotate(new Vector3(0, Input.GetTouch(0).deltaPosition.x * rotationSpeed, 0), Space.World);
    }

    public void ResetRot()
    {
        // Resets to an absolute world rotation, so any earlier X or Z tilt on the target is
        // cleared as well.
        target.rotation = Quaternion.Euler(0, defaultYRot, 0);
    }
}
