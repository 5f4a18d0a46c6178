/*
 * Runs the login handshake with a web service, and reports each outcome through the
 * OnAuthorizeClient, OnStartSession or OnSessionError events. Init registers the reply handlers
 * with WebServiceManager by service and method name, so replies arrive asynchronously. They do not
 * come back as return values from the request methods. A successful session reply is processed
 * only once game data is ready: it fills the SessionModel and the player, then stores the user id
 * in PlayerPrefs. Pause and resume are also handled here: resuming re-arms news and checks the
 * gesture setup, and pausing schedules idle notifications.
 */
using UnityEngine;

public class SessionManager : SingletonMonoBehaviour<SessionManager>
{
	//DEBUG SETTINGS
	public FingerGesturesInitializer gestureInitializer;
	
	public FingerGestures editorGestures; 
	public FingerGestures desktopGestures; 
	public FingerGestures iosGestures;
	public FingerGestures androidGestures; 
	
	/// <summary>
	/// Emptied by AuthorizeClient and ClearSession, and filled only by a successful AuthorizeClient
	/// reply.
	/// </summary>
	private string mAuthorizationToken = string.Empty;
	
	public delegate void OnAuthorizeClientDelegate ();
	public event OnAuthorizeClientDelegate OnAuthorizeClient;
	
	public delegate void StartSessionDelegate (SessionModel session);
	public event StartSessionDelegate OnStartSession;
	
	public delegate void SessionErrorDelegate ();
	public event SessionErrorDelegate OnSessionError;
	
	private SessionModel mCurrentSession;
	private bool mShowNews = true;
	/// <summary>
	/// Counts resumes on which the gesture object was already present, and is used only for
	/// logging.
	/// </summary>
	private int pauseCount;
	
	protected override void Init ()
	{
		SingletonMonoBehaviour<WebServiceManager>.Instance.AddResponseHandler (OnGetAuthorizationToken, "Mobage", "AuthorizeClient");
		SingletonMonoBehaviour<WebServiceManager>.Instance.AddResponseHandler (StartSessionHandler, "Mobage", "AuthorizeUser");
		// Replies to both AuthorizeUser and StartSession go to the same handler, so both end in
		// the same session setup.
		SingletonMonoBehaviour<WebServiceManager>.Instance.AddResponseHandler (StartSessionHandler, "Player", "StartSession");
	
	}
	
	void OnApplicationPause (bool paused)
	{
		// Resuming while in MainScene re-arms the news flag so news can be shown again.
		if (paused == false && SingletonMonoBehaviour<SceneManager>.Instance.CurrentLevel == "MainScene")
		{
			mShowNews = true;
		}
		
		if (paused == false){
			// Outside the editor, the androidGestures object's name is looked up on every
			// platform.
			var gestures = Application.isEditor ? editorGestures.name : androidGestures.name;
			if(GameObject.Find(gestures) == null){
				// When no object with that name exists, a fresh initializer is created. It is
				// renamed to the prefab's name, dropping the "(Clone)" suffix Unity appends, so
				// the lookup by name finds it on the next resume.
				FingerGesturesInitializer gestInit = Instantiate(gestureInitializer) as FingerGesturesInitializer;
				gestInit.name = gestureInitializer.name;
				Debug.Log("No Finger Gestures detected - Initializing Finger Gesture Initializer");
			}
			else{
				pauseCount++;
				Debug.Log("Finger Gestures active: Pause Count - " + pauseCount);
			}
		}
		
		if(paused){
			//Schedule Notifications!
			SingletonMonoBehaviour<NotificationManager>.Instance.ScheduleNotification(NotificationManager.NotificationType.ThreeDayIdle);
			SingletonMonoBehaviour<NotificationManager>.Instance.ScheduleNotification(NotificationManager.NotificationType.SevenDayIdle);
		}
	}
	
	public bool ShowNews
	{
		get
		{
			return mShowNews;
		}
		set
		{
			mShowNews = value;
		}
	}
	
	public string AuthorizationToken
	{
		get
		{
			return mAuthorizationToken;
		}
	}
	
	public SessionModel CurrentSession
	{
		get
		{
			return mCurrentSession;
		}
	}
	
	//=====================================================================
	// Response Handlers
	//=====================================================================
	
	private System.Collections.IEnumerator HandleStartSessionResponse (WebServiceResponseModel response, System.DateTime timestamp)
	{
		// Waits frame by frame for game data. If it never becomes ready, the reply is never
		// applied and no event fires.
		while (SingletonMonoBehaviour<GameDataManager>.Instance.GameDataReady == false)
		{
			yield return new WaitForEndOfFrame ();
		}
		
		// An existing session object is reused, so a later reply refreshes it instead of replacing
		// it.
		if (mCurrentSession == null)
		{
			mCurrentSession = new SessionModel ();
		}
		
		mCurrentSession.SerializeFrom (response, timestamp);
		
		SingletonMonoBehaviour<PlayerManager>.Instance.SerializePlayer (response.GetSubResponse ("user"), timestamp, true);
		
		// Reads the id from the player that SerializePlayer has just filled in, so this step must
		// stay after that call.
		PlayerPrefs.SetInt ("user_id", SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Id);
		PlayerPrefs.Save ();
		if (OnStartSession != null)
		{
			OnStartSession (mCurrentSession);
		}
	}
	
	public void ClearSession ()
	{
		mAuthorizationToken = string.Empty;
		mCurrentSession = null;
	}
	
	/*
	===========================================================================
	REQUEST 
	===========================================================================
	*/
	
	public void AuthorizeClient ()
	{
		// The token is cleared first, so AuthorizationToken reads empty until the reply arrives.
		mAuthorizationToken = string.Empty;
		SingletonMonoBehaviour<WebServiceManager>.Instance.CallWebService ("Mobage", "AuthorizeClient", false, false, true, true);
	}
	
	public void AuthorizeUser (string authorizationToken, string verifier)
	{
		SingletonMonoBehaviour<WebServiceManager>.Instance.CallWebService ("Mobage", "AuthorizeUser", false, false, true, true, "authorization", authorizationToken, "verifier", verifier );
	}
	
	public void StartSession (int userId)
	{
		// Parameters follow the call as alternating name and value strings, and the client version
		// is sent as a fixed string.
		SingletonMonoBehaviour<WebServiceManager>.Instance.CallWebService ("Player", "StartSession", false, false, true, true, "z", "z", "client_version", "1.0.0", "user_id", userId.ToString ());
	}
	
	private void OnGetAuthorizationToken (bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if (success == true)
		{
			mAuthorizationToken = response.GetString ("authorization");
			if (OnAuthorizeClient != null)
			{
				OnAuthorizeClient ();
			}
		}
		else
		{
			// On failure the token stays empty and only the error event fires.
			if (OnSessionError != null)
			{
				OnSessionError ();
			}
		}
	}
	
	private void StartSessionHandler (bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if (success == true)
		{
			StartCoroutine (HandleStartSessionResponse (response, timestamp));
		}
		else
		{
			if (OnSessionError != null)
			{
				OnSessionError ();
			}
		}
	}
	
}
