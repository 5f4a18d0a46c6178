/*
 * Creates message, server-error and yes/no popups from prefabs that are loaded once and cached in
 * static fields. Each new popup is parented under the NGUI main camera. Each static Show,
 * ShowServerError or Confirm call fills both labels, scales the background, places the popup at a
 * fixed local position and attaches the caller's callbacks to that instance's private events. When
 * a button click reaches OnDismissClick or OnConfirmClick, the popup deactivates itself, invokes
 * the matching event with itself as sender, and then destroys its game object.
 */
using UnityEngine;

public class GenericPopup : MonoBehaviour {
	[SerializeField]
	private UISprite background;

	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel messageLabel;

	public delegate void OnDismissDelegate(GenericPopup sender);
	/// <summary>
	/// OnDismiss is raised by OnDismissClick and OnConfirm by OnConfirmClick. Confirm puts the "no"
	/// callback on the first and the "yes" callback on the second.
	/// </summary>
	private event OnDismissDelegate OnDismiss;
	private event OnDismissDelegate OnConfirm;

	/// <summary>
	/// Loaded from Resources on first use and then reused by every later popup of the same kind.
	/// </summary>
	private static GameObject mMessagePrefab = null;
	private static GameObject mConfirmPrefab = null;

	private static Vector3 position = new Vector3(0, 0, -600);
	private static Vector2 defaultSize = new Vector2(480, 320);

	public static void Show(string title, string message, OnDismissDelegate onDismissCallback = null) {
		Show(title, message, onDismissCallback, defaultSize);
	}

	public static void Show(string title, string message, OnDismissDelegate onDismissCallback, Vector2 size) {
		if(mMessagePrefab == null) {
			mMessagePrefab = Resources.Load("Prefabs/GenericPopup/MessagePopup") as GameObject;
		}
		GameObject obj = NGUITools.AddChild(UICamera.mainCamera.gameObject, mMessagePrefab);
		GenericPopup popup = obj.GetComponent<GenericPopup>();

		popup.titleLabel.text = title;
		popup.messageLabel.text = message;
		popup.OnDismiss += onDismissCallback;
		// The background's scale acts as its size; Start later reads its x value to set the
		// message wrap width.
		popup.background.transform.localScale = new Vector3(size.x, size.y, 1);

		popup.gameObject.transform.localPosition = position;
	}

	public static void ShowServerError(string title, WebServiceResponseModel errorResponse, OnDismissDelegate onDismissCallback) {
		ShowServerError(title, errorResponse, onDismissCallback, defaultSize);
	}

	public static void ShowServerError(string title, WebServiceResponseModel errorResponse, OnDismissDelegate onDismissCallback, Vector2 size) {
		if(mMessagePrefab == null) {
			mMessagePrefab = Resources.Load("Prefabs/GenericPopup/MessagePopup") as GameObject;
		}

		string message = string.Empty;
		// Each message gets a newline after it, and the last newline is trimmed below, so
		// ["a","b"] becomes "a\nb\n" and then "a\nb". Without a "messages" key the method returns
		// before any popup is created, so the callback is not invoked.
		if(errorResponse.HasKey("messages")) {
			BetterList<string> messageArray = errorResponse.GetArray<string>("messages");
			for(int i = 0; i < messageArray.size; i++) {
				message += messageArray[i] + "\n";
			}
		}
		else {
			return;
		}
		if(message.Length > 0)
			message = message.Substring(0, message.Length - 1);

		GameObject obj = NGUITools.AddChild(UICamera.mainCamera.gameObject, mMessagePrefab);
		GenericPopup popup = obj.GetComponent<GenericPopup>();

		popup.titleLabel.text = title;
		popup.messageLabel.text = message;
		popup.OnDismiss += onDismissCallback;
		popup.background.transform.localScale = new Vector3(size.x, size.y, 1);

		popup.gameObject.transform.localPosition = position;
	}

	public static void Confirm(string title, string message, OnDismissDelegate onYesCallback = null, OnDismissDelegate onNoCallback = null) {
		Confirm(title, message, onYesCallback, onNoCallback, defaultSize);
	}

	public static void Confirm(string title, string message, OnDismissDelegate onYesCallback, OnDismissDelegate onNoCallback, Vector2 size) {
		if(mConfirmPrefab == null) {
			mConfirmPrefab = Resources.Load("Prefabs/GenericPopup/ConfirmPopup") as GameObject;
		}
		GameObject obj = NGUITools.AddChild(UICamera.mainCamera.gameObject, mConfirmPrefab);
		GenericPopup popup = obj.GetComponent<GenericPopup>();

		popup.titleLabel.text = title;
		popup.messageLabel.text = message;
		// The "no" callback is bound to OnDismiss and the "yes" callback to OnConfirm, so the
		// click handler that runs decides which one fires.
		popup.OnDismiss += onNoCallback;
		popup.OnConfirm += onYesCallback;
		popup.background.transform.localScale = new Vector3(size.x, size.y, 1);

		popup.gameObject.transform.localPosition = position;
	}

	// Use this for initialization
	void Start () {
		// The wrap width is the background width minus 32, so the default 480 gives 448. Start
		// runs after the creating call has already set the scale.
		messageLabel.lineWidth = (int)(background.transform.localScale.x - 32);
	}

	void OnDismissClick(GameObject sender) {
		// The popup is hidden before the callbacks run. Destroy takes effect at the end of the
		// frame, so callbacks can still use the sender.
		NGUITools.SetActive(gameObject, false);
		if(OnDismiss != null) {
			OnDismiss(this);
		}

		Destroy(gameObject);
	}

	void OnConfirmClick(GameObject sender) {
		NGUITools.SetActive(gameObject, false);
		if(OnConfirm != null) {
			OnConfirm(this);
		}

		Destroy(gameObject);
	}
}
