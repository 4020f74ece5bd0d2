/*
 * Scrolls the inventory content so that the slot selected in the tooltip comes into view.
 * SlotSelect works out the selected slot's row, assuming three slots per row, and starts focusing
 * only when that row lies outside the current scroll position. FixedUpdate then eases the content
 * toward the nearer of that row or the previous one until it arrives or about one second passes.
 * While focusing, DeactivateTooltip does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotFocus : MonoBehaviour
{
    //移動至指定格子
    [HideInInspector]public InventorySys.Inventory invSys;
    public InventorySys.Tooltip tooltip;
    /// <summary>
    /// Height of one row of slots. Row r sits at content y = 220 * r, so slot index 7 is in row 2
    /// at y 440.
    /// </summary>
    private const float RowHeight = 220f;
    public ScrollRect scroll;
    bool TF_Focus = false;
    int? SlotIndex = null;
    private float Progress;
    public float FocusSpeed = 8f;
    private Vector3 Position{get{return transform.GetComponent<RectTransform>().anchoredPosition3D;}}
    // Start is called before the first frame update
    void Start()
    {
        invSys = MenuUI.ins().panel_Equip.mainInv;
    }

    void FixedUpdate()
    {
        if (TF_Focus == true)
        {
            if (SlotIndex != null)
            {
                int Row = (int)SlotIndex / 3;
                if (Mathf.Abs(Position.y - RowHeight * Row) < 5f){NotFocus();return;}
                //以較近的距離為準
                Row = NearRow(Row, Row - 1);
                Vector3 top = Position;
                Vector3 end = top;
                end.y = RowHeight * Row;
                // Each step moves FocusSpeed * deltaTime of the remaining distance, so the motion
                // slows as it nears the target.
                transform.GetComponent<RectTransform>().anchoredPosition3D = Vector3.Lerp(top, end,FocusSpeed * Time.deltaTime);
                // Stops after about one second of accumulated time, even if the target was not
                // reached.
                Progress += 1f * Time.deltaTime;
                if (Progress > 1f) NotFocus();
            }

            }
        
    }
    private void NotFocus()
    {
        scroll.velocity = Vector2.zero;
        TF_Focus = false;
        SlotIndex = null;
    }
    public void SlotSelect()
    {
        SlotIndex = invSys.SlotIndex(tooltip.slot);
        if(SlotIndex != null)
        {
            int Row = (int)SlotIndex / 3;
            TF_Focus = false;
            //非起始行且捲超過
            if (Row > 0) TF_Focus = Position.y < RowHeight * (Row - 1);
            //非最末行且捲不到
            if (Row < invSys.SlotActiveCount()) TF_Focus = TF_Focus || Position.y > RowHeight * Row;
            // When the row is already visible, no focusing starts.
            if (TF_Focus == false) SlotIndex = null;
            if (SlotIndex != null) Progress = 0;
        }
    }
    int NearRow(int Row, int NextRow)
    {
        if (Mathf.Abs(RowHeight * Row - Position.y) < Mathf.Abs(RowHeight * NextRow - Position.y))
            return Row;
        else 
            return NextRow;
    }
    /// <summary>
    /// Ignores close requests while scrolling is still under way.
    /// </summary>
    public void DeactivateTooltip()
    {
        if (!TF_Focus)
        {
            tooltip.DeactivateTooltip();
        }
    }
}
