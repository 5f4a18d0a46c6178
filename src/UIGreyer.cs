/*
 * Dims a UI subtree and turns off its box colliders, or restores both. The widgets' own alphas are
 * captured once in Awake so they can be put back.
 */
using UnityEngine;

public class UIGreyer : MonoBehaviour
{
	UIWidget[] mWidgets;
	public float greyAlpha = 0.3f;
	
	/// <summary>
	/// Parallel to mWidgets: entry i holds the alpha widget i had at Awake.
	/// </summary>
	BetterList<float> mWidgetAlphas = new BetterList<float>();
	BetterList<BoxCollider> mColliders = new BetterList<BoxCollider>();
	
	void Awake()
	{
		mWidgets = GetComponentsInChildren<UIWidget>(true);
		for (int i = 0; i < mWidgets.Length; i++)
		{
			mWidgetAlphas.Add(mWidgets[i].alpha);
		}
		BoxCollider[] colliders = GetComponentsInChildren<BoxCollider>(true);
		foreach(BoxCollider collider in colliders)
		{
			mColliders.Add(collider);
		}
		BoxCollider[] ownColliders = GetComponents<BoxCollider>();
		foreach(BoxCollider collider in ownColliders)
		{
			mColliders.Add(collider);
		}
	}
	
	public void SetEnableGrey(bool enable)
	{
		if (mWidgets != null)
		{
			for (int i = 0; i < mWidgets.Length; ++i)
			{
				// True restores each saved alpha and enables the colliders; false sets every
				// widget to greyAlpha and disables them.
				mWidgets[i].alpha = enable ? mWidgetAlphas[i] : greyAlpha;
			}
		}
		if (mColliders != null)
		{
			foreach (BoxCollider collider in mColliders)
			{
				collider.enabled = enable;
			}
		}
	}
	
	public static void EnableGrey(GameObject go, bool enable)
	{
		UIGreyer greyer = go.GetComponent<UIGreyer>();
		if (greyer == null)
		{
			// AddComponent on an active object runs Awake at once, so the alphas are saved before
			// SetEnableGrey changes them.
			greyer = go.AddComponent<UIGreyer>();
		}
		greyer.SetEnableGrey(enable);
	}
}
