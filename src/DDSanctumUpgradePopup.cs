/*
 * Shows the shared overlay while enabled and hides it when disabled; a contribute click sends
 * OnHide to this object's components, passing the object itself.
 */
using UnityEngine;

public class DDSanctumUpgradePopup : MonoBehaviour
{
	private void OnEnable()
	{
		DDOverlay.DisplayOverlay();
	}
	
	private void OnDisable()
	{
		DDOverlay.HideOverlay();
	}
	
	private void OnContributeClick(GameObject sender)
	{
		base.SendMessage("OnHide", base.gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
