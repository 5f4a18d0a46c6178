/*
 * Sends game requests to the server as form-encoded POSTs from coroutines and passes each parsed
 * reply to handlers registered under a "service/method" key. Each CallWebService overload builds a
 * parameter dictionary and starts SendRequest. SendRequest adds the token, platform and a running
 * sequence number, can show a loading overlay, and either uses a canned tutorial reply or waits on
 * HTTP, resending every RETRY_TIME seconds if asked. A parsed reply updates the player, map,
 * script, tutorial and clearing-bonus managers, then runs error handling, and only then calls the
 * matching handlers. Session-expired, upgrade and maintenance errors clear the session and load
 * the login scene.
 */
using System.Collections;
using System.Collections.Generic;
using Ionic.Zlib;
using UnityEngine;
using DralaVia.Web;

public class WebServiceManager : SingletonMonoBehaviour<WebServiceManager> {
	/// <summary>
	/// Handlers receive the reply's success flag and the "content" sub-response, which is an empty
	/// model when it is absent or the transport failed. SendRequest always passes DateTime.MinValue
	/// as the timestamp.
	/// </summary>
	public delegate void ResponseHandlerDelegate(bool success, WebServiceResponseModel response, System.DateTime timestamp);
	
	/// <summary>
	/// Seconds to wait before a timed-out request is resent. It is counted down in 0.1 s polls, so
	/// a resend comes after about 300 polls.
	/// </summary>
	public static float RETRY_TIME = 30.0f;

	/// <summary>
	/// Maps "service/method" to a BetterList of handlers. A key stays only while its list is
	/// non-empty, because both removal methods drop a key once its list is emptied.
	/// </summary>
	private Hashtable mResponseHandlers;
	
	/// <summary>
	/// These guard flags keep a logout or popup from repeating. mUpgradeRequired and
	/// mSystemMaintenance stay set until their popup callback clears them.
	/// </summary>
	private bool mSessionExpired;
	private bool mUpgradeRequired;
	private bool mSystemMaintenance = false;
	/// <summary>
	/// URL taken from an upgrade_required reply and opened later by OnUpgradeRequiredError.
	/// </summary>
	private string mUpdateUrl;
	
	/// <summary>
	/// Sent as client_sequence. It starts at a random value from 0 to int.MaxValue - 1 and rises by
	/// one for each request that passes the token check.
	/// </summary>
	private int mSequenceNumber;
	
	private static Dictionary<string, int> gd;
	
	protected override void Init() {
		mResponseHandlers = new Hashtable();
		mSequenceNumber = Random.Range(0, int.MaxValue);
		ConnectionMonitor.CheckInternetReachability(this);
	}
	
	public void AddResponseHandler(ResponseHandlerDelegate responseHandler, 
		string serviceName, string methodName) {
		// This uses the same key format that SendRequest matches against the reply's "request"
		// field.
		var key = string.Format("{0}/{1}", serviceName, methodName);
		if (mResponseHandlers.ContainsKey(key)) {
			var handlers = mResponseHandlers[key] as BetterList<ResponseHandlerDelegate>;
			// A handler is stored at most once per key, so registering it twice still gets one
			// call per reply.
			if (!handlers.Contains(responseHandler)) {
				handlers.Add(responseHandler);
			}
		} else {
			var handlers = new BetterList<ResponseHandlerDelegate>();
			handlers.Add(responseHandler);
			mResponseHandlers.Add(key, handlers);
		}
	}
	
	public void RemoveResponseHandler(ResponseHandlerDelegate responseHandler) {
		// Keys are collected first and removed after the loop, because removing from a Hashtable
		// while enumerating its keys throws.
		var removeKeys = new BetterList<string>();
		foreach (string key in mResponseHandlers.Keys) {
			var handlers = mResponseHandlers[key] as BetterList<ResponseHandlerDelegate>;
			handlers.Remove(responseHandler);
			if (handlers.size == 0) {
				removeKeys.Add(key);
			}
		}
		for (var i=0; i < removeKeys.size; i++) {
			mResponseHandlers.Remove(removeKeys[i]);
		}
	}
	
