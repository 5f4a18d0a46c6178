/*
 * Parses a full mission record: text fields, status, a list of task strings with a completed
 * count, a list of reward strings and a claim flag.
 */
using System;

public class MissionDetailsModel : BaseResponse
{
	private string mId;
	private string mTitle;
	private string mDescription;
	private string mInstructions;
	private string mProgress;
	private string mStatus;
	
	/// <summary>
	/// The task and reward lists start empty. A new instance parsed from a response without those
	/// keys therefore returns empty lists, not null.
	/// </summary>
	private BetterList<string> mTasks = new BetterList<string>();
	private int mTasksCompleted;
	private BetterList<string> mRewards = new BetterList<string>();
	private bool mClaimReward;
	
	public MissionDetailsModel () {}
	
	public override void SerializeFrom (WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);
		
		SerializeFrom(response, "mission_id", ref mId);
		SerializeFrom(response, "title", ref mTitle);
		SerializeFrom(response, "description", ref mDescription);
		SerializeFrom(response, "instructions", ref mInstructions);
		SerializeFrom(response, "progress", ref mProgress);
		SerializeFrom(response, "status", ref mStatus);

		if (response.HasKey("tasks"))
		{
			// The list from GetArray replaces the old list rather than being merged with it. If a
			// later parse has no tasks key, the earlier list stays.
			mTasks = response.GetArray<string>("tasks");
		}
		
		// completed is read as an int count, kept apart from the task strings in mTasks.
		SerializeFrom (response, "completed", ref mTasksCompleted);
		
		if (response.HasKey("rewards"))
		{
			// Same as tasks: the list is replaced when the key is present and kept when it is
			// absent.
			mRewards = response.GetArray<string>("rewards");
		}

		SerializeFrom(response, "claim_reward", ref mClaimReward);
	}
	
	public override WebServiceResponseModel SerializeTo ()
	{
		return null;
	}

	#region Accessors
	
	public string Id
	{
		get { return mId; }
	}
	
	public string Title
	{
		get { return mTitle; }
	}
	
	public string Description
	{
		get { return mDescription; }
	}
	
	public string Instructions
	{
		get { return mInstructions; }
	}
	
	public string Progress
	{
		get { return mProgress; }
	}

	public string Status
	{
		get { return mStatus; }
	}

	public BetterList<string> Tasks
	{
		get { return mTasks ; }
	}
	
	public int TasksCompleted
	{
		get { return mTasksCompleted; }
	}
	
	public BetterList<string> Rewards
	{
		get { return mRewards; }
	}

	public bool ClaimReward
	{
		get { return mClaimReward; }
	}
	
	#endregion
}
