/*
 * Shows an announcement's time and its text with backslashes removed. LinkClick opens the web view
 * panel on top of the current one and loads the message's link in this cell's web view object.
 */
using UnityEngine;

public class DDNewsCellAnnouncement : DDNewsCell {

	public GameObject _cellBG;
	public UILabel _timestamp;	
	public UILabel _message;
	
	private UIPanel webview;
	private WebViewObject wvLink;
	
	void Start()
	{
		GameObject webViewObj = GameObject.Find("Web View Panel");
		webview = webViewObj.GetComponent<UIPanel>();
	}
	
	protected override void UpdateDisplay ()
	{
		SetBackground( _cellBG );
		// The "hh" specifier gives the 12-hour hour, so a time of 14:05:09 shows as 02:05:09.
		_timestamp.text = Message.Timestamp.ToString ("MM-dd   hh:mm:ss");	
		_message.text = Message.Text.Replace ("\\", string.Empty);


	}

	public void LinkClick()
	{
		if (webview != null)
		{
			// show webview Panel
			NavigationPanel.Navigate(webview, NavigationButton.NavigationType.ShowPanelOnTop, true);
			// if we don't have a webview object
			if (wvLink == null) {
				// The web view object is created only on the first click. Later clicks reuse it
				// with the parent, layer, scale and offset set here.
				wvLink = WVOFactory.getWebViewObject();
				wvLink.gameObject.layer = 8;
				wvLink.gameObject.transform.parent = webview.gameObject.transform;
				wvLink.gameObject.transform.localPosition = new Vector3 (0, 0, 0);
				wvLink.gameObject.transform.localScale = Vector3.one;

				wvLink.SetOffset(0, 50, 0, 0);
			}
			// string cleanup
			string link = Message.WebView.Replace ("\\", string.Empty);
			
			//show object and make content request
			wvLink.SetVisibility(true);
			wvLink.RequestURL(link);
			
			// give Navbar it's reference
			webview.GetComponent<DDWebViewRoot>()._thisWebView = wvLink.gameObject;
		}
	}
}
