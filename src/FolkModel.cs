/*
 * Parses one folk entry on a gameboard: its id, type, reference id and description, plus an
 * optional nested player object.
 */
using UnityEngine;
using System;

public class FolkModel : BaseModelResponse<FolkModel>
{	
	private int mId;
	private string mTypeId;
	private int mReferenceId;
	private string mDescription;
	
	private PlayerModel mPlayer;
	
	public FolkModel ()
	{
		
	}
	
	public override void SerializeFrom (WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom (response, timestamp);
		
		SerializeFrom(response, "gameboard_folk_id", ref mId);
		SerializeFrom(response, "folk_type_id", ref mTypeId);
		SerializeFrom(response, "reference_id", ref mReferenceId);
		SerializeFrom(response, "description", ref mDescription);
		
		// The player is fetched through BaseModelResponse<PlayerModel>.Get by the nested user_id
		// and then filled from that nested object. If the response has no player key, mPlayer
		// keeps any earlier value rather than being cleared.
		if (response.HasKey("player"))
		{
			WebServiceResponseModel playerRes = response.GetSubResponse("player");
			mPlayer = BaseModelResponse<PlayerModel>.Get(playerRes.GetInt("user_id"));
			mPlayer.SerializeFrom (playerRes, timestamp);
		}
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

	public string TypeId
	{
		get { return mTypeId; }
	}

	public int ReferenceId
	{
		get { return mReferenceId; }
	}

	public string Description
	{
		get { return mDescription; }
	}

	public PlayerModel Player
	{
		get { return mPlayer; }
	}

	#endregion
}
