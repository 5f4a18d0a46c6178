/*
 * Rebuilds a gameboard from a server response: slots, the activities of each slot, folk and decor.
 * Each entry is fetched through BaseModelResponse<T>.Get by its id and then parsed. The world name
 * is compared with the previous one. When it is unchanged, any activity a slot had before that no
 * longer appears is left in that slot's DeadActivities. activities_by_slot is read only after the
 * slot loop has cleared every parsed slot's Activities, so new activities are not mixed with the
 * old ones.
 */
using System;
using System.Collections;

public class MapModel : BaseModelResponse<MapModel>
{
	private int mGameboardId;
	private BetterList<SlotModel> mSlots;
	private BetterList<FolkModel> mFolk;
	private BetterList<DecorModel> mDecor;

	private bool mWorldChanged;
	
	/// <summary>
	/// Starts as real. A response without a world key keeps the current world and reports no
	/// change.
	/// </summary>
	private string mWorld = "real";
	
	public MapModel ()
	{
	}
	
	public override void SerializeFrom (WebServiceResponseModel gameboard, DateTime timestamp)
	{
		base.SerializeFrom (gameboard, timestamp);
		
		SerializeFrom(gameboard, "gameboard_id", ref mGameboardId);
		
		// Only change worlds if we have to
		string world = string.Empty;
		// Reset on every parse so that WorldChanged describes only this response.
		mWorldChanged = false;
		if (SerializeFrom(gameboard, "world", ref world))
		{
			// Example: a previous world of real and a response world of real give false; any other
			// response world gives true.
			mWorldChanged = (mWorld != world);
			mWorld = world;
		}

		// slots
		mSlots = new BetterList<SlotModel>();
		BetterList<WebServiceResponseModel> slots = gameboard.GetArray<WebServiceResponseModel>("slots");
		for (int i=0; i<slots.size; i++)
		{
			SlotModel slot = BaseModelResponse<SlotModel>.Get(slots[i].GetInt("gameboard_slot_id"));
			slot.SerializeFrom(slots[i], timestamp);
			
			// if the world is unchanged, save all activities as dead
			if (!mWorldChanged)
			{
				// Every current activity is first copied into DeadActivities. The activity loop
				// below removes those the server still lists, so only activities that vanished are
				// left. When the world changed, DeadActivities is not touched.
				for (int j=0; j<slot.Activities.size; j++)
				{
					slot.DeadActivities.Add(slot.Activities[j]);
				}
			}
			
			// clean up the activities
			slot.Activities.Clear();

			mSlots.Add(slot);
		}

		// now fill in the activities
		WebServiceResponseModel activitiesObj = gameboard.GetSubResponse("activities_by_slot");
		if (activitiesObj != null)
		{
			ArrayList slotKeys = activitiesObj.Keys;
			for (int i=0; i<slotKeys.Count; i++)
			{
				string slotKey = slotKeys[i] as string;
				// The keys of activities_by_slot are slot ids stored as strings. int.Parse throws
				// on a key that is not numeric, and activity keys are parsed the same way.
				int slotId = int.Parse(slotKey);
				// Activities are added to the slot that Get returns for this id, not looked up in
				// mSlots.
				SlotModel slot = BaseModelResponse<SlotModel>.Get(slotId);
				
				WebServiceResponseModel slotActivities = activitiesObj.GetSubResponse(slotKey);
				ArrayList activityKeys = slotActivities.Keys;
				for (int j=0; j<activityKeys.Count; j++)
				{
					string activityKey = activityKeys[j] as string;
					WebServiceResponseModel activity = slotActivities.GetSubResponse(activityKey);
					int activityId = int.Parse(activityKey);
	
					SlotActivityModel slotActivity = BaseModelResponse<SlotActivityModel>.Get(activityId);
					slotActivity.SerializeFrom(activity, timestamp);
					slot.Activities.Add(slotActivity);
					
					// if the world is unchanged, remove activity from dead list
					if (!mWorldChanged && slot.DeadActivities.Contains(slotActivity))
					{
						slot.DeadActivities.Remove(slotActivity);
					}
				}
			}
		}

		// folk
		mFolk = new BetterList<FolkModel>();
		// The folk and decor lists are built fresh on every parse, so an entry missing from the
		// response drops out of the map.
		BetterList<WebServiceResponseModel> folkRes = gameboard.GetArray<WebServiceResponseModel>("folk");
		for (int i=0; i<folkRes.size; i++)
		{
			FolkModel folk = BaseModelResponse<FolkModel>.Get(folkRes[i].GetInt("gameboard_folk_id"));
			folk.SerializeFrom(folkRes[i], timestamp);
			mFolk.Add(folk);
		}
		
		// decor
		mDecor = new BetterList<DecorModel>();
		BetterList<WebServiceResponseModel> decorRes = gameboard.GetArray<WebServiceResponseModel>("decor");
		for (int i=0; i<decorRes.size; i++)
		{
			DecorModel decor = BaseModelResponse<DecorModel>.Get(decorRes[i].GetInt("gameboard_decor_id"));
			decor.SerializeFrom(decorRes[i], timestamp);
			mDecor.Add(decor);
		}
	}
	
	public override WebServiceResponseModel SerializeTo ()
	{
		return null;
	}
	
	#region Accessors
	
	public int GameboardId
	{
		get { return mGameboardId; }
	}
	
	public BetterList<SlotModel> Slots
	{
		get { return mSlots; }
	}

	public BetterList<FolkModel> Folk
	{
		get { return mFolk; }
	}

	public BetterList<DecorModel> Decor
	{
		get { return mDecor; }
	}

	public string World
	{
		get { return mWorld; }
	}

	public bool WorldChanged
	{
		get { return mWorldChanged; }
	}
	
	#endregion
}
