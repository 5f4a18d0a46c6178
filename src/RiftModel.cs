/*
 * Loads a rift and its tears, spirits and rewards from one response. Each child is fetched by id
 * from its type's shared registry with Get, which creates it on first sight and otherwise returns
 * the existing object; the child is then updated in place. So two rifts that list the same tear id
 * hold the same TearModel. Some server field names differ from the properties: "total_aethyr"
 * feeds MaxAethyr and "exp" feeds RiftingExp.
 */
using UnityEngine;

using System;

public class RiftModel : BaseModelResponse<RiftModel>
{	
	#region interface
	
	public RiftModel()
	{
	}

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		SerializeFrom(response, "rift_id", ref mRiftId);
		SerializeFrom(response, "num_tears", ref mNumTears);
		SerializeFrom(response, "num_spirits", ref mNumSpirits);
		SerializeFrom(response, "total_aethyr", ref mMaxAethyr);
		SerializeFrom(response, "exp", ref mRiftingExp);
		// Uses the float helper, which reads the value as a decimal and then narrows it.
		SerializeFrom(response, "success_aethyr_pct", ref mSuccessPct);

		// A new list on each call drops children that are absent from this response, though their
		// registry objects remain.
		mTears = new BetterList<TearModel>();
		BetterList<WebServiceResponseModel> tears = response.GetArray<WebServiceResponseModel>("tears");
		for (int i = 0; i < tears.size; i++)
		{
			// The id is read straight from the element before the element's own SerializeFrom
			// runs, because Get needs it to pick the instance.
			TearModel tear = TearModel.Get(tears[i].GetInt("rift_tear_id"));
			tear.SerializeFrom(tears[i], timestamp);
			mTears.Add(tear);
		}

		mSpirits = new BetterList<SpiritModel>();
		BetterList<WebServiceResponseModel> spirits = response.GetArray<WebServiceResponseModel>("spirits");
		for (int i = 0; i < spirits.size; i++)
		{
			SpiritModel spirit = SpiritModel.Get(spirits[i].GetInt("rift_spirit_id"));
			spirit.SerializeFrom(spirits[i], timestamp);
			mSpirits.Add(spirit);
		}

		mRewards = new BetterList<RiftRewardModel>();
		BetterList<WebServiceResponseModel> rewards = response.GetArray<WebServiceResponseModel>("rewards");
		for (int i = 0; i < rewards.size; i++)
		{
			// Rewards are keyed by "rift_rewards_id", the id RiftRewardModel reads too.
			RiftRewardModel reward = RiftRewardModel.Get(rewards[i].GetInt("rift_rewards_id"));
			reward.SerializeFrom(rewards[i], timestamp);
			mRewards.Add(reward);
		}
	}
	
	/// <summary>
	/// Returns null, so callers that write sub-responses, such as BaseDictResponse.SerializeTo,
	/// skip this object.
	/// </summary>
	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}

	#endregion

	#region accessors

	public int RiftId
	{
		get
		{
			return mRiftId;
		}
	}

	public float SuccessPct
	{
		get
		{
			return mSuccessPct;
		}
	}

	public int NumTears
	{
		get
		{
			return mNumTears;
		}
	}

	public BetterList<TearModel> Tears
	{
		get
		{
			return mTears;
		}
	}
	
	public int NumSpirits
	{
		get
		{
			return mNumSpirits;
		}
	}

	public BetterList<SpiritModel> Spirits
	{
		get
		{
			return mSpirits;
		}
	}
	
	public int MaxAethyr
	{
		get
		{
			return mMaxAethyr;
		}
	}

	public int RiftingExp
	{
		get
		{
			return mRiftingExp;
		}
	}

	public BetterList<RiftRewardModel> Rewards
	{
		get
		{
			return mRewards;
		}
	}

	#endregion
	
	#region members
	
	private int mRiftId;
	private int mNumTears;
	private int mNumSpirits;
	private int mMaxAethyr;
	private int mRiftingExp;
	private float mSuccessPct;

	private BetterList<TearModel> mTears;
	private BetterList<SpiritModel> mSpirits;
	private BetterList<RiftRewardModel> mRewards;

	#endregion
}
