/*
 * Keeps the session token and the player status text read from a response.
 */
using System;

public class SessionModel : BaseResponse
{
	#region interface

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		SerializeFrom(response, "token", ref mToken);
		SerializeFrom(response, "mobage_status", ref mMobageStatus);
	}

	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}

	#endregion

	#region properties

	public string Token
	{
		get
		{
			return mToken;
		}
	}

	public bool IsNewPlayer 
	{
		get
		{
			// True only for the exact text "new_player". A missing status leaves null on a new
			// object, which reads as false.
			return mMobageStatus == "new_player";
		}
		set
		{
			// Setting false writes "returning_player", so either value round-trips through the
			// getter.
			mMobageStatus = value ? "new_player" : "returning_player";
		}
	}

	#endregion

	#region members

	string mToken;
	string mMobageStatus;

	#endregion
}