	public void RemoveResponseHandler(ResponseHandlerDelegate responseHandler, 
		string serviceName, string methodName) {
		// Detaches the handler from this one key only and leaves its other registrations in place.
		var key = string.Format("{0}/{1}", serviceName, methodName);
		if (mResponseHandlers.ContainsKey(key)) {
			var handlers = mResponseHandlers[key] as BetterList<ResponseHandlerDelegate>;
			handlers.Remove(responseHandler);
			if (handlers.size == 0) {
				mResponseHandlers.Remove(key);
			}
		}
	}
	
	public void CallWebService(string serviceName, string methodName) {
		// Unity cannot start a coroutine on an inactive object, so the call is dropped here and no
		// handler is told.
		if (!gameObject.active) return;
		// The defaults are: show the overlay, require a token, no retry, and show errors.
		StartCoroutine(SendRequest(serviceName, methodName, new Dictionary<string, string>(), true, true, false, false));
	}
	
	public void CallWebService(string serviceName, string methodName, 
			params string[] keyValuePairs) {
		if (!gameObject.active) return;
		var parameters = new Dictionary<string, string>();
		// Arguments are read as alternating keys and values. An odd trailing key is ignored:
		// ("a","1","b") stops at i=2 because 2 < 2 fails, so only a=1 is sent. A repeated key
		// makes Dictionary.Add throw.
		for (var i=0; i < keyValuePairs.Length - 1; i+=2) {
			parameters.Add(keyValuePairs[i], keyValuePairs[i+1]);
		}
		StartCoroutine(SendRequest(serviceName, methodName, parameters, true, true, false, false));
	}
	
	public void CallWebService(string serviceName, string methodName, 
			bool showLoadingOverlay) {
		if (!gameObject.active) return;
		StartCoroutine(SendRequest(serviceName, methodName, new Dictionary<string, string>(), showLoadingOverlay, true, false, false));
	}
	
	public void CallWebService(string serviceName, string methodName, 
			bool showLoadingOverlay, params string[] keyValuePairs) {
		if (!gameObject.active) return;
		var parameters = new Dictionary<string, string>();
		for (var i=0; i < keyValuePairs.Length - 1; i+=2) {
			parameters.Add(keyValuePairs[i], keyValuePairs[i+1]);
		}
		StartCoroutine(SendRequest(serviceName, methodName, parameters, showLoadingOverlay, true, false, false));
	}
	
	public void CallWebService(string serviceName, string methodName, 
			bool showLoadingOverlay, bool checkForToken) {
		if (!gameObject.active) return;
		StartCoroutine(SendRequest(serviceName, methodName, new Dictionary<string, string>(), showLoadingOverlay, checkForToken, false, false));
	}
	
	public void CallWebService(string serviceName, string methodName, 
			bool showLoadingOverlay, bool checkForToken, params string[] keyValuePairs) {
		if (!gameObject.active) return;
		var parameters = new Dictionary<string, string>();
		for (var i=0; i < keyValuePairs.Length - 1; i+=2) {
			parameters.Add(keyValuePairs[i], keyValuePairs[i+1]);
		}
		StartCoroutine(SendRequest(serviceName, methodName, parameters, showLoadingOverlay, checkForToken, false, false));
	}
	
	public void CallWebService(string serviceName, string methodName, 
			bool showLoadingOverlay, bool checkForToken, 
			bool retryOnTimeout) {
		if (!gameObject.active) return;
		StartCoroutine(SendRequest(serviceName, methodName, new Dictionary<string, string>(), showLoadingOverlay, checkForToken, retryOnTimeout, false));
	}
	
