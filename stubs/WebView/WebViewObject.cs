// Stand-in for the web view plug-in (WebViewObject): keeps the page shown and its state, and logs the URL.
using UnityEngine;

/// <summary>An in-game browser pane. Nothing is drawn here: the URL, margins and visibility are kept.</summary>
public class WebViewObject : MonoBehaviour
{
	public string Url { get; private set; }

	public bool Visible { get; private set; }

	/// <summary>Margins from the screen edges, in pixels: left, top, right, bottom.</summary>
	public int[] Offset { get; private set; }

	public void RequestURL(string url)
	{
		Url = url;
		Debug.Log("WebView: showing " + url);
	}

	public void SetOffset(int left, int top, int right, int bottom)
	{
		Offset = new int[] { left, top, right, bottom };
	}

	public void SetVisibility(bool visible)
	{
		Visible = visible;
	}
}
