/*
 * Parses one placed decor entry: its id, a MapDecorModel looked up by set and decor id in
 * GameDataManager's DecorDict, and a position converted to zero-based.
 */
using UnityEngine;
using System;

public class DecorModel : BaseModelResponse<DecorModel>
{
	private int mId;
	private MapDecorModel mDecor;
	private int mPosition;
	
	public DecorModel ()
	{
	}
	
	public override void SerializeFrom (WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom (response, timestamp);
		
		SerializeFrom(response, "gameboard_decor_id", ref mId);
		
		string set = string.Empty;
		string decor = string.Empty;
		// The lookup needs both ids; if either is missing, mDecor keeps any value it had before.
		if (SerializeFrom(response, "decor_set_id", ref set) && 
			SerializeFrom(response, "decor_id", ref decor))
		{
			mDecor = SingletonMonoBehaviour<GameDataManager>.Instance.DecorDict[set][decor];
		}
		
		SerializeFrom(response, "position", ref mPosition);
		// Converts the server position to zero-based: position 1 becomes 0.
		mPosition--;
	}
	
	public override WebServiceResponseModel SerializeTo ()
	{
		return null;
	}

	#region Accessors
	
	public int Id
	{
		get { return mId; }
	}
	
	public MapDecorModel Decor
	{
		get { return mDecor; }
	}
	
	public int Position
	{
		get { return mPosition; }
	}

	#endregion
}