	public void CallWebService(string serviceName, string methodName, 
			bool showLoadingOverlay, bool checkForToken, 
			bool retryOnTimeout, params string[] keyValuePairs) {
		if (!gameObject.active) return;
		var parameters = new Dictionary<string, string>();
		for (var i=0; i < keyValuePairs.Length - 1; i+=2) {
			parameters.Add(keyValuePairs[i], keyValuePairs[i+1]);
		}
		StartCoroutine(SendRequest(serviceName, methodName, parameters, showLoadingOverlay, checkForToken, retryOnTimeout, false));
	}
	
	public void CallWebService(string serviceName, string methodName, 
			bool showLoadingOverlay, bool checkForToken, 
			bool retryOnTimeout, bool suppressErrors) {
		if (!gameObject.active) return;
		StartCoroutine(SendRequest(serviceName, methodName, new Dictionary<string, string>(), showLoadingOverlay, checkForToken, retryOnTimeout, suppressErrors));
	}
	
	public void CallWebService(string serviceName, string methodName, 
			bool showLoadingOverlay, bool checkForToken, 
			bool retryOnTimeout, bool suppressErrors,
			params string[] keyValuePairs) {
		if (!gameObject.active) return;
		var parameters = new Dictionary<string, string>();
		for (var i=0; i < keyValuePairs.Length - 1; i+=2) {
			parameters.Add(keyValuePairs[i], keyValuePairs[i+1]);
		}
		StartCoroutine(SendRequest(serviceName, methodName, parameters, showLoadingOverlay, checkForToken, retryOnTimeout, suppressErrors));
	}
	
