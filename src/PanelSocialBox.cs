/*
 * Confirmation box that, on the buddy tab, deletes the linked friend and hides itself; on other
 * tabs Confirm does nothing.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PanelSocialBox : MonoBehaviour {

	[HideInInspector]
	public SocialUI.SocialTab type;

    [HideInInspector]
    public FriendObject friendObject;

	public Text tx_Msg;

    public GameObject btn_Cancel;

	public void Confirm()
	{
		if(type == SocialUI.SocialTab.buddy)
		{
			friendObject.DeleteFriend();
			gameObject.SetActive(false);
		}
	}
}
