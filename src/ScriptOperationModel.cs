/*
 * Reads one scripted step from a response: the op string picks the operation and decides how
 * "data" is read, as a dialogue list, the first mission details entry, a slot found by id, or a
 * raw advise sub-response. Each data getter returns its value only when the operation matches,
 * otherwise null.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class ScriptOperationModel : BaseResponse
{
	public enum ScriptOperation
	{
		Unsupported,
		Dialogue,
		MissionUpdate,
		GameboardZoom,
		Advise,
		// The same value as Unsupported: a step with no operation this client plays.
		None = Unsupported
	}
	
	/*
	 * Public Methods.
	 */
	
	public override void SerializeFrom (WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom (response, timestamp);
		
		string operation = string.Empty;
		// If op is missing or unknown, mOperation keeps its default, the first enum value,
		// Unsupported.
		if(SerializeFrom(response, "op", ref operation))
		{
			switch(operation)
			{
			case "dialogue":
				mOperation = ScriptOperation.Dialogue;
				BetterList<WebServiceResponseModel> data = response.GetArray<WebServiceResponseModel>("data");
				if(data != null)
				{
					mDialogueData = new DialogueModel();
					mDialogueData.SerializeFromArray(data, timestamp);
				}
				break;
			case "mission_update":
				mOperation = ScriptOperation.MissionUpdate;
				BetterList<WebServiceResponseModel> detail = response.GetArray<WebServiceResponseModel>("data");
				// Only the first entry is read; an empty or missing array leaves the mission null
				// even though the operation is MissionUpdate.
				if(detail != null && detail.size > 0)
				{
					mMissionData = new MissionDetailsModel();
					mMissionData.SerializeFrom(detail[0], timestamp);
				}
				break;
			case "gameboard_zoom":
				mOperation = ScriptOperation.GameboardZoom;
				BetterList<WebServiceResponseModel> slot = response.GetArray<WebServiceResponseModel>("data");
				if(slot != null && slot.size > 0)
				{
					// The slot is resolved through BaseModelResponse<SlotModel>.Get using the
					// first entry's gameboard_slot_id.
					mSlotData = BaseModelResponse<SlotModel>.Get(slot[0].GetInt("gameboard_slot_id"));
				}
				break;
			case "advise":
				mOperation = ScriptOperation.Advise;
				mAdviseData = response.GetSubResponse("data");
				break;
			default:
				break;
			}
		}
	}
	
	public override WebServiceResponseModel SerializeTo ()
	{
		return null;
	}
	
	public ScriptOperation Operation
	{
		get { return mOperation; }
	}
	public DialogueModel Dialogue
	{
		get 
		{ 
			// Because every getter is gated on the current operation, data left from an earlier
			// read of another kind of step is never returned.
			if(mOperation == ScriptOperation.Dialogue)
				return mDialogueData;
			return null; 
		}
	}
	public MissionDetailsModel Mission
	{
		get
		{
			if(mOperation == ScriptOperation.MissionUpdate)
				return mMissionData;
			return null;
		}
	}
	public SlotModel Slot
	{
		get
		{
			if(mOperation == ScriptOperation.GameboardZoom)
				return mSlotData;
			return null;
		}
	}
	public WebServiceResponseModel Advise
	{
		get
		{
			if(mOperation == ScriptOperation.Advise)
				return mAdviseData;
			return null;
		}
	}

	/*
	 * Private Variables.
	 */

	// Operation and data.
	private ScriptOperation mOperation;
	private DialogueModel mDialogueData;
	private MissionDetailsModel mMissionData;
	private SlotModel mSlotData;
	private WebServiceResponseModel mAdviseData;
}
