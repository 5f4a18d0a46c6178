/*
 * Reads one haven membership: the member as a PlayerModel from Get, the role from the game data's
 * role table, the join date and the haven. Each part is set only when its key is read
 * successfully.
 */
using System;

public class HavenMemberModel : BaseResponse
{
    #region fields

    private PlayerModel mPlayer;
    private HavenRoleModel mRole;
    private System.DateTime mDateJoined;
	private HavenModel mHaven;

    #endregion

	#region constructors

    public HavenMemberModel()
    {
    }

    #endregion

    #region methods

    public override void SerializeFrom(WebServiceResponseModel response, System.DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        int playerId = 0;

        // The player is filled from this same flat response, not from a sub-response.
        if (BaseResponse.SerializeFrom(response, "user_id", ref playerId))
        {
            mPlayer = BaseModelResponse<PlayerModel>.Get(playerId);
            mPlayer.SerializeFrom(response, timestamp);
        }

        string roleId = string.Empty;

        if (BaseResponse.SerializeFrom(response, "role_id", ref roleId))
        {
            mRole = SingletonMonoBehaviour<GameDataManager>.Instance.HavenRoleDict[roleId];
        }

        string dateStr = string.Empty;
        DateTime date;
        // A join date that is missing or fails DateTime.TryParse leaves mDateJoined unchanged.
        if (BaseResponse.SerializeFrom(response, "joined", ref dateStr) && DateTime.TryParse(dateStr, out date))
        {
            mDateJoined = date;
        }

		int havenId = 0;
		if (BaseResponse.SerializeFrom(response, "haven_id", ref havenId))
		{
			// The haven is only looked up by id; it is not filled from this response.
			mHaven = BaseModelResponse<HavenModel>.Get(havenId);
		}
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return null;
    }

    #endregion

    #region properties

    public PlayerModel Player { get { return mPlayer; } }
    public HavenRoleModel Role { get { return mRole; } }
    public System.DateTime DateJoined { get { return mDateJoined; } }
	public HavenModel Haven { get { return mHaven;} }

    #endregion
}
