using UnityEngine;
using System.Collections;

/// <summary>
/// Loading screen: picks a splash, logs in to Mobage, starts the session, waits for game data and
/// map, then loads MainScene.
/// </summary>
public class DDLoadingScript : MonoBehaviour {
	
	public UILabel loadingLabel;
	public UILabel versionLabel;
	public UITexture splash;
	public Texture splash480;
	public Texture splash960;
	public Texture splash1136;
	public Texture splash1024;
	public Texture splash2048;
	
	bool mRetryPending = false;
	bool mLoadStarted = false;
	
	// Use this for initialization
	IEnumerator Start () {
		Resources.UnloadUnusedAssets();
		// Keeps the device awake through the long login and data wait.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// Load the correct splash screen for the game based on Screen size res
		switch(Screen.height) {
		case 480 :
			splash.mainTexture = splash480;
			break;
		case 960 :
			splash.mainTexture = splash960;
			break;
		case 1136 :
			splash.mainTexture = splash1136;
			break;
		case 1024 :
			splash.mainTexture = splash1024;
			break;
		case 2048 :
			splash.mainTexture = splash2048;
			break;
		default :
			splash.mainTexture = splash960;
			break;
		}
		
		// All four handlers are removed in OnDestroy; both error events share the same delayed
		// retry.
		SingletonMonoBehaviour<MobageManager>.Instance.OnAuthorizeToken += OnMobageAuthorizeToken;
		SingletonMonoBehaviour<MobageManager>.Instance.OnAuthorizeTokenError += Retry;
		SingletonMonoBehaviour<SessionManager>.Instance.OnStartSession += OnStartSession;
		SingletonMonoBehaviour<SessionManager>.Instance.OnSessionError += Retry;
		
		// Load Intro Video and don't request data
		if(SingletonMonoBehaviour<SceneManager>.Instance.CurrentLevel == "LoadingScene") {
			Handheld.PlayFullScreenMovie("intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
			yield break;
		}

		yield return StartCoroutine(LoadGame());
	}
	
	void OnDestroy()
	{
		SingletonMonoBehaviour<MobageManager>.Instance.OnAuthorizeToken -= OnMobageAuthorizeToken;
		SingletonMonoBehaviour<MobageManager>.Instance.OnAuthorizeTokenError -= Retry;
		SingletonMonoBehaviour<SessionManager>.Instance.OnStartSession -= OnStartSession;
		SingletonMonoBehaviour<SessionManager>.Instance.OnSessionError -= Retry;
	}
	
	/// <summary>
	/// Unity runs OnApplicationPause as a coroutine; resuming starts the load sequence only if Start has not already done so.
	/// </summary>
	IEnumerator OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			Resources.UnloadUnusedAssets();
			if (!mLoadStarted)
			{
				yield return StartCoroutine(LoadGame());
			}
		}
	}
	
	void SetLabel(string text)
	{
		loadingLabel.text = text;
	}
	
	IEnumerator LoadGame()
	{
		mLoadStarted = true;
		// Following checks should be in order due to dependencies
		versionLabel.text = "1.0.5";
		
		Debug.Log("Has user_id in PlayerPrefs: " + PlayerPrefs.HasKey("user_id"));
		Debug.Log("Is tutorial completed: " + SingletonMonoBehaviour<TutorialManager>.Instance.TutorialCompleted);
		
		// A new user with no stored id and no finished tutorial skips login and goes straight to
		// the tutorial.
		if (!PlayerPrefs.HasKey("user_id") && !SingletonMonoBehaviour<TutorialManager>.Instance.TutorialCompleted)
		{
			Debug.Log("No save file found. Starting tutorial...");
				
			SetLabel("You Find Yourself In A Dangerous And Unforgiving World...");
			
			SingletonMonoBehaviour<PlayerManager>.Instance.GetFunnel();	// Get First Funnel id for Tutorial
	
			// Get Tutorial game data over first
			SingletonMonoBehaviour<GameDataManager>.Instance.ReadyForCheckTableVersion = true;
			// Waits each frame until game data is ready; there is no timeout.
			while (!SingletonMonoBehaviour<GameDataManager>.Instance.GameDataReady)
			{
				yield return new WaitForEndOfFrame();
			}
			
			// Must come after game data loads so the tutorial does not step over buttons.
			SingletonMonoBehaviour<TutorialManager>.Instance.TutorialStep = 0;  // this needs to be down here after Dialogue DLC is finished so we don't step over buttons
			SingletonMonoBehaviour<LocationManager>.Instance.RefreshGameboard(false, false);
			
			LoadMainScene();
			yield break;
		}
		
		SingletonMonoBehaviour<SessionManager>.Instance.AuthorizeClient();
		SingletonMonoBehaviour<MobageManager>.Instance.Login();
		
		SingletonMonoBehaviour<PlayerManager>.Instance.SendFunnel("LOG-001");
		
		StartCoroutine(MobageAuthorize());
	}
	
	private IEnumerator MobageAuthorize()
	{
		SetLabel("Sequencing Hunter DNA");
		// Needs both the server token and the Mobage login before the token can be authorized.
		while (SingletonMonoBehaviour<SessionManager>.Instance.AuthorizationToken == string.Empty || !SingletonMonoBehaviour<MobageManager>.Instance.IsLoggedIntoMobage)
		{
			yield return new WaitForEndOfFrame();
		}
		
		SingletonMonoBehaviour<MobageManager>.Instance.AuthorizeToken(SingletonMonoBehaviour<SessionManager>.Instance.AuthorizationToken);
	}
	
	private void OnMobageAuthorizeToken(string verifier)
	{
		SetLabel("Establishing ShadowNET Connection");
		StartCoroutine(StartSession(verifier));
	}
	
	private IEnumerator StartSession(string verifier)
	{
		// Game data must be ready before the session is authorized.
		SingletonMonoBehaviour<GameDataManager>.Instance.ReadyForCheckTableVersion = true;
		while (!SingletonMonoBehaviour<GameDataManager>.Instance.GameDataReady)
		{
			yield return new WaitForEndOfFrame();
		}
		
		SingletonMonoBehaviour<SessionManager>.Instance.AuthorizeUser(SingletonMonoBehaviour<SessionManager>.Instance.AuthorizationToken, verifier);
	}
	
	private void OnStartSession(SessionModel session)
	{
		StartCoroutine(FinishLoading());
	}
	
	private void Retry()
	{
		StartCoroutine(DelayedRetry(3.0f));
	}
	
	private IEnumerator DelayedRetry(float delay)
	{
		// Concurrent errors collapse into one retry, so a failed login and session retry every 3
		// seconds at most once.
		if (mRetryPending)
		{
			yield break;
		}
		
		mRetryPending = true;
		yield return new WaitForSeconds(delay);
		mRetryPending = false;
		
		SingletonMonoBehaviour<SessionManager>.Instance.AuthorizeClient();
		SingletonMonoBehaviour<MobageManager>.Instance.Login();		
		StartCoroutine(MobageAuthorize());
	}
	
	private IEnumerator FinishLoading()
	{
		// Load Gameboard
		SingletonMonoBehaviour<LocationManager>.Instance.RefreshGameboard(false, false);
		
		// Wait until we get Gameboard set or gps data from Foursquare
		while (SingletonMonoBehaviour<LocationManager>.Instance.CurrentMap == null || !SingletonMonoBehaviour<ResourceManager>.Instance.FileListInitialized)
		{
			if (SingletonMonoBehaviour<FoursquareManager>.Instance.State == FoursquareManager.FSDataState.Initializing)
			{
				SetLabel("Geo-Mapping Demonic Ruptures");
			}
			else if (SingletonMonoBehaviour<LocationManager>.Instance.CurrentMap == null)
			{
				SetLabel("Visualizing Hunter Position");
			}
			else if (!SingletonMonoBehaviour<ResourceManager>.Instance.FileListInitialized)
			{
				SetLabel("Optimizing Virtual Integration");
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		SetLabel("Recalibrating Hunter Connectivity");
		LoadMainScene();
	}
	
	private void LoadMainScene()
	{
		// Yield for one frame to make sure that live objects are initialized
		StartCoroutine(DelayedLoadMainScene());
	}
	
	private IEnumerator DelayedLoadMainScene()
	{
		// Waits one frame so live objects are initialized before the scene change, and for the load that
		// brought up the login scene to end, since SceneManager drops a load asked for during another.
		yield return new WaitForEndOfFrame();
		while (SingletonMonoBehaviour<SceneManager>.Instance.IsLoadingLevel)
		{
			yield return new WaitForEndOfFrame();
		}
		
		SingletonMonoBehaviour<SceneManager>.Instance.LoadLevel("MainScene", true, 1);
	}
}
