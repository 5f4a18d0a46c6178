/*
 * Loads scenes one at a time by passing through an intermediate "TransitionScene" while driving a
 * progress overlay. LoadLevel ignores new requests while a load is running, records the target
 * name, optionally dismisses panels, and starts the LoadLevelAsync coroutine. That coroutine loads
 * the transition scene, frees unused assets, adds the target scene additively, then fills the last
 * fifth of the progress bar over the wiggle time before removing the overlay. Player bar
 * animations and growls stay held under the "LoadingLevel" key for the whole load.
 */
using UnityEngine;
using System.Collections;

public class SceneManager : SingletonMonoBehaviour<SceneManager>
{
	private const float	UI_WIGGLE_TIME	= 1f;
	private const float UI_INCREMENT	= 0.1f;
	
	private bool mLoadingLevel;
	private string mLevelName = string.Empty;
	
	protected override void Init ()
	{
		mLevelName = Application.loadedLevelName;
	}
	
	public void LoadLevel (string levelName, bool dismissAllPanels = true, float wiggleTime = UI_WIGGLE_TIME)
	{
		if (mLoadingLevel == true)
		{
			return;
		}
		mLoadingLevel = true;
		// The name is recorded before the load starts, so CurrentLevel already reports the target
		// scene while it is still loading.
		mLevelName = levelName;
		Debug.Log ("Loading level: " + levelName);
		
		if (dismissAllPanels == true)
		{
			NavigationNode.DismissAllPanels ();
		}
		
		StartCoroutine (LoadLevelAsync (levelName, wiggleTime));
	}
	
	private IEnumerator LoadLevelAsync (string levelName, float wiggleTime)
	{
		SingletonMonoBehaviour<PlayerManager>.Instance.BarAnimationReady ("LoadingLevel", false);
		SingletonMonoBehaviour<PlayerManager>.Instance.GrowlReady ("LoadingLevel", false);
		
		AsyncOperation transitionScene = Application.LoadLevelAsync ("TransitionScene");

		// wait until done
		while (!transitionScene.isDone)
		{
			yield return new WaitForEndOfFrame ();
		}
		
		// Free up resources
		yield return Resources.UnloadUnusedAssets ();
		
		AsyncOperation newScene = Application.LoadLevelAdditiveAsync (levelName);
		
		// load next scene and update progress
		while (!newScene.isDone)
		{
			// Real load progress is scaled into 0 to 0.8, which leaves 0.8 to 1.0 for the wiggle
			// loop below.
			TransitionLoader.UpdateProgress (newScene.progress * 0.8f);
			yield return new WaitForEndOfFrame ();
		}
		
		TransitionLoader.UpdateCamera ();
		
		// TUTORIAL HACK
		SingletonMonoBehaviour<TutorialManager>.Instance.LevelChanged (levelName);
		
		// wiggle the progress a bit so it doesn't seem like the
		// drag is dead (currently just wiggles from 80 - 100)
		while (wiggleTime > 0)
		{
			wiggleTime -= UI_INCREMENT;
			// With the default wiggle time of 1, the first pass leaves wiggleTime at 0.9 and gives
			// (0.1 / 1) * 0.2 + 0.8 = 0.82. The final pass, near zero, gives about 1.0.
			float wiggleProgress = ((1f - wiggleTime) / UI_WIGGLE_TIME) * 0.2f + 0.8f;
			TransitionLoader.UpdateProgress (wiggleProgress);
			yield return new WaitForSeconds (UI_INCREMENT);
		}
		
		yield return new WaitForEndOfFrame ();
		
		// make sure we set 100% completeness
		TransitionLoader.UpdateProgress (1);
		TransitionLoader.KillOverlay ();
		
		// The flag is cleared only here, so a load that never reaches this point blocks every
		// later LoadLevel call.
		mLoadingLevel = false;
		SingletonMonoBehaviour<PlayerManager>.Instance.BarAnimationReady ("LoadingLevel", true);
		SingletonMonoBehaviour<PlayerManager>.Instance.GrowlReady ("LoadingLevel", true);
	}
	
	public string CurrentLevel
	{
		get
		{
			return mLevelName;
		}
		set
		{
			mLevelName = value;
		}
	}
	
	public bool IsLoadingLevel
	{
		get
		{
			return mLoadingLevel;
		}
	}
}
