/*
 * Runs the base-avatar picker. Navigating in subscribes to the player manager's avatar change,
 * hides every shadow after one frame and calls EnableSelect(false). Picking a model shows only its
 * shadow. Confirming requests the change, and its completion dismisses the panel. Dismissal then
 * unsubscribes and raises OnChangeAvatarFinish.
 */
using UnityEngine;
using System.Collections;

public class DDAvatarSelection : MonoBehaviour
{
	public delegate void ChangeAvatarFinishDelegate();
	public event ChangeAvatarFinishDelegate OnChangeAvatarFinish;
	
	public GameObject[] shadows;
	public GameObject selectButton;
	
	private string modelId = string.Empty;
	
	private void OnNavigate()
	{
		PlayerManager.Instance.OnChangeBaseAvatar += ChangedBaseAvatar;
		StartCoroutine(DelayedShadowHide());
		EnableSelect(false);
		DDOverlay.DisplayOverlay();
	}
	
	private void OnDismiss()
	{
		PlayerManager.Instance.OnChangeBaseAvatar -= ChangedBaseAvatar;
		DDOverlay.HideOverlay();
		MissionManager.Instance.ReadyForScript("Avatar", true);
		OnChangeAvatarFinish();
	}
	
	private IEnumerator DelayedShadowHide()
	{
		yield return new WaitForEndOfFrame();
		
		foreach(GameObject shadow in shadows)
		{
			NGUITools.SetActive(shadow, false);
		}
	}
	
	private void Select(GameObject gameObject)
	{
		modelId = gameObject.name;
		
		foreach(GameObject shadow in shadows)
		{
			// A shadow is shown only when its parent object's name matches the clicked object's
			// name, which also becomes modelId.
			NGUITools.SetActive(shadow, shadow.transform.parent.gameObject.name == gameObject.name);
		}
		
		EnableSelect(true);
	}
	
	private void EnableSelect(bool enable)
	{
		UIGreyer.EnableGrey(selectButton, enable);
	}
	
	private void OnConfirm()
	{	
		// No model has been picked since the panel opened, so there is nothing to confirm.
		if(modelId == string.Empty)
		{
			return;
		}
		
		PlayerManager.Instance.ChangeBaseAvatar(modelId);
	}
	
	private void ChangedBaseAvatar()
	{
		NavigationPanel.Navigate(GetComponent<UIPanel>(), NavigationButton.NavigationType.DismissPanel, true);
	}
}
