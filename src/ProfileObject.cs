/*
 * Profile slot that takes pointer clicks and is initialized by ProfileUI with its index and
 * selected state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ProfileObject : MonoBehaviour,IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        
    }
    public void Init(int spriteNo, bool isSelect = false)
    {
       
    }

}
