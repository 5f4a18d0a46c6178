// Stand-in for the web view plug-in (WebViewObject): keeps the page shown and its state, and logs the URL.
using UnityEngine;

/// <summary>An in-game browser pane. Nothing is drawn here: the URL and visibility are kept.</summary>
public class WebViewObject : MonoBehaviour
{
	public string Url { get; private set; }

	public bool Visible { get; private set; }

	public void RequestURL(string url)
	{
		Url = url;
		Debug.Log("WebView: showing " + url);
	}

	/// <summary>Margins from the screen edges: nothing is drawn here, so they are not kept.</summary>
	public void SetOffset(int left, int top, int right, int bottom)
	{
	}

	public void SetVisibility(bool visible)
	{
		Visible = visible;
	}
}
