/*
 * Models a role within a haven: an id, an integer rank, a description and four permission flags
 * covering opening membership, managing lower or same ranks, and broadcasting. SerializeFrom and
 * SerializeTo use the same keys, so a role written out and read back keeps its values.
 */
using System;

public class HavenRoleModel : BaseModelResponse<HavenRoleModel>
{	
	private string mId;
	private int mRank;
	private string mDescription;
	private bool mCanOpenMembership;
	private bool mCanManageLowerRanks;
	private bool mCanManageSameRank;
	private bool mCanBroadcast;
	
	
	public HavenRoleModel()
	{
	}
	
	
	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);
		
		SerializeFrom(response, "role_id", ref mId);
		SerializeFrom(response, "rank", ref mRank);
		SerializeFrom(response, "description", ref mDescription);
		
		// Each flag maps to one boolean key. The read and write lists match key for key, so adding
		// a permission means adding it to both methods and to a property.
		SerializeFrom(response, "can_open_membership", ref mCanOpenMembership);
		SerializeFrom(response, "can_manage_lower_ranks", ref mCanManageLowerRanks);
		SerializeFrom(response, "can_manage_same_rank", ref mCanManageSameRank);
		SerializeFrom(response, "can_broadcast", ref mCanBroadcast);
	}
	
	
	public override WebServiceResponseModel SerializeTo()
	{
		WebServiceResponseModel response = base.SerializeTo();
		
		// Written in the same order and under the same keys that SerializeFrom reads them.
		SerializeTo(ref response, "role_id", mId);
		SerializeTo(ref response, "rank", mRank);
		SerializeTo(ref response, "description", mDescription);
		
		SerializeTo(ref response, "can_open_membership", mCanOpenMembership);
		SerializeTo(ref response, "can_manage_lower_ranks", mCanManageLowerRanks);
		SerializeTo(ref response, "can_manage_same_rank", mCanManageSameRank);
		SerializeTo(ref response, "can_broadcast", mCanBroadcast);
				
		return response;
	}
	
	
	public string Id
	{
		get { return mId; }
	}
	
	public int Rank
	{
		get { return mRank; }
	}
	
	public string Description
	{
		get { return mDescription; }
	}
	
	public bool CanOpenMembership
	{
		get { return mCanOpenMembership; }
	}
	
	public bool CanManageLowerRanks
	{
		get { return mCanManageLowerRanks; }
	}
	
	public bool CanManageSameRank
	{
		get { return mCanManageSameRank; }
	}
	
	public bool CanBroadcast
	{
		get { return mCanBroadcast; }
	}
}