	private IEnumerator SendRequest(string serviceName, string methodName, 
			Dictionary<string, string> parameters, bool showLoadingOverlay, 
			bool checkForToken, bool retryOnTimeout, bool suppressErrors) {
		// dataDict becomes the request body. dataString is only a log line, with the token masked.
		var dataDict = new Dictionary<string, string>();
		var dataString = string.Empty;
		// With no session and a token required, the request is dropped unless the tutorial is
		// running. On this abort no handler is called and no sequence number is used.
		if (checkForToken && 
			SingletonMonoBehaviour<SessionManager>.Instance.CurrentSession == null &&
			!SingletonMonoBehaviour<TutorialManager>.Instance.InTutorial) {
			Debug.Log(this + "> Aborting request due to having no token.");
			yield break;
		}
		// The token is attached whenever a session exists, even when checkForToken is false.
		if (SingletonMonoBehaviour<SessionManager>.Instance.CurrentSession != null) {
			AddData("token", SingletonMonoBehaviour<SessionManager>.Instance.CurrentSession.Token, 
				ref dataDict, ref dataString);
		}
		AddData("client_platform", "android",
			ref dataDict, ref dataString);
		AddData("client_sequence", mSequenceNumber.ToString(), ref dataDict, ref dataString);

		mSequenceNumber++;
		// Caller parameters come after the fixed fields. A caller key that is already present,
		// such as client_platform, makes AddData throw and ends the coroutine.
		foreach (string key in parameters.Keys) {
			AddData(key, parameters[key], ref dataDict, ref dataString);
		}
		Debug.Log ("WS Data: " + dataString);
		string url = string.Format("{0}/{1}/{2}/{3}/", "https://app.game.example",
			"1.0.5", serviceName, methodName);
		if (showLoadingOverlay) {
			LoadingOverlay.Show();
		}
		JSONObject json = null;
		Debug.Log("[" + System.DateTime.Now + "] WS REQUEST: Url=\"" + url.ToString() + "\"");
		var tutorialResponseExists = false;
		// During the tutorial, a canned reply for this service, method and parameters replaces the
		// network call. When there is none, the code falls through to a real request.
		if (SingletonMonoBehaviour<TutorialManager>.Instance.InTutorial) {
			string tutorialResponse = string.Empty;
			tutorialResponseExists = SingletonMonoBehaviour<TutorialManager>.Instance.GetTutorialResponse(serviceName, methodName, parameters, ref tutorialResponse);
			if (tutorialResponseExists) {
				Debug.Log("[" + System.DateTime.Now + "] WS RESPONSE: " + tutorialResponse);
				json = new JSONObject(tutorialResponse);
			}
		}
		if (!SingletonMonoBehaviour<TutorialManager>.Instance.InTutorial || !tutorialResponseExists) {
			var request = CreateHTTPRequest(url, dataDict);
			request.Send();
			// Polls every 0.1 s. When the countdown reaches zero, the request is rebuilt from
			// dataDict with client_retry set to the seconds part (0–59) of the time since the
			// first send, about 30 at the first resend. It is then sent again and the countdown
			// restarts.
			if (retryOnTimeout) {
				var retryTime = RETRY_TIME;
				var timestamp = System.DateTime.Now;
				while (request.exception != null || !request.isDone) {
					yield return new WaitForSeconds(0.1f);
					retryTime -= 0.1f;
					if (retryTime <= 0.0f) {
						if (request.exception != null) {
							Debug.Log ("Request Error: " + request.exception.Message);
						}
						retryTime = RETRY_TIME;
						var retryDelta = System.DateTime.Now - timestamp;
						if (dataDict.ContainsKey("client_retry")) {
							dataDict["client_retry"] = retryDelta.Seconds.ToString();
						} else {
							dataDict.Add("client_retry", retryDelta.Seconds.ToString());
						}
						Debug.Log("WS Data (Retry): " + dataString + "client_retry=" + retryDelta.Seconds + "|");
						request = CreateHTTPRequest(url, dataDict);
						request.Send();
						Debug.Log("[" + System.DateTime.Now + "] WS RETRY: Url=\"" + url.ToString() + "\"");
					}
				}
			} else {
				// Without retry, the single request is awaited frame by frame.
				while (!request.isDone) {
					yield return new WaitForEndOfFrame();
				}
			}
			
			// On a transport exception, handlers for the requested service/method are called with
			// success false, an empty model and DateTime.MinValue. No manager state is updated.
			if (request.exception != null) {
				Debug.Log ("Request Error: " + request.exception.Message);
				if (showLoadingOverlay) {
					LoadingOverlay.Hide();
				}
				var failedKey = string.Format("{0}/{1}", serviceName, methodName);
				if (mResponseHandlers.ContainsKey(failedKey)) {
					var failedHandlers = mResponseHandlers[failedKey] as BetterList<ResponseHandlerDelegate>;
					var emptyResponse = new WebServiceResponseModel(new JSONObject());
					for (var f=0; f < failedHandlers.size; f++) {
						failedHandlers[f](false, emptyResponse, System.DateTime.MinValue);
					}
				}
				yield break;
			} else if (request.response.status != 200) {
				string errorResponseText = request.response.Text;
				Debug.Log(this + "> Error: [" + request.response.status + "] " + errorResponseText);
				// A 503 shows the maintenance popup only once until OnSystemMaintenanceError
				// clears the flag. Every 503 ends the coroutine here.
				if (request.response.status == 503) {
					if (!mSystemMaintenance) {
						GenericPopup.Show(SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["ui_System_Maintenance_title"], SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["ui_System_Maintenance_message"], OnSystemMaintenanceError);
						mSystemMaintenance = true;
					}
					yield break;
				}
			} else {
				var responseText = request.response.Text;
				Debug.Log("[" + System.DateTime.Now + "] WS RESPONSE: " + responseText);
				json = new JSONObject(responseText);
			}
		}
		
		if (showLoadingOverlay) {
			LoadingOverlay.Hide();
		}
		if (json != null) {
			var jsonResponse = new WebServiceResponseModel(json);
			// All of the following needs a top-level "response" object. Without one, nothing is
			// applied and no handler runs.
			var mainResponse = jsonResponse.GetSubResponse("response");
			if (mainResponse != null) {
				var success = mainResponse.GetBool("success");
				// This value is never reassigned, so every serializer and handler gets
				// DateTime.MinValue.
				var timestamp = System.DateTime.MinValue;
				if (mainResponse.Keys.Contains("system_epoch")) {
					System.DateTime systemEpoch = mainResponse.GetDateTime("system_epoch");
					SingletonMonoBehaviour<GameDataManager>.Instance.CheckSystemEpoch(systemEpoch);
				}
				// Managers are updated before any handler runs, so handlers see the state from
				// this reply.
				var playerResponse = mainResponse.GetSubResponse("player");
				if (playerResponse != null) {
					SingletonMonoBehaviour<PlayerManager>.Instance.SerializePlayer(playerResponse, timestamp, true);
				}
				var gameboardResponse = mainResponse.GetSubResponse("gameboard");
				if (gameboardResponse != null) {
					SingletonMonoBehaviour<LocationManager>.Instance.SerializeMap(gameboardResponse, timestamp, false);
				}
				var scriptResponse = mainResponse.GetArray<WebServiceResponseModel>("script");
				if (scriptResponse != null) {
					SingletonMonoBehaviour<MissionManager>.Instance.SerializeScript(scriptResponse, timestamp);
				}
				var tutorialResponse = mainResponse.GetSubResponse("tutorial");
				if (tutorialResponse != null) {
					SingletonMonoBehaviour<TutorialManager>.Instance.SerializeTutorial(tutorialResponse, timestamp);
				}
				var clearBonusResponse = mainResponse.GetSubResponse("clearing_bonus");
				if (clearBonusResponse != null) {
					SingletonMonoBehaviour<PlayerManager>.Instance.SerializeClearingBonus(clearBonusResponse, timestamp);
				}
				var contentResponse = mainResponse.GetSubResponse("content");
				// A missing content block is replaced by an empty model, so handlers never get
				// null.
				if (contentResponse == null) {
					contentResponse = new WebServiceResponseModel(new JSONObject());
				}
				// An error_code takes priority over the success flag, and HandleResponseErrors
				// decides whether handlers still run. Without a code, a false success only shows
				// the server-error popup (unless suppressed), and handlers still run with success
				// false.
				bool terminatingError = false;
				if (mainResponse.HasKey("error_code")) {
					terminatingError = HandleResponseErrors(mainResponse, suppressErrors);
				} else if (!success) {
					if (!suppressErrors) {
						GenericPopup.ShowServerError(string.Empty, mainResponse, null);
					}
				}
				// Handlers are found by the reply's own "request" field with backslashes removed,
				// not by the service/method that was called.
				string requestKey = jsonResponse.GetString("request").Replace("\\", string.Empty);
				if (mResponseHandlers.ContainsKey(requestKey) && !terminatingError) {
					var handlers = mResponseHandlers[requestKey] as BetterList<ResponseHandlerDelegate>;
					for (var i=0; i < handlers.size; i++) {
						var handler = handlers[i];
						handler(success, contentResponse, timestamp);
					}
				}
			}
		}
	}	
		
