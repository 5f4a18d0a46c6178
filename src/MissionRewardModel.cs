/*
 * Parses a mission reward result: a completed flag, an XP amount, a message and a texture name,
 * each read from a flat key. The texture value is exposed as IconTexture, and SerializeTo returns
 * null, so nothing is written back.
 */
using System;

public class MissionRewardModel : BaseResponse
{
	private bool mCompleted;
	private int mXP;
	private string mMessage;
	private string mTexture;
	
	public MissionRewardModel () {}
	
	public override void SerializeFrom (WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);
		
		SerializeFrom(response, "completed", ref mCompleted);
		SerializeFrom(response, "xp", ref mXP);
		SerializeFrom(response, "message", ref mMessage);
		SerializeFrom(response, "texture", ref mTexture);
	}
	
	public override WebServiceResponseModel SerializeTo ()
	{
		return null;
	}

	#region Accessors
	
	public bool Completed
	{
		get { return mCompleted; }
	}
	
	public int XP
	{
		get { return mXP; }
	}
	
	public string Message
	{
		get { return mMessage; }
	}
	
	public string IconTexture
	{
		get { return mTexture; }
	}
	
	#endregion
}
