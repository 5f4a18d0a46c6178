/*
 * Reads the outcome of a rift run: gathered and total aethyr, the "Skill" and "Faction" bonuses
 * nested under "aethyr_bonuses", and skill XP nested under "skill_changes" then "rift".
 */
using UnityEngine;

using System;

public class RiftResultModel : BaseResponse
{
	#region interface
	
	public RiftResultModel()
	{
	}

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		SerializeFrom(response, "aethyr_gathered", ref mAethyrGathered);
		SerializeFrom(response, "aethyr_total", ref mTotalAethyr);

		WebServiceResponseModel aethyrBonuses = response.GetSubResponse("aethyr_bonuses");
		// When "aethyr_bonuses" is absent, aethyrBonuses is null and the helpers leave both
		// bonuses at their previous values, which are 0 on a new object.
		SerializeFrom(aethyrBonuses, "Skill", ref mPlayerBonus);
		SerializeFrom(aethyrBonuses, "Faction", ref mFactionBonus);

		WebServiceResponseModel skillChanges = response.GetSubResponse("skill_changes");
		
		WebServiceResponseModel rifting = skillChanges.GetSubResponse("rift");
		// Without a "rift" entry, SkillXP keeps its previous value.
		if (rifting != null)
		{
			SerializeFrom(rifting, "value", ref mSkillXP);
		}

		// Rewards always starts empty here, since nothing in this method adds to it.
		mRewards = new BetterList<RiftRewardModel>();
	}
	
	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}

	#endregion

	#region accessors

	public int AethyrGathered
	{
		get
		{
			return mAethyrGathered;
		}
	}
	
	public int PlayerBonus
	{
		get
		{
			return mPlayerBonus;
		}
	}
	
	public int FactionBonus
	{
		get
		{
			return mFactionBonus;
		}
	}
	
	public int TotalAethyr
	{
		get
		{
			return mTotalAethyr;
		}
	}
	
	public int SkillXP
	{
		get
		{
			return mSkillXP;
		}
	}

	public bool HasSkillXP
	{
		get
		{
			return true;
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
	
	int mAethyrGathered;
	int mPlayerBonus;
	int mFactionBonus;
	int mTotalAethyr;
	int mSkillXP;

	bool mHasSkillXP;

	BetterList<RiftRewardModel> mRewards;

	#endregion
}
