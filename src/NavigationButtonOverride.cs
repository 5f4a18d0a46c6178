/*
 * Navigates on click only when the shared DDWidgetController.NavState differs from this button's
 * state, and stores that state before navigating.
 */
using UnityEngine;

public class NavigationButtonOverride : NavigationButton {
	public DDWidgetController.NavbarState thisNavigationState;

	override protected void OnClick() { if(enabled && trigger == AnimationOrTween.Trigger.OnClick && DDWidgetController.NavState != thisNavigationState) {
		DDWidgetController.NavState = thisNavigationState;
		Navigate(true);
	}}
}
