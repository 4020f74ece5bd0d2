/*
 * Sets up a WebView (found in the scene if unassigned) to show itself full screen with a toolbar
 * once a page loads; LoadWebUrl then loads the URL that WebSettings gives for a name.
 */
using UnityEngine;
using VoxelBusters.Utility;
using VoxelBusters.NativePlugins;

public class LoadWeb : MonoBehaviour
{
	public WebView webView;
	private string url;
	
	void Start () 
	{
		if(webView == null)
		{
			webView = WebView.FindObjectOfType<WebView>();
		}
		webView.AutoShowOnLoadFinish = true;
		webView.ControlType = eWebviewControlType.TOOLBAR;
		webView.SetFullScreenFrame();
	}

	public void LoadWebUrl(string urlName)
	{
		url = WebSettings.GetWebUrl(urlName);
		webView.LoadRequest(url);
	}

}
