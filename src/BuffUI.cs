/*
 * Shows a buff icon on a pooled UI object and schedules its despawn after the buff's remaining
 * time.
 */
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

public class BuffUI : MonoBehaviour
{
    public Image img_Buff;

    public PopUpBuffUI popUpBuffUI;

    public void Init(Sprite buffIcon, float remainTime,bool local, PopUpBuffUI popUpBuffUI = null)
    {
        this.popUpBuffUI = popUpBuffUI;
        img_Buff.sprite = buffIcon;
        // remainTime is the despawn delay, so the icon disappears when the buff ends.
        if (local)
        {
            PoolManager.Pools["LocalBuffUI"].Despawn(transform, remainTime);
        }
        else
        {
            PoolManager.Pools["TargetBuffUI"].Despawn(transform, remainTime);
        }
    }
}
