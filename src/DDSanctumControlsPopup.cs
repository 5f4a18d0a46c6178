/*
 * Shows the shared overlay while this popup is enabled and hides it when disabled.
 */
using UnityEngine;

public class DDSanctumControlsPopup : MonoBehaviour
{
	private void OnEnable()
	{
		DDOverlay.DisplayOverlay();
	}
	
	private void OnDisable()
	{
		DDOverlay.HideOverlay();
	}
}
