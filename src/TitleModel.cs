using System;

/// <summary>
/// A title a player can wear: its name, the rank image shown beside the player's name (an empty
/// name when the title has none) and the skill whose progress earns it.
/// </summary>
public class TitleModel : BaseModelResponse<TitleModel>
{
	#region fields

	private string mId;
	private string mName;
	private string mRankImage = string.Empty;
	private string mSkillId;

	#endregion

	#region constructors

	public TitleModel()
	{
	}

	#endregion

	#region methods

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		BaseResponse.SerializeFrom(response, "title_id", ref mId);
		BaseResponse.SerializeFrom(response, "name", ref mName);
		BaseResponse.SerializeFrom(response, "rank_image", ref mRankImage);
		BaseResponse.SerializeFrom(response, "skill_id", ref mSkillId);
	}

	public override WebServiceResponseModel SerializeTo()
	{
		WebServiceResponseModel result = base.SerializeTo();

		BaseResponse.SerializeTo(ref result, "title_id", mId);
		BaseResponse.SerializeTo(ref result, "name", mName);
		BaseResponse.SerializeTo(ref result, "rank_image", mRankImage);
		BaseResponse.SerializeTo(ref result, "skill_id", mSkillId);

		return result;
	}

	#endregion

	#region properties

	public string Id { get { return mId; } }
	public string Name { get { return mName; } }
	public string RankImage { get { return mRankImage; } }
	public string SkillId { get { return mSkillId; } }

	#endregion
}
