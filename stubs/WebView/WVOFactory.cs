// Stand-in for the web view plug-in's factory (WVOFactory): makes a new web view object.
using UnityEngine;

public static class WVOFactory
{
	/// <summary>A new GameObject carrying a WebViewObject.</summary>
	public static WebViewObject getWebViewObject()
	{
		return new GameObject("WebViewObject").AddComponent<WebViewObject>();
	}
}
