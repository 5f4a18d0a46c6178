using System;

/// <summary>
/// One level of a skill: the total skill XP that reaches it and, for the player's "life" skill,
/// the health, energy and stamina maximums at that level.
/// </summary>
public class SkillLevellingModel : BaseResponse
{
	private int mXPRequired;
	private int mHealth;
	private int mEnergy;
	private int mStamina;

	public SkillLevellingModel()
		: base()
	{
	}

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		BaseResponse.SerializeFrom(response, "xp_required", ref mXPRequired);
		BaseResponse.SerializeFrom(response, "health", ref mHealth);
		BaseResponse.SerializeFrom(response, "energy", ref mEnergy);
		BaseResponse.SerializeFrom(response, "stamina", ref mStamina);
	}

	public override WebServiceResponseModel SerializeTo()
	{
		WebServiceResponseModel response = base.SerializeTo();

		BaseResponse.SerializeTo(ref response, "xp_required", mXPRequired);
		BaseResponse.SerializeTo(ref response, "health", mHealth);
		BaseResponse.SerializeTo(ref response, "energy", mEnergy);
		BaseResponse.SerializeTo(ref response, "stamina", mStamina);

		return response;
	}

	public int XPRequired { get { return mXPRequired; } }
	public int Health { get { return mHealth; } }
	public int Energy { get { return mEnergy; } }
	public int Stamina { get { return mStamina; } }
}
