/*
 * Holds one shared overlay object, registered by the most recently started instance.
 * NavigationProperties turns it on next to a panel being shown and off when a panel is hidden.
 */
using UnityEngine;

public class NavigationOverlay : MonoBehaviour {

	[SerializeField]
	private GameObject overlay;

	private static NavigationOverlay instance;
	
	// Use this for initialization
	void Start () {
		overlay.active = false;
		instance = this;
	}

	void OnDestroy() {
		overlay = null;
	}

	public static void AttachOverlay(GameObject panel) {
		if(instance.overlay != null) {
			NGUITools.SetActive(instance.overlay, true);
			// Keeps x and y and sets z to the panel's z plus 10, so a panel at z -50 puts the
			// overlay at -40.
			instance.overlay.transform.localPosition = new Vector3(instance.overlay.transform.localPosition.x, instance.overlay.transform.localPosition.y, panel.transform.localPosition.z + 10f);
		}
	}

	public static void DetachOverlay() {
		if(instance.overlay != null) {
			NGUITools.SetActive(instance.overlay, false);
		}
	}
}
