/*
 * Draws test buttons with the immediate-mode GUI; one asks the current Android activity for an
 * invite code, another shares text through ShareToApp. Two string handlers log a returned friend
 * ID or an error message.
 */
using UnityEngine;

public class TestDialog : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("???");

    }

    void OnGUI()
    {
        // Buttons are 200x100 pixels stacked at y 0, 110 and 220, leaving 10-pixel gaps.
        Rect rect1 = new Rect(0f, 0f, 200f, 100f);
        if (GUI.Button(rect1, "呼叫 Android"))
        {
        }

        Rect rect2 = new Rect(0f, 110f, 200f, 100f);
        if (GUI.Button(rect2, "Get Code"))
        {
            AskInviteCode();
        }

        Rect rect3 = new Rect(0f, 220f, 200f, 100f);
        if (GUI.Button(rect3, "Share"))
        {
            ShareToApp share = new ShareToApp();
            share.ShareText("name", string.Empty);
        }
    }



    public void AskInviteCode()
    {


        UnityEngine.Debug.Log("---start AskInviteCode---");
        //=============Android==============
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // UnityPlayer's static currentActivity field holds the running Android activity, on which
        // AskFriendID is then invoked.
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("AskFriendID");
        UnityEngine.Debug.Log("---get AskInviteCode---");
        //=================Android END========================            

    }

    public void GetFriendID(string fID)
    {
        if (fID != null && fID != string.Empty)
        {
            Debug.Log("fID = " + fID);
        }
        else
        {
            Debug.Log("fID = null");
        }
    }

    private void FriendIDError(string e)
    {
        Debug.Log("e = " + e);
    }
}
