// Stand-in for the native plug-in's web view (VoxelBusters.NativePlugins.WebView, eWebviewControlType) and the screen helper of
// VoxelBusters.Utility. No page is drawn: the view keeps the page it was asked to load, its frame and whether it shows, for the
// host to read.
using UnityEngine;

namespace VoxelBusters.Utility
{
    public static class ScreenFrame
    {
        /// <summary>The whole screen, in pixels.</summary>
        public static Rect Full => new Rect(0, 0, Screen.width, Screen.height);
    }
}

namespace VoxelBusters.NativePlugins
{
    public enum eWebviewControlType { NO_CONTROLS, CLOSE_BUTTON, TOOLBAR }

    public class WebView : MonoBehaviour
    {
        public bool AutoShowOnLoadFinish { get; set; }
        public eWebviewControlType ControlType { get; set; }
        /// <summary>The page last asked for; null before any and after Destroy.</summary>
        public string URL { get; private set; }
        public Rect Frame { get; private set; }
        public bool IsShowing { get; private set; }

        public void SetFullScreenFrame() { Frame = Utility.ScreenFrame.Full; }

        public void LoadRequest(string url)
        {
            URL = url;
            Debug.Log("[WebView] load " + url);
            if (AutoShowOnLoadFinish) IsShowing = true;
        }

        /// <summary>Closes the native view: it shows nothing and forgets its page.</summary>
        public void Destroy()
        {
            IsShowing = false;
            URL = null;
        }
    }
}
