/*
 * Parses a response into a list of rewards through RewardModel.SerializeRewards. Cash and Aethyr
 * are never read from the response and change only through their setters. SerializeTo returns
 * null, so nothing is written back.
 */
using UnityEngine;
using System;

public class ClearBonusModel : BaseResponse
{
	private int mCash;
	private int mAethyr;
	
	private BetterList<RewardModel> mRewards;
	
	public ClearBonusModel ()
	{
	}
	
	public override void SerializeFrom (WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom (response, timestamp);
		
		// The reward list is replaced on every parse, not merged with the earlier list.
		mRewards = RewardModel.SerializeRewards(response, timestamp);
	}
	
	public override WebServiceResponseModel SerializeTo ()
	{
		return null;
	}

	#region Accessors
	
	public int Cash
	{
		get { return mCash; }
		set { mCash = value; }
	}
	
	public int Aethyr
	{
		get { return mAethyr; }
		set { mAethyr = value; }
	}
	
	public BetterList<RewardModel> Rewards
	{
		get { return mRewards; }
	}
	
	#endregion
}
