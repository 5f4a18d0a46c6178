/*
 * Links a UIPanel to the NavigationNode that found it and does that node's showing and hiding.
 * Show and Hide act only when the mShowing flag changes. With NavigationProperties present they
 * hand off to Trigger; otherwise they broadcast the pre and main messages themselves and then move
 * and toggle the object. The static helpers navigate from a bare UIPanel and load a level after
 * sending dismiss messages to the stacked panels.
 */
using UnityEngine;

public class NavigationPanel : MonoBehaviour {

	public NavigationNode node;

	public NavigationProperties props;

	/// <summary>
	/// Makes repeated Show or Hide calls do nothing, so messages are sent once per change.
	/// </summary>
	private bool mShowing = false;

	public void Navigate(NavigationButton.NavigationType navigationType, bool changeActiveness = true) {
		node.Navigate(this, navigationType, changeActiveness);
	}

	public static void Navigate(UIPanel target, NavigationButton.NavigationType navigationType, bool changeActiveness = true) {
		NavigationPanel nPanel = target.GetComponent<NavigationPanel>();
		if(nPanel != null) {
			nPanel.Navigate(navigationType, changeActiveness);
		}
	}

	public static void LoadLevel(string levelName, bool async = false, bool dismissAllPanels = true) {
		if(dismissAllPanels) {
			NavigationNode.DismissAllPanels();
		}

		if(async) {
			Application.LoadLevelAsync(levelName);
		}
		else {
			Application.LoadLevel(levelName);
		}
	}

	public void Show(bool enablePanel = true) {
		if(!mShowing) {
			mShowing = true;
			if(props != null) {
				props.Trigger("PreNavigate", "OnNavigate", true, enablePanel);
			}
			else {
				gameObject.BroadcastMessage("PreNavigate", SendMessageOptions.DontRequireReceiver);
				gameObject.BroadcastMessage("OnNavigate", SendMessageOptions.DontRequireReceiver);
				if(enablePanel) {
					transform.localPosition = new Vector3(0, 0, transform.localPosition.z);
					NGUITools.SetActive(gameObject, true);
				}
			}
		}
	}

	public void Hide(bool disablePanel = true) {
		if(mShowing) {
			mShowing = false;
			if(props != null) {
				props.Trigger("PreDismiss", "OnDismiss", false, disablePanel);
			}
			else {
				gameObject.BroadcastMessage("PreDismiss", SendMessageOptions.DontRequireReceiver);
				gameObject.BroadcastMessage("OnDismiss", SendMessageOptions.DontRequireReceiver);
				if(disablePanel) {
					// Hiding moves the panel to y 2000 and Show moves it back to 0, the same
					// positions the None transition uses in NavigationProperties.
					transform.localPosition = new Vector3(0, 2000, transform.localPosition.z);
					NGUITools.SetActive(gameObject, false);
				}
			}
		}
	}
}
