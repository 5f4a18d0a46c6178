using UnityEngine;

// this is mainly used so I can take the web view away. However, it can be used for more than that.
public class DDWebViewRoot : MonoBehaviour {
	public UIPanel _thisPanel = null;
	public GameObject _thisWebView = null;
	
	
	/// <summary>
	/// Dismisses the panel, parks it at y 2000 off screen, and hides the native web view, which
	/// would otherwise stay drawn over the UI.
	/// </summary>
	void OnClose(GameObject sender) {
		NavigationPanel.Navigate( _thisPanel, NavigationButton.NavigationType.DismissPanel, false);
		_thisPanel.transform.localPosition = new Vector3(0, 2000, _thisPanel.transform.localPosition.z);	
		_thisWebView.GetComponent<WebViewObject>().SetVisibility(false);
	}

	void OnApplicationPause(bool paused) {

		// On resume only, the panel is dismissed and moved off screen again, but only when a web
		// view component is present.
		if (paused == false) {
			if(_thisWebView!=null && _thisWebView.GetComponent<WebViewObject>()!=null){
				NavigationPanel.Navigate( _thisPanel, NavigationButton.NavigationType.DismissPanel, false);
				_thisPanel.transform.localPosition = new Vector3(0, 2000, _thisPanel.transform.localPosition.z);	
			}
		}
	}

	/// <summary>
	/// Hides the web view before the panel is dismissed; it does nothing if the object or component
	/// is missing.
	/// </summary>
	void PreDismiss() {
		if (_thisWebView != null) {
			if (_thisWebView.GetComponent<WebViewObject>() != null) {
				_thisWebView.GetComponent<WebViewObject>().SetVisibility(false);
			}
		}
	}
}
