/*
 * Opens the Android share sheet with a fixed subject and an invitation text holding the sender's
 * name and a link. It can also hook success and cancel handlers onto GJCNativeShare.Instance. The
 * Java calls only work on an Android device.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareToApp
{
    private void Start()
    {
        Init();
    }

    public void ShareText(string name, string link)
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        // setAction, setType and putExtra all return the Intent, hence Call<AndroidJavaObject>.
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "【大相撲：市長之路】好友邀請");
        string text = "您收到好友 " + name + " 發送來的【大相撲：市長之路】手遊下載連結，趕快加入一起挺身為自己喜愛的市長候選人奮戰吧 ^ O ^ \n " + link;
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        // The intent is launched from Unity's current activity.
        currentActivity.Call("startActivity", intentObject);
    }

    public void Init()
    {
        GJCNativeShare.Instance.onShareSuccess = OnShareSuccess;
        GJCNativeShare.Instance.onShareCancel = OnShareCancel;
    }

    private void OnShareSuccess(string platform)
    {
        Debug.LogError("Share Success");
    }

    private void OnShareCancel(string platform)
    {
        Debug.LogError("Share Cancel");
    }
}
