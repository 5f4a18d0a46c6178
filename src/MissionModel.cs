/*
 * Parses the summary form of a mission: id, title, progress, status and a list of reward strings.
 */
using System;

public class MissionModel : BaseResponse
{
	private string mId;
	private string mTitle;
	private string mProgress;
	private string mStatus;
	/// <summary>
	/// Starts empty, so Rewards is not null when a new instance is parsed without a rewards key.
	/// When the key is present, the array from the response replaces this list.
	/// </summary>
	private BetterList<string> mRewards = new BetterList<string>();
	
	public MissionModel () {}
	
	public override void SerializeFrom (WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);
		
		SerializeFrom(response, "mission_id", ref mId);
		SerializeFrom(response, "title", ref mTitle);
		SerializeFrom(response, "progress", ref mProgress);
		SerializeFrom(response, "status", ref mStatus);
		
		if (response.HasKey("rewards"))
		{
			mRewards = response.GetArray<string>("rewards");
		}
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
	
	public string Progress
	{
		get { return mProgress; }
	}
	
	public string Status
	{
		get { return mStatus; }
	}
	
	public BetterList<string> Rewards
	{
		get { return mRewards; }
	}
	
	#endregion
}
