/*
 * Shows at most one loading overlay, created from a cached prefab under the NGUI camera and
 * tracked in a static field. Either Hide or a timeout of WebServiceManager.RETRY_TIME seconds
 * fades it out, and it is destroyed half a second later.
 */
using System.Collections;
using UnityEngine;

public class LoadingOverlay : MonoBehaviour {
	public UILabel label;
	public TweenAlpha[] fadeTweens;
	public TweenAlpha pulseTween;

	private static string mLoadingText = string.Empty;

	private static GameObject mPrefab;

	private static LoadingOverlay mLoadingOverlay;

	public static void Show() {
		Display(string.Empty);
	}

	public static void Show(string loadingText) {
		Display(loadingText);
	}

	private static void Display(string loadingText) {
		// Calls are ignored while an overlay exists or a level is loading, so the first text shown
		// stays.
		if(mLoadingOverlay != null || SingletonMonoBehaviour<SceneManager>.Instance.IsLoadingLevel) {
			return;
		}
		mLoadingText = loadingText + "\n";

		if(mPrefab == null) {
			mPrefab = Resources.Load("Prefabs/LoadingOverlay") as GameObject;
		}
		mLoadingOverlay = NGUITools.AddChild(UICamera.mainCamera.gameObject, mPrefab).GetComponent<LoadingOverlay>();
	}

	public static void Hide() {
		if(mLoadingOverlay == null) {
			return;
		}

		mLoadingOverlay.StartCoroutine(mLoadingOverlay.DelayedDestroy());
		// The reference is cleared at once, so a Show right after Hide can open a new overlay
		// while the old one is still fading.
		mLoadingOverlay = null;
	}

	private IEnumerator DelayedDestroy() {
		pulseTween.enabled = false;

		foreach(TweenAlpha go in fadeTweens)
			go.Play(false);

		yield return new WaitForSeconds(0.5f);
		Destroy(gameObject);
	}

	// Use this for initialization
	private IEnumerator Start () {
		label.text = mLoadingText;
		yield return new WaitForSeconds(WebServiceManager.RETRY_TIME);
		yield return StartCoroutine(DelayedDestroy());
	}

	/// <summary>
	/// Pulsing starts only after a forward fade ends.
	/// </summary>
	private void FadeInComplete(UITweener tween) {
		if(tween.direction == AnimationOrTween.Direction.Forward) {
			pulseTween.enabled = true;
		}
	}
}
