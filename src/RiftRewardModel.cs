/*
 * Holds one rift reward, kept in a shared registry keyed by its "rift_rewards_id" so that
 * RiftModel can fetch and refresh the same object by id.
 */
using System;

public class RiftRewardModel : BaseModelResponse<RiftRewardModel>
{	
	#region interface
	
	public RiftRewardModel()
	{
	}

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		// Instances are reused across loads, so a field missing from a later response keeps its
		// earlier value instead of resetting.
		SerializeFrom(response, "rift_rewards_id", ref mRiftRewardId);
		SerializeFrom(response, "reward_id", ref mRewardId);
		SerializeFrom(response, "loot_id", ref mLootId);
		SerializeFrom(response, "amount", ref mAmount);
		SerializeFrom(response, "type", ref mType);
		SerializeFrom(response, "currency", ref mCurrency);
	}
	
	/// <summary>
	/// Returns null, because this model is only ever read from responses.
	/// </summary>
	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}

	#endregion

	#region accessors

	public int RiftRewardId
	{
		get
		{
			return mRiftRewardId;
		}
	}

	public int RewardId
	{
		get
		{
			return mRewardId;
		}
	}

	public int Amount
	{
		get
		{
			return mAmount;
		}
	}

	public int LootId
	{
		get
		{
			return mLootId;
		}
	}

	public string Type
	{
		get
		{
			return mType;
		}
	}

	public string Currency
	{
		get
		{
			return mCurrency;
		}
	}

	#endregion
	
	#region members
	
	private int mRiftRewardId;
	private int mRewardId;
	private int mAmount;
	private int mLootId;

	private string mType;
	private string mCurrency;
	
	#endregion
}
