/*
 * Runs a panel's show or hide transition and sends its navigation messages in the order that
 * transition needs. Without a transition, Trigger moves and toggles the panel at once. Otherwise
 * it sets up a scale or position tween lasting DURATION, sends the pre message now and the main
 * message once the tween ends. Delayed activation, messages and tweens run in coroutines; messages
 * and tweens wait while ReadyToNavigate is false, and the last requested active state wins.
 * SetWidgets applies the panel's status bar, chat and navigation bar choices.
 */
using System.Collections;
using UnityEngine;

public class NavigationProperties : MonoBehaviour {
	private const float DURATION = 0.25f;

	/// <summary>
	/// Trigger sets this to true. Setting it false afterwards holds back delayed messages and
	/// pending tweens until it is true again.
	/// </summary>
	private bool mReadyToNavigate = true;

	public bool ReadyToNavigate {
		get { return mReadyToNavigate; }
		set { mReadyToNavigate = value; }
	}

	/// <summary>
	/// The last requested active state; a delayed activation is applied only if no later SetActive
	/// has changed it.
	/// </summary>
	private bool mState;

	/// <summary>
	/// Captured on each Trigger so the tween endpoints and the snap before playing keep the panel's
	/// depth.
	/// </summary>
	private float z;

	public TransitionType transition;

	public WidgetDisplay statusBar;
	public WidgetDisplay chatPanel;
	public WidgetDisplay navigationBar;

	public DDWidgetController.NavbarState newNavbarState = DDWidgetController.NavbarState.None;
	
	public bool overlay = true;

	public bool canBeDismissed = true;

	public void Trigger(string preMessage, string message, bool forward = true, bool setActive = true) {
		BetterList<UITweener> list = new BetterList<UITweener>();

		z = transform.localPosition.z;
		// Reset here, so a hold set before this call does not carry into the new transition.
		mReadyToNavigate = true;

		if(transition == TransitionType.None) {
			transform.localPosition = new Vector3(0, (forward ? 0 : 2000), z);

			// Without a transition, hiding sends its messages before deactivating, and showing
			// sends them after activating.
			if(!forward) {
				Message(preMessage, 0);
				Message(message, 0);
			}

			if(setActive) {
				SetActive(0, forward);
			}
			
			if(forward) {
				Message(preMessage, 0);
				Message(message, 0);
				SetWidgets();
			}

			return;
		}
		else {
			if(transition == TransitionType.PopIn) {
				TweenScale tweenScale = gameObject.GetComponent<TweenScale>();
				if(tweenScale == null) {
					tweenScale = gameObject.AddComponent<TweenScale>();
				}
				tweenScale.enabled = false;
				tweenScale.duration = DURATION;
				// PopIn grows from a scale of 0.3 to 1 with a bounce; in reverse it shrinks
				// linearly from 1 to 0.3.
				tweenScale.from = new Vector3(0.3f, 0.3f, 1);
				tweenScale.method = UITweener.Method.BounceIn;

				if(forward) {
					tweenScale.to = new Vector3(1, 1, 1);
				}
				else {
					tweenScale.to = tweenScale.from;
					tweenScale.from = new Vector3(1, 1, 1);
					tweenScale.method = UITweener.Method.Linear;
				}

				list.Add(tweenScale);
			}
			else {
				TweenPosition tweenPos = gameObject.GetComponent<TweenPosition>();
				if(tweenPos == null) {
					tweenPos = gameObject.AddComponent<TweenPosition>();
				}
				tweenPos.enabled = false;
				tweenPos.duration = DURATION;

				// Each pan starts one UI resolution away, so PanFromLeft starts at x minus the UI
				// width and ends at the origin. The reverse leaves by the same side.
				Vector2 uiSize = UnityHelper.CalculateUIResolution();

				switch(transition) {
					case TransitionType.PanFromAbove:
						tweenPos.from = new Vector3(0, uiSize.y, z);
						break;
					case TransitionType.PanFromBelow:
						tweenPos.from = new Vector3(0, -uiSize.y, z);
						break;
					case TransitionType.PanFromLeft:
						tweenPos.from = new Vector3(-uiSize.x, 0, z);
						break;
					case TransitionType.PanFromRight:
						tweenPos.from = new Vector3(uiSize.x, 0, z);
						break;
				}

				if(forward) {
					tweenPos.to = new Vector3(0, 0, z);
				}
				else {
					tweenPos.to = tweenPos.from;
					tweenPos.from = new Vector3(0, 0, z);
				}

				list.Add(tweenPos);
			}
			if(forward) {
				if(setActive) {
					SetActive(0, true);
				}
				
				Message(preMessage, 0);
				// The main message waits for the tween's 0.25 seconds, while the pre message goes
				// out at once.
				Message(message, DURATION);
				SetWidgets();
			}
			else {
				Message(preMessage, 0);
				Message(message, DURATION);
				if(setActive) {
					// Deactivation waits until the tween has finished.
					SetActive(DURATION, false);
				}
			}
		}
		// Reset rewinds each tween, and PlayTweenWhenReady snaps the panel to the origin at depth
		// z before playing it.
		foreach(UITweener tween in list) {
			tween.Reset();
			StartCoroutine(PlayTweenWhenReady(tween));
		}

		// Reached only for animated transitions, because None returns above.
		if(overlay) {
			if(forward) {
				NavigationOverlay.AttachOverlay(gameObject);
			}
			else {
				NavigationOverlay.DetachOverlay();
			}
		}
	}

