/*
 * Tracks tutorial progress and enforces its UI restrictions in the main scene. GetTutorialResponse
 * sets step numbers from canned responses. SerializeTutorial takes server replies that list
 * transform paths of objects to hide or grey, plus an indicator state for market items. The paths
 * are resolved under the UI camera's "Anchor" child. While the tutorial is active in MainScene,
 * Update then reapplies the hidden and grey settings every frame. On completion, a value
 * proposition screen is shown, and clicking it returns to LoginScene and resets the map positions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialManager : SingletonMonoBehaviour<TutorialManager>
{
	#region private data

	private bool mTutorialCompleted = false;
	/// <summary>
	/// -1 means the tutorial has not started, since InTutorial requires a step of at least 0.
	/// </summary>
	private int mTutorialStep = -1;
	
	/// <summary>
	/// Raw path lists are kept so LevelChanged can resolve them again each time MainScene loads.
	/// </summary>
	private BetterList<ArrayList> mHiddenObjectsResponse = null;
	private BetterList<GameObject> mHiddenObjects = new BetterList<GameObject>();
	
	private BetterList<ArrayList> mGreyedObjectsResponse = null;
	private BetterList<GameObject> mGreyedObjects = new BetterList<GameObject>();
	
	private string mIndicatorState = "none";
	
	private DDValueProposition valueProposition = null;
	#endregion
	
	
	protected override void Init ()
	{
		SingletonMonoBehaviour<PlayerManager>.Instance.OnGetFunnel += OnGetFunnel;
	}
	
	private void Update ()
	{
		//hide geyed objects that shouldn't be displayed
		if (SingletonMonoBehaviour<SceneManager>.Instance.CurrentLevel == "MainScene" && InTutorial)
		{
			// Runs every frame, so objects that other code switches back on are reset while the
			// tutorial lasts.
			for (int i = 0; i < mHiddenObjects.size; i++)
			{
				NGUITools.SetActive (mHiddenObjects[i], false);
			}

			for (int i = 0; i < mGreyedObjects.size; i++)
			{
				UIGreyer.EnableGrey (mGreyedObjects[i], false);
			}
		}
	}
	
	// callback for when level change has occurred
	public void LevelChanged (string levelName)
	{
		if (levelName == "MainScene")
		{
			StartCoroutine (SetHiddenObjects ());
			StartCoroutine (SetGreyedObjects ());
		}
		else
		{
			// Leaving MainScene drops the resolved objects, which belonged to the unloaded scene,
			// but keeps the raw path lists.
			mHiddenObjects.Clear ();
			mGreyedObjects.Clear ();
		}
	}
	
	public int TutorialStep
	{
		get
		{
			return mTutorialStep;
		}
		set
		{
			mTutorialStep = value;
		}
	}
	
	public bool InTutorial
	{
		get
		{
			// For example, step 3 that is not yet completed gives true, while completion gives
			// false whatever the step is.
			return mTutorialStep >= 0 && !mTutorialCompleted;
		}
	}
	
	public bool TutorialCompleted
	{
		get
		{
			return mTutorialCompleted;
		}
	}	
	#region Webservice

	public bool GetTutorialResponse (string serviceName, string methodName, Dictionary<string, string> parameters, ref string response)
	{
		TutorialResponseModel responseModel;

		if (SingletonMonoBehaviour<GameDataManager>.Instance.TutorialDict.GetTutorialResponse (serviceName, methodName, parameters, out responseModel))
		{	
			// Index 100 leaves the step unchanged and sends no funnel event. Any other index, such
			// as 4, sets the step to 4 and sends "TUT-4".
			if (responseModel.Index != 100)
			{
				mTutorialStep = responseModel.Index;
				string step = "TUT-" + mTutorialStep;
				SingletonMonoBehaviour<PlayerManager>.Instance.SendFunnel(step);
			}
			
			// The text is returned through the ref parameter, and a false result leaves that
			// parameter untouched.
			response = responseModel.Response.ToString ();
			return true;
		}

		return false;
	}
	
	public void SerializeTutorial (WebServiceResponseModel response, System.DateTime timestamp)
	{
		if (response.HasKey("completed"))
		{
			// The key's presence alone starts completion, whatever its value.
			StartCoroutine( LoadWhenReady ());
		}
		
		//array of array of objects to find
		if (response.HasKey ("hidden_objects"))
		{
			mHiddenObjectsResponse = response.GetArray<ArrayList>("hidden_objects");
			StartCoroutine (SetHiddenObjects ());
		}
		
		//array of array of objects to find
		if (response.HasKey ("greyed_objects"))
		{
			mGreyedObjectsResponse = response.GetArray<ArrayList>("greyed_objects");
			StartCoroutine (SetGreyedObjects ());
		}
		
		if (response.HasKey ("indicator_state"))
		{
			mIndicatorState = response.GetString("indicator_state");
			
			// Either buy state refreshes every market item shown under "Panel/Inventory".
			if (mIndicatorState == "buy_potion" || mIndicatorState == "buy_gun")
			{
				// Fresh Inventory Item Refresh
				GameObject go = GameObject.Find ("Panel/Inventory");
				if (go != null)
				{
					foreach (UIMarketItem item in go.GetComponentsInChildren<UIMarketItem> ())
					{
						item.UpdateDisplay(true);
					}
				}
			}
			
			GameObject g = GameObject.Find ("Panel Market");
			
			if (g != null)
			{
				// The weapon indicator turns on only for "buy_gun", and turns off for every other
				// state.
				g.GetComponent<UIMarketManager>().EnableWeaponIndicator(mIndicatorState == "buy_gun");
			}
			
		}
	}

	public void SkipTutorialHACK ()
	{
		mTutorialCompleted = true;
		// Passing force skips the wait for MissionManager.
		StartCoroutine (LoadWhenReady (true));
	}
	
	#endregion // Webservice
	
	private IEnumerator SetHiddenObjects ()
	{
		// The tutorial check runs once at the start, so when the tutorial is not active, the
		// stored lists stay as they were.
		if (!InTutorial)
		{
			yield break;
		}
		while (UICamera.mainCamera == null)
		{
			yield return new WaitForEndOfFrame ();
		}
		if (SingletonMonoBehaviour<SceneManager>.Instance.CurrentLevel == "MainScene" && mHiddenObjectsResponse != null)
		{
			Debug.Log (this + ": Setting hidden objects.");
			// Previously hidden objects are shown again before the new list is resolved, so
			// anything dropped from the new list becomes visible.
			for (int i = 0; i < mHiddenObjects.size; i++)
			{
				NGUITools.SetActive (mHiddenObjects[i], true);
			}
			
			mHiddenObjects.Clear ();
			FindObjects(mHiddenObjectsResponse, ref mHiddenObjects);
		}
		else
		{
			Debug.Log (this + ": Failed to set hidden objects.");
		}
	}

	private IEnumerator SetGreyedObjects ()
	{
		if (!InTutorial)
		{
			yield break;
		}
		while (UICamera.mainCamera == null)
		{
			yield return new WaitForEndOfFrame ();
		}
		if (SingletonMonoBehaviour<SceneManager>.Instance.CurrentLevel == "MainScene" && mGreyedObjectsResponse != null)
		{
			Debug.Log (this + ": Setting greyed objects.");
			
			for (int i = 0; i < mGreyedObjects.size; i++)
			{
				UIGreyer.EnableGrey (mGreyedObjects[i], true);
				
			}
			
			mGreyedObjects.Clear ();
			FindObjects(mGreyedObjectsResponse, ref mGreyedObjects);
		}
		else
		{
			Debug.Log (this + ": Failed to set greyed objects.");
		}
	}
	
	private void FindObjects(BetterList<ArrayList> response, ref BetterList<GameObject> objects)
	{
		// Callers wait until mainCamera exists before reaching here.
		Transform tutorialAnchor = UICamera.mainCamera.transform.FindChild ("Anchor");	
		//get lists of target objects from response model
		// each objectString represents a list of transform names

		for (int j = 0; j < response.size; j++)
		{
			ArrayList objectString = response[j];
			// Each path is walked from Anchor one name per level. For example, ["Panel", "Button"]
			// finds Anchor/Panel/Button. A missing link leaves target null and skips that entry.
			// Results are appended, so callers clear the list first.
			Transform target = tutorialAnchor;

			for (int i = 0; i < objectString.Count; i++)
			{
				if (target != null)
				{
					target = target.FindChild (objectString[i] as string);
				}
			}
			
			if (target != null)
			{	
				objects.Add (target.gameObject);
			}
		}
	}
	
	private IEnumerator  LoadWhenReady (bool force = false)
	{
		// defer the top level level load until all settings are applied
		// and button state is ready
		while (!force && !SingletonMonoBehaviour<MissionManager>.Instance.IsReady (false))
		{
			yield return new WaitForEndOfFrame ();
		}
		
		mTutorialCompleted = true;
		
		valueProposition = DDValueProposition.Show();
		// The click handler unsubscribes itself and releases the screen.
		valueProposition.ClickCallback += ValuePropositionClicked;
		
		SingletonMonoBehaviour<LocationManager>.Instance.ClearMap();
	}
	
	void ValuePropositionClicked()
	{
		valueProposition.ClickCallback -= ValuePropositionClicked;
		Destroy(valueProposition);
		valueProposition = null;
		
		// After returning to the login scene, the map and player placement is reset to the board
		// defaults.
		SingletonMonoBehaviour<SceneManager>.Instance.LoadLevel ("LoginScene");
		
		SingletonMonoBehaviour<LocationManager>.Instance.CurrentMapPosition = DDMapBoard.DEFAULT_MAP_POSITION;
		SingletonMonoBehaviour<LocationManager>.Instance.CurrentPlayerPosition = DDMapBoard.DEFAULT_PLAYER_POSITION;
		SingletonMonoBehaviour<LocationManager>.Instance.CurrentPlayerScale = DDMapBoard.DEFAULT_PLAYER_SCALE;
	}
	
	public string IndicatorState
	{
		get { return mIndicatorState; }
	}

	private void OnDestroy ()
	{
		// Unsubscribes so PlayerManager stops calling into this destroyed object.
		SingletonMonoBehaviour<PlayerManager>.Instance.OnGetFunnel -= OnGetFunnel;
	}

	private void OnGetFunnel ()
	{
	}
}
