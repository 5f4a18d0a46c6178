/*
 * Holds an ordered list of dialogue lines. SerializeFrom reads only the base fields; the lines
 * come from SerializeFromArray, which parses each array entry into a new DialogueLineModel.
 */
using UnityEngine;
using System;

public class DialogueModel : BaseResponse
{
	private BetterList<DialogueLineModel> mDialogueLines = new BetterList<DialogueLineModel>();
	
	public DialogueModel() {}
	
	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);
	}
	
	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}

	#region Accessors
	
	public int NumLines
	{
		get { return mDialogueLines.size; }
	}
	
	public DialogueLineModel this[int n]
	{
		// n should lie between 0 and NumLines - 1.
		get { return mDialogueLines[n]; }
	}

	#endregion
	
	#region Utility
	
	/// <summary>
	/// Appends rather than replaces: calling this twice keeps both sets of lines, and an empty
	/// array adds nothing.
	/// </summary>
	public void SerializeFromArray (BetterList<WebServiceResponseModel> response, DateTime timestamp)
	{
		for (int i=0; i<response.size; i++)
		{
			WebServiceResponseModel lineResponse = response[i];
			DialogueLineModel model = new DialogueLineModel ();
			model.SerializeFrom (lineResponse, timestamp);
			mDialogueLines.Add (model);
		}
	}

	#endregion
}