	private void SetActive(float duration, bool state) {
		mState = state;
		// Example: a hide delayed by 0.25 seconds followed by a show within that time sets mState
		// to true, so the delayed deactivation is skipped.
		if(duration == 0) {
			NGUITools.SetActive(gameObject, state);
		}
		else {
			StartCoroutine(DelayedSetActive(duration, state));
		}
	}

	private IEnumerator DelayedSetActive(float duration, bool state) {
		yield return new WaitForSeconds(duration);
		if(state == mState) {
			NGUITools.SetActive(gameObject, state);
		}
	}

	private void Message(string message, float delay) {
		// Zero delay broadcasts immediately only when ready; otherwise the message is queued, even
		// with a delay of 0.
		if(delay == 0 && mReadyToNavigate) {
			gameObject.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
		}
		else {
			StartCoroutine(DelayedMessage(message, delay));
		}
	}

	private IEnumerator DelayedMessage(string message, float delay) {
		yield return new WaitForSeconds(delay);
		while(!mReadyToNavigate) {
			yield return new WaitForEndOfFrame();
		}
		gameObject.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
	}
	private IEnumerator PlayTweenWhenReady(UITweener tween) {
		while(!mReadyToNavigate) {
			yield return new WaitForEndOfFrame();
		}
		transform.localPosition = new Vector3(0, 0, z);
		tween.Play(true);
	}

	public void SetWidgets() {
		// NoChange leaves a widget as it is, and NavbarState.None leaves the navigation tab
		// unchanged.
		if(statusBar == WidgetDisplay.Display) {
			DDWidgetController.DisplayStatusBar();
		}
		else if(statusBar == WidgetDisplay.Hide) {
			DDWidgetController.HideStatusBar();
		}

		if(chatPanel == WidgetDisplay.Display) {
			DDWidgetController.DisplayChatTab();
		}
		else if(chatPanel == WidgetDisplay.Hide) {
			DDWidgetController.HideChatTab();
		}

		if(navigationBar == WidgetDisplay.Display) {
			DDWidgetController.DisplayNavigationBar();
		}
		else if(navigationBar == WidgetDisplay.Hide) {
			DDWidgetController.HideNavigationBar();
		}

		if(newNavbarState != DDWidgetController.NavbarState.None) {
			DDWidgetController.SetNavigationTab(newNavbarState);
		}
	}

	public enum TransitionType {
		None,
		PanFromAbove,
		PanFromBelow,
		PanFromLeft,
		PanFromRight,
		PopIn
	}

	public enum WidgetDisplay {
		NoChange,
		Display,
		Hide
	}

}