		private void AddData(string key, string value, ref Dictionary<string, string> dict, ref string dataString) {
			dict.Add(key, value);
			// For example, the log line reads token=***|client_platform=android| while the real
			// token goes into dict.
			dataString += key + "=" + (key == "token" ? "***" : value) + "|";
		}
		
		/// <summary>
		/// Builds a POST with cookies off and gzip accepted. Only values are URL-escaped; keys are
		/// sent as they are.
		/// </summary>
		private HTTP.Request CreateHTTPRequest(string url, Dictionary<string, string> data) {
			var request = new HTTP.Request("POST", url, false);
			request.enableCookies = false;
			request.acceptGzip = true;
			request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
			request.AddHeader("User-Agent", "android");
			
			// Each pair is prefixed with "&" and the first one is cut off, so {client_platform:
			// android, client_sequence: 7} gives client_platform=android&client_sequence=7. An
			// empty dictionary leaves the body unset.
			if (data.Count > 0) {
				var text = string.Empty;
				foreach (string key in data.Keys) {
					text += "&" + key + "=" + WWW.EscapeURL(data[key]);
				}
				text = text.Substring(1);
				request.Text = text;
			}
			return request;
		}
		
		/// <summary>
		/// Returns true for session_expired and upgrade_required, which stops the handlers. Any
		/// other code shows the server-error popup unless suppressed and returns false, so handlers
		/// still run.
		/// </summary>
		private bool HandleResponseErrors(WebServiceResponseModel response, bool suppressErrors) {
			var error = response.GetString("error_code");

			Debug.Log (this + "> Error Code: " + error);
			switch (error) {
			case "session_expired":
				// The flag is raised only for this block, which clears the session and login state
				// and then loads LoginScene.
				if (!mSessionExpired) {
					mSessionExpired = true;
					SingletonMonoBehaviour<SessionManager>.Instance.ClearSession();
                    SingletonMonoBehaviour<MobageManager>.Instance.ClearMobageLogin();
                    SingletonMonoBehaviour<SceneManager>.Instance.LoadLevel("LoginScene", true, 1f);
					mSessionExpired = false;
				}
				return true;
			case "upgrade_required":
				// Only the first upgrade_required shows a popup. Later ones return true with no
				// popup until OnUpgradeRequiredError clears the flag.
				if (!mUpgradeRequired) {
					mUpdateUrl = response.GetString("url").Replace("\\", "");
					GenericPopup.ShowServerError(SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["ui_Upgrade_Required"], response, OnUpgradeRequiredError);
					mUpgradeRequired = true;
				}
				return true;
			default:
				if (!suppressErrors) {
					GenericPopup.ShowServerError(string.Empty, response, null);
				}
				return false;
			}
		}
		
