/*
 * Keeps static handles to a loading overlay so any code can reparent it under the UI camera, show
 * a percentage and start its fade-out. Start must run before those static calls.
 */
using UnityEngine;

public class TransitionLoader : MonoBehaviour {
	
	[SerializeField] GameObject overlay;
	[SerializeField] TweenAlpha[] alphaTweens;
	private static GameObject mOverlay;
	private static TweenAlpha[] mAlphaTweens;
	
	private static GameObject mTransitionLoader = null;
	
	private static UILabel mLabel;
	
	// Use this for initialization
	void Start () {
		mTransitionLoader = gameObject;
		mOverlay = overlay;
		mAlphaTweens = alphaTweens;
		mLabel = mOverlay.GetComponentInChildren<UILabel>();
	}
	
	public static void UpdateCamera()
	{
		mOverlay.transform.parent = UICamera.mainCamera.transform;
	}
	
	public static void UpdateProgress(float progress)
	{
		if(mLabel != null)
		{
			// Progress runs from 0 to 1: 0.456 / 0.01 is about 45.6, which is truncated to 45 and
			// shown as "45%".
			int realProgress = (int) (progress / 0.01f);
			mLabel.text = realProgress.ToString() + "%";
		}
	}
	
	public static void KillOverlay()
	{
		if(mTransitionLoader != null)
		{
			// Enabling the alpha tweens starts the fade.
			for(int i = 0; i < mAlphaTweens.Length; i++)
			{
				mAlphaTweens[i].enabled = true;
			}
		}
	}
	
	private void AlphaTweenFinished(UITweener tweener)
	{
		// Clearing the statics makes a later KillOverlay skip its loop.
		Destroy(mTransitionLoader);
		mTransitionLoader = null;
		Destroy(mOverlay);
		mOverlay = null;
	}
}
