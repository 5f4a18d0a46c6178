using System;

/// <summary>
/// The result of healing another player: the target as it is after the heal, the health given,
/// and what the healer earned (aethyr, heal skill XP and the heal skill levels gained).
/// </summary>
public class HealModel : BaseResponse
{
	#region fields

	private PlayerModel mTarget;
	private int mHeal;
	private int mAethyr;
	private int mSkillXP;
	private int mSkillUp;

	#endregion

	#region constructors

	public HealModel()
	{
	}

	#endregion

	#region methods

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		// The target is the shared model of that player, refreshed from the reply.
		WebServiceResponseModel targetResponse = response.GetSubResponse("target");
		if (targetResponse != null)
		{
			mTarget = BaseModelResponse<PlayerModel>.Get(targetResponse.GetInt("user_id"));
			mTarget.SerializeFrom(targetResponse, timestamp);
		}

		BaseResponse.SerializeFrom(response, "heal", ref mHeal);
		BaseResponse.SerializeFrom(response, "aethyr", ref mAethyr);
		BaseResponse.SerializeFrom(response, "skill_xp", ref mSkillXP);
		BaseResponse.SerializeFrom(response, "skill_up", ref mSkillUp);
	}

	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}

	#endregion

	#region properties

	public PlayerModel Target { get { return mTarget; } }
	public int Heal { get { return mHeal; } }
	public int Aethyr { get { return mAethyr; } }
	public int SkillXP { get { return mSkillXP; } }
	public int SkillUp { get { return mSkillUp; } }

	#endregion
}