		/// <summary>
		/// Popup callback: clears the login state, opens the stored upgrade URL, and resets the
		/// guard before returning to the login scene.
		/// </summary>
		private void OnUpgradeRequiredError(GenericPopup sender) {
			SingletonMonoBehaviour<SessionManager>.Instance.ClearSession();
            SingletonMonoBehaviour<MobageManager>.Instance.ClearMobageLogin();
			Application.OpenURL(mUpdateUrl);
			mUpgradeRequired = false;
            SingletonMonoBehaviour<SceneManager>.Instance.LoadLevel("LoginScene", true, 1f);
		}
		
		/// <summary>
		/// Popup callback for maintenance: clears the login state, resets the guard so a later 503
		/// can show the popup again, and loads the login scene.
		/// </summary>
		private void OnSystemMaintenanceError(GenericPopup sender) {
			SingletonMonoBehaviour<SessionManager>.Instance.ClearSession();
            SingletonMonoBehaviour<MobageManager>.Instance.ClearMobageLogin();
			mSystemMaintenance = false;
            SingletonMonoBehaviour<SceneManager>.Instance.LoadLevel("LoginScene", true, 1f);
		}
		
		/// <summary>
		/// True when the given version, converted by ConvertVersionToInt, is at least the
		/// MIN_CLIENT_VERSION game parameter.
		/// </summary>
		private bool ClientVersionUpdated(string client_version) {
			var minClientVersion = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["MIN_CLIENT_VERSION"].StringValue;
			return ConvertVersionToInt(client_version) >= ConvertVersionToInt(minClientVersion);
		}
		
		/// <summary>
		/// Treats each dot-separated part as a base-100 digit, so "2.3.10" gives (2·100+3)·100+10 =
		/// 20310. A part of 100 or more carries into the next place, and a non-numeric part makes
		/// Int32.Parse throw.
		/// </summary>
		private int ConvertVersionToInt(string version) {
			var result = 0;
			var digits = version.Split('.');
			for (var i=0; i < digits.Length; i++) {
				result = 100 * result + System.Int32.Parse(digits[i]);
			}
			return result;
		}
	}
