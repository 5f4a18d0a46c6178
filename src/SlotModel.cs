/*
 * Parses one gameboard slot: its ids, type, description, an optional building looked up in
 * GameDataManager, the location and optional haven it holds, and its position. The slot also owns
 * the Activities and DeadActivities lists, which are filled by MapModel and not by this parse.
 */
using UnityEngine;
using System;

public class SlotModel : BaseModelResponse<SlotModel>
{	
	private int mId;
	private string mTypeId;
	private int mReferenceId;
	private string mDescription;
	private MapBuildingModel mBuilding;
	private int mPosition;
	
	private LocationModel mLocation;
	private HavenModel mHaven;
	
	private BetterList<SlotActivityModel> mActivities = new BetterList<SlotActivityModel>();
	/// <summary>
	/// SlotModel's own parse never touches this list. MapModel copies activities into it and
	/// removes the ones the server still lists.
	/// </summary>
	private BetterList<SlotActivityModel> mDeadActivities = new BetterList<SlotActivityModel>();	
	
	public SlotModel ()
	{
		
	}
	
	public override void SerializeFrom (WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom (response, timestamp);
		
		SerializeFrom(response, "gameboard_slot_id", ref mId);
		SerializeFrom(response, "slot_type_id", ref mTypeId);
		SerializeFrom(response, "reference_id", ref mReferenceId);
		SerializeFrom(response, "description", ref mDescription);
		
		string set = string.Empty;
		string building = string.Empty;
		// The lookup needs both building_set_id and building_id; otherwise mBuilding keeps its
		// earlier value.
		if (SerializeFrom(response, "building_set_id", ref set) &&
			SerializeFrom(response, "building_id", ref building))
		{
			mBuilding = SingletonMonoBehaviour<GameDataManager>.Instance.BuildingDict[set][building];
		}
		
		// The location is fetched by reference_id and parsed from this same slot response.
		// LocationModel reads reference_id and description when slot_type_id is Locn.
		mLocation = BaseModelResponse<LocationModel>.Get(mReferenceId);
		mLocation.SerializeFrom (response, timestamp);
		
		if (response.HasKey("haven"))
		{
			WebServiceResponseModel havenRes = response.GetSubResponse("haven");
			mHaven = BaseModelResponse<HavenModel>.Get(havenRes.GetInt("haven_id"));
			mHaven.SerializeFrom(havenRes, timestamp);
			// The haven is linked to this slot's location after its own parse, so its Location
			// comes from the slot and not from the haven object.
			mHaven.Location = mLocation;
		}
		else
		{
			// Unlike the building, the haven is cleared when its key is absent, so a slot that
			// loses its haven returns null.
			mHaven = null;
		}
		
		SerializeFrom(response, "position", ref mPosition);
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

	public MapBuildingModel Building
	{
		get { return mBuilding; }
	}

	public int Position
	{
		get { return mPosition; }
	}

	public LocationModel Location
	{
		get { return mLocation; }
	}

	public HavenModel Haven
	{
		get { return mHaven; }
	}

	public BetterList<SlotActivityModel> Activities
	{
		get { return mActivities; }
	}

	public BetterList<SlotActivityModel> DeadActivities
	{
		get { return mDeadActivities; }
	}
	
	#endregion
}
