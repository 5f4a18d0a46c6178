using System;

/// <summary>
/// A player's (or an agent's) standing in one skill: the level, the skill XP gathered in total, and
/// the text that describes what the skill gives at this level.
/// </summary>
public class PlayerSkillModel : BaseResponse
{
	#region fields

	private int mLevel;
	private int mXP;
	private string mDescription;

	#endregion

	#region constructors

	public PlayerSkillModel()
	{
	}

	#endregion

	#region methods

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		SerializeFrom(response, "level", ref mLevel);
		SerializeFrom(response, "xp", ref mXP);
		SerializeFrom(response, "description", ref mDescription);
	}

	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}

	#endregion

	#region properties

	public int Level { get { return mLevel; } }
	public int XP { get { return mXP; } }
	public string Description { get { return mDescription; } }

	#endregion
}
