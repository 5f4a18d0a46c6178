/*
 * Parses a hunt outcome: a completion flag, skill experience and level gains from the nested
 * skill_changes object, and the reward list.
 */
using UnityEngine;
using System;
using Ionic.Zlib;
using System.Xml.Serialization;

public class HuntResultModel : BaseResponse
{
	private bool mCompleted;
	private int mPlayerExp;
	private int mLevelUp;
	private int mSkillXP;
	private int mSkillUp;
	private BetterList<RewardModel> mRewards;
	
	public HuntResultModel () 
	{
	}
	
	public override void SerializeFrom( WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		SerializeFrom(response, "completed", ref mCompleted);
		
		// skill_changes is optional, and so are its hunt and life children. A missing part leaves
		// the matching fields unchanged.
		WebServiceResponseModel skillChanges = response.GetSubResponse("skill_changes");
		if (skillChanges != null)
		{
			WebServiceResponseModel playerHunt = skillChanges.GetSubResponse("hunt");
			if (playerHunt != null)
			{
				// Values under hunt go to the skill fields. Values under life go to mPlayerExp and
				// mLevelUp.
				SerializeFrom(playerHunt, "value", ref mSkillXP);
				SerializeFrom(playerHunt, "level_gain", ref mSkillUp);
			}
			WebServiceResponseModel playerLife = skillChanges.GetSubResponse("life");
			if (playerLife != null)
			{
				SerializeFrom(playerLife, "value", ref mPlayerExp);
				SerializeFrom(playerLife, "level_gain", ref mLevelUp);
			}
		}

		// Rewards are replaced on every parse with the list that RewardModel.SerializeRewards
		// returns.
		mRewards = RewardModel.SerializeRewards(response, timestamp);
	}
	
	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}
	
	#region Accessors
	
	public bool Completed
	{
		get { return mCompleted; }
	}
	
	public int PlayerExp
	{
		get { return mPlayerExp; }
	}
	
	public int SkillXP
	{
		get { return mSkillXP; }
	}
	
	public BetterList<RewardModel> Rewards
	{
		get { return mRewards; }
	}
	
	#endregion
}
