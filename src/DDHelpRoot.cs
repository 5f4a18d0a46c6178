/*
 * Opens help pages in an in-app web view placed under the _WebView panel. Each of the four
 * handlers shows that panel and creates its own WebViewObject on first use. It parents that object
 * to the panel on layer 8 with the same offset, loads its page, makes it visible and records it in
 * DDWebViewRoot as the current view. Web views are kept between clicks and reused. PreNavigate
 * hides the FAQ and chat buttons.
 */
using UnityEngine;

public class DDHelpRoot : MonoBehaviour
{
	public UIPanel _WebView;
	public GameObject faqButton;
	public GameObject guideButton;
	public GameObject chatButton;
	public GameObject forumButton;
	private WebViewObject wvFAQ;
	private WebViewObject wvGuide;
	private WebViewObject wvChat;
	private WebViewObject wvForums;
	
	private void PreNavigate()
	{
		NGUITools.SetActive(this.faqButton, false);
		NGUITools.SetActive(this.chatButton, false);
	}
	
	private void OnFAQ(GameObject sender)
	{
		NavigationPanel.Navigate(this._WebView, NavigationButton.NavigationType.ShowPanelOnTop, true);
		// Created once and kept in wvFAQ; later clicks only reload the page and show it.
		if (this.wvFAQ == null)
		{
			this.wvFAQ = WVOFactory.getWebViewObject();
			this.wvFAQ.gameObject.layer = 8;
			// Parenting to the panel and resetting position and scale places the web view object
			// at the panel's origin.
			this.wvFAQ.gameObject.transform.parent = this._WebView.gameObject.transform;
			this.wvFAQ.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
			this.wvFAQ.gameObject.transform.localScale = Vector3.one;
			this.wvFAQ.SetOffset(0, 50, 0, 0);
		}
		this.wvFAQ.RequestURL("http://www.studio.example/manual.html");
		this.wvFAQ.SetVisibility(true);
		// Marks this web view as the current one on the web view panel, replacing any that was set
		// before.
		this._WebView.GetComponent<DDWebViewRoot>()._thisWebView = this.wvFAQ.gameObject;
	}
	
	private void OnGuide(GameObject sender)
	{
		NavigationPanel.Navigate(this._WebView, NavigationButton.NavigationType.ShowPanelOnTop, true);
		if (this.wvGuide == null)
		{
			this.wvGuide = WVOFactory.getWebViewObject();
			this.wvGuide.gameObject.layer = 8;
			this.wvGuide.gameObject.transform.parent = this._WebView.gameObject.transform;
			this.wvGuide.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
			this.wvGuide.gameObject.transform.localScale = Vector3.one;
			this.wvGuide.SetOffset(0, 50, 0, 0);
		}
		// Guide, chat and forums show the view before requesting the page; FAQ requests it first.
		this.wvGuide.SetVisibility(true);
		this.wvGuide.RequestURL("https://app.game.example/content/guide.html");
		this._WebView.GetComponent<DDWebViewRoot>()._thisWebView = this.wvGuide.gameObject;
	}
	
	private void OnChat(GameObject sender)
	{
		NavigationPanel.Navigate(this._WebView, NavigationButton.NavigationType.ShowPanelOnTop, true);
		if (this.wvChat == null)
		{
			this.wvChat = WVOFactory.getWebViewObject();
			this.wvChat.gameObject.layer = 8;
			this.wvChat.gameObject.transform.parent = this._WebView.gameObject.transform;
			this.wvChat.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
			this.wvChat.gameObject.transform.localScale = Vector3.one;
			this.wvChat.SetOffset(0, 50, 0, 0);
		}
		this.wvChat.SetVisibility(true);
		// Loads the same page as OnFAQ, but in its own web view object.
		this.wvChat.RequestURL("http://www.studio.example/manual.html");
		this._WebView.GetComponent<DDWebViewRoot>()._thisWebView = this.wvChat.gameObject;
	}
	
	private void OnForums(GameObject sender)
	{
		NavigationPanel.Navigate(this._WebView, NavigationButton.NavigationType.ShowPanelOnTop, true);
		if (this.wvForums == null)
		{
			this.wvForums = WVOFactory.getWebViewObject();
			this.wvForums.gameObject.layer = 8;
			this.wvForums.gameObject.transform.parent = this._WebView.gameObject.transform;
			this.wvForums.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
			this.wvForums.gameObject.transform.localScale = Vector3.one;
			this.wvForums.SetOffset(0, 50, 0, 0);
		}
		this.wvForums.SetVisibility(true);
		this.wvForums.RequestURL("http://forums.studio.example/index.php#c2");
		this._WebView.GetComponent<DDWebViewRoot>()._thisWebView = this.wvForums.gameObject;
	}
}
