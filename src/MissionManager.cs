/*
 * Sends mission web-service requests and plays back a queue of scripted steps one at a time.
 * Requests go out through WebServiceManager. The handlers registered in Init turn each reply into
 * models and raise the matching event. SerializeScript appends steps to a first-in-first-out
 * queue. Update takes the next step only when every named readiness flag is true and an OnScript
 * listener exists. It then marks "System" not ready, refreshes the mission list, and either shows
 * an advise popup or raises OnScript half a second later. In this class only the popup's dismissal
 * sets "System" back to true; for other step types some caller must set it, or the queue stays
 * stalled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

sealed public class MissionManager : SingletonMonoBehaviour<MissionManager>
{
	
	public delegate void OnScriptDelegate( ScriptOperationModel scriptOperation );
	
	public delegate void OnListMissionsDelegate( BetterList<MissionModel> missions );
	
	public delegate void OnMissionDetailsDelegate( MissionDetailsModel details );
	
	public delegate void OnClaimRewardDelegate();
	
	public delegate void OnReplayScriptDelegate();
	
	/// <summary>
	/// Named readiness flags that any caller can set through ReadyForScript. IsReady requires every
	/// value to be true, so a single false entry blocks the script queue, and an empty dictionary
	/// counts as ready.
	/// </summary>
	private Dictionary<string, bool> mReadyDict = new Dictionary<string, bool>();
	
	/// <summary>
	/// Pending script steps in arrival order; index 0 is always the next one handed out.
	/// </summary>
	private BetterList<ScriptOperationModel> mScriptQueue
		= new BetterList<ScriptOperationModel>();
	
#region Events

	public event OnScriptDelegate OnScript;
	
	public event OnListMissionsDelegate OnListMissions;
	
	public event OnMissionDetailsDelegate OnMissionDetails;
	
	public event OnClaimRewardDelegate OnClaimReward;
	
	public event OnReplayScriptDelegate OnReplayScript;
	
#endregion
	
	
#region Initialization Methods

	public MissionManager() {
		
	}
	
	protected override void Init() {
		
		// Registering "System" as not ready here means no queued step runs until something
		// explicitly flags it true.
		ReadyForScript( "System", false );
		
		// Each handler is keyed by the same service and method name pair that the CallWebService
		// calls below use, so replies to those calls are routed back into this class.
		SingletonMonoBehaviour<WebServiceManager>.Instance.AddResponseHandler(
			new WebServiceManager.ResponseHandlerDelegate( ListMissionsHandler ), "Player", "ListMissions"
		);
		
		SingletonMonoBehaviour<WebServiceManager>.Instance.AddResponseHandler(
			new WebServiceManager.ResponseHandlerDelegate( MissionDetailsHandler ), "Player", "GetMissionDetails"
		);
		
		SingletonMonoBehaviour<WebServiceManager>.Instance.AddResponseHandler(
			new WebServiceManager.ResponseHandlerDelegate( ClaimRewardHandler ), "Player", "ClaimReward"
		);
		
		SingletonMonoBehaviour<WebServiceManager>.Instance.AddResponseHandler(
			new WebServiceManager.ResponseHandlerDelegate( ReplayScriptHandler ), "Player", "ReplayScript"
		);
	}
	
#endregion

#region Methods
	
	/// <summary>
	/// Check if the mission manager is ready exteranlly and has nothing pending.
	/// </summary>
	public bool IsReady( bool ignorePendingDialogue = false ) {
		// A non-empty queue counts as not ready unless the caller ignores it. Update passes true
		// because it is the one consuming the queue, so only the flags gate it there.
		if ( !ignorePendingDialogue && mScriptQueue.size > 0 ) {
			return false;
		}
		else {
			foreach ( bool ready in mReadyDict.Values ) {
				if ( !ready ) {
					return false;
				}
			}
		}
		return true;
	}
	
	/// <summary>
	/// Dequeues the head step, or returns null when the queue is empty.
	/// </summary>
	private ScriptOperationModel GetPendingScriptOperation() {
		if ( mScriptQueue.size > 0 ) {
			ScriptOperationModel operation = mScriptQueue[0];
			mScriptQueue.RemoveAt( 0 );
			return operation;
		}
		return null;
	}
	
	/// <summary>
	/// Updates the flag in place if it exists; calling Add alone would throw on a duplicate name.
	/// </summary>
	public void ReadyForScript( string name, bool ready ) {
		if ( mReadyDict.ContainsKey(name) ) {
			mReadyDict[name] = ready;
		}
		else {
			mReadyDict.Add( name, ready );
		}
	}
	
	/// <summary>
	/// Each response entry is parsed with the shared timestamp. Entries whose Operation comes out
	/// as None are dropped, and the rest keep their response order in the queue.
	/// </summary>
	public void SerializeScript( BetterList<WebServiceResponseModel> response, DateTime timestamp ) {
		for ( int i = 0 ; i < response.size ; ++i ) {
			ScriptOperationModel scriptOperation = new ScriptOperationModel();
			scriptOperation.SerializeFrom( response[i], timestamp );
			if ( scriptOperation.Operation != ScriptOperationModel.ScriptOperation.None ) {
				mScriptQueue.Add( scriptOperation );
			}
		}
	}
	
	/// <summary>
	/// Dismissing an advise popup re-enables "System", so the next Update can take the following
	/// step.
	/// </summary>
	private void OnAdviseDismiss( GenericPopup sender ) {
		ReadyForScript( "System", true );
	}
	
	/// <summary>
	/// Update calls this with showOverlay false to refresh the mission list in the background after
	/// each script step.
	/// </summary>
	public void ListMissions( bool showOverlay = true ) {
		SingletonMonoBehaviour<WebServiceManager>.Instance.CallWebService(
			"Player", "ListMissions", showOverlay
		);
	}
	
	public void GetMissionDetails( MissionModel mission ) {
		SingletonMonoBehaviour<WebServiceManager>.Instance.CallWebService(
			"Player", "GetMissionDetails",
			"mission_id", mission.Id
		);
	}
	
	public void ClaimReward( MissionModel mission ) {
		SingletonMonoBehaviour<WebServiceManager>.Instance.CallWebService(
			"Player", "ClaimReward",
			"mission_id", mission.Id
		);
	}
	
	public void ClaimReward( MissionDetailsModel mission ) {
		SingletonMonoBehaviour<WebServiceManager>.Instance.CallWebService(
			"Player", "ClaimReward",
			"mission_id", mission.Id
		);
	}

	public void ReplayScript( MissionModel mission ) {
		SingletonMonoBehaviour<WebServiceManager>.Instance.CallWebService(
			"Player", "ReplayScript",
			"mission_id", mission.Id
		);
	}
	
	public void ReplayScript( MissionDetailsModel mission ) {
		SingletonMonoBehaviour<WebServiceManager>.Instance.CallWebService(
			"Player", "ReplayScript",
			"mission_id", mission.Id
		);
	}

#endregion

#region Web Service Response Handlers

	/// <summary>
	/// Each top-level key of the reply is parsed as one mission, and the list keeps the key order.
	/// An empty reply still fires OnListMissions, with an empty list. A failed call fires nothing.
	/// </summary>
	public void ListMissionsHandler( bool success, WebServiceResponseModel response, DateTime timestamp ) {
		if ( success ) {
			BetterList<MissionModel> missions = new BetterList<MissionModel>();
			
			ArrayList missionKeys = response.Keys;
			foreach ( string missionKey in missionKeys ) {
				WebServiceResponseModel missionResponse = response.GetSubResponse(missionKey);
				MissionModel mission = new MissionModel();
				mission.SerializeFrom( missionResponse, timestamp );
				missions.Add( mission );
			}
			
			if ( OnListMissions != null ) {
				OnListMissions( missions );
			}
		}
	}

	public void MissionDetailsHandler( bool success, WebServiceResponseModel response, DateTime timestamp ) {
		if ( success ) {
			MissionDetailsModel mission = new MissionDetailsModel();
			mission.SerializeFrom( response,  timestamp );
			
			if ( OnMissionDetails != null ) {
				OnMissionDetails( mission );
			}
		}
	}

	public void ClaimRewardHandler( bool success, WebServiceResponseModel response, DateTime timestamp ) {
		if ( success ) {
			if ( OnClaimReward != null ) {
				OnClaimReward();
			}
		}
	}

	public void ReplayScriptHandler( bool success, WebServiceResponseModel response, DateTime timestamp ) {
		if ( success ) {
			
		}
	}

#endregion
	
#region Event Triggers

	/// <summary>
	/// Waits half a second before handing a non-advise step to the OnScript listeners.
	/// </summary>
	private IEnumerator DelayedScriptOperation( ScriptOperationModel scriptOperation ) {
		yield return new WaitForSeconds(0.5f);
		OnScript(scriptOperation);
	}

#endregion

#region Update Loop
	
	/// <summary>
	/// IsReady(true) ignores the queue length, so only the readiness flags decide whether a step
	/// may start this frame.
	/// </summary>
	private void Update() {
		if ( IsReady(true) ) {
			ScriptOperationModel scriptOperation
				= null != OnScript ? GetPendingScriptOperation() : null;
			// A step is taken off the queue only while an OnScript listener is subscribed, so the
			// step waits until one is present.
			if (null != OnScript && null != scriptOperation) {
				Debug.Log(string.Format("Script Operation: {0}", scriptOperation.Operation));
				
				// Clearing "System" before handling the step stops the next frame from starting
				// another step while this one is still in progress.
				ReadyForScript( "System", false );
				MissionManager.Instance.ListMissions(false);
				
				// Advise steps never reach OnScript. Their "chain" and "message" values go to a
				// popup whose dismissal re-enables the queue.
				if (scriptOperation.Operation == ScriptOperationModel.ScriptOperation.Advise) {
					string chain = scriptOperation.Advise.GetString("chain");
					string message = scriptOperation.Advise.GetString("message");
					GenericPopup.Show( chain, message, OnAdviseDismiss );
				}
				else {
					StartCoroutine( DelayedScriptOperation(scriptOperation) );
				}
			}
		}
	}

#endregion
	
}
