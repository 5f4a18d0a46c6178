/*
 * Turns NGUI input events on this object into navigation requests, acting only for the event kind
 * chosen in trigger. BackToDefault goes to the owning node, which NavigationNode assigns while
 * searching its children. Other types go to the NavigationPanel on targetPanel.
 */
using UnityEngine;

public class NavigationButton : MonoBehaviour
{
	public AnimationOrTween.Trigger trigger = AnimationOrTween.Trigger.OnClick;

	public UIPanel targetPanel;

	public NavigationType navigationType;

	[HideInInspector]
	public NavigationNode node;

	public enum NavigationType {
		SwitchToPanel,
		ShowPanelOnTop,
		DismissPanel,
		BackToDefault,
	}

	public void Navigate(bool forward) {
		if(navigationType == NavigationType.BackToDefault) {
			node.Navigate(null, NavigationType.BackToDefault);
		}
		else {
			// NavigationNode adds NavigationPanel only to the UIPanels it finds under a node; a
			// target without one ignores the request.
			NavigationPanel panel = targetPanel.GetComponent<NavigationPanel>();
			if(panel != null) {
				panel.Navigate(navigationType);
			}
		}
	}

	void OnHover (bool isOver) { if (enabled) {
		// Plain OnHover fires on both enter and leave, while OnHoverTrue and OnHoverFalse limit it
		// to one of them. The same pattern is used for press, select and activate below.
		if (trigger == AnimationOrTween.Trigger.OnHover ||
			trigger == AnimationOrTween.Trigger.OnHoverTrue && isOver ||
			trigger == AnimationOrTween.Trigger.OnHoverFalse && !isOver)
		{
			Navigate(isOver);
		}
	}}

	void OnPress (bool isPressed) { if (enabled) {
		if (trigger == AnimationOrTween.Trigger.OnPress ||
			trigger == AnimationOrTween.Trigger.OnPressTrue && isPressed ||
			trigger == AnimationOrTween.Trigger.OnPressFalse && !isPressed) {
			Navigate(isPressed);
		}
	}}

	/// <summary>
	/// Virtual; NavigationButtonOverride overrides it to add a navigation-state check before
	/// navigating.
	/// </summary>
	virtual protected void OnClick() { if (enabled && trigger == AnimationOrTween.Trigger.OnClick) {
		Navigate(true);
	}}

	void OnDoubleClick() { if (enabled && trigger == AnimationOrTween.Trigger.OnDoubleClick) {
		Navigate(true);
	}}

	void OnSelect (bool isSelected) { if (enabled) {
		if (trigger == AnimationOrTween.Trigger.OnSelect ||
			trigger == AnimationOrTween.Trigger.OnSelectTrue && isSelected ||
			trigger == AnimationOrTween.Trigger.OnSelectFalse && !isSelected) {
			Navigate(isSelected);
		}
	}}

	void OnActivate (bool isActive) { if (enabled) {
		if (trigger == AnimationOrTween.Trigger.OnActivate ||
			trigger == AnimationOrTween.Trigger.OnActivateTrue && isActive ||
			trigger == AnimationOrTween.Trigger.OnActivateFalse && !isActive)
		{
			Navigate(isActive);
		}
	}}
}
