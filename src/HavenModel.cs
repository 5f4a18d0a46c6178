/*
 * Reads a haven's details from top-level keys, links its location through LocationModel's Get, and
 * rebuilds its equipment upgrade list from the equipment array. SerializeTo returns null.
 */
using System;

public class HavenModel : BaseModelResponse<HavenModel>
{
    #region fields

    private int mId;
    private LocationModel mLocation;
    private DateTime mFounded;
    private bool mCanAnyoneJoin;
    private bool mIsSanctum;
    private int mLevel;
    private int mMemberCount;
    private BetterList<HavenMemberModel> mMembers = new BetterList<HavenMemberModel>();
    private BetterList<HavenUpgradeModel> mUpgrades = new BetterList<HavenUpgradeModel>();
    private int mFeeAethyr;
    private int mFeeCash;

    #region properties

	/// <summary>
	/// The setters let callers fill Id and Location without a response.
	/// </summary>
	public int Id { get { return mId; } set {mId = value; } }
    public LocationModel Location { get { return mLocation; } set {mLocation = value;} }
    public DateTime Founded { get { return mFounded; } }
    public bool CanAnyoneJoin { get { return mCanAnyoneJoin; } }
    public bool IsSanctum { get { return mIsSanctum; } }
    public int MemberCount { get { return mMemberCount; } }
    public BetterList<HavenMemberModel> Members { get { return mMembers; } }
    public BetterList<HavenUpgradeModel> Upgrades { get { return mUpgrades; } }
    public int Level { get { return mLevel; } }
    public int FeeAethyr { get { return mFeeAethyr; } }
    public int FeeCash { get { return mFeeCash; } }

    #endregion

    #endregion

    #region constructors

    public HavenModel()
    {
    }

    #endregion

    #region public methods

    public override void SerializeFrom(WebServiceResponseModel response, System.DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        // The id is read from the haven_id key.
        BaseResponse.SerializeFrom(response, "haven_id", ref mId);
        BaseResponse.SerializeFrom(response, "founded", ref mFounded);
        BaseResponse.SerializeFrom(response, "can_anyone_join", ref mCanAnyoneJoin);
        BaseResponse.SerializeFrom(response, "is_sanctum", ref mIsSanctum);
        BaseResponse.SerializeFrom(response, "level", ref mLevel);
        BaseResponse.SerializeFrom(response, "member_count", ref mMemberCount);
        BaseResponse.SerializeFrom(response, "fee_aethyr", ref mFeeAethyr);
        BaseResponse.SerializeFrom(response, "fee_cash", ref mFeeCash);

        // The location is fetched by location_id and filled from this flat response, so location
        // fields share the haven's response.
        if (response.HasKey("location_id")) {
            mLocation = BaseModelResponse<LocationModel>.Get(response.GetInt("location_id"));
            mLocation.SerializeFrom(response, timestamp);
        }

        if (response.HasKey("equipment")) {
            // Upgrades are cleared and rebuilt only when equipment is present; a response without
            // it keeps the previous list, which matters when the same instance is updated again.
            mUpgrades.Clear();

            BetterList<WebServiceResponseModel> upgradesResponse = response.GetArray<WebServiceResponseModel>("equipment");
            for (int j = 0; j < upgradesResponse.size; j++) {
                // Each array element becomes a new HavenUpgradeModel, added in array order.
                HavenUpgradeModel upgrade = new HavenUpgradeModel();
                upgrade.SerializeFrom(upgradesResponse[j], timestamp);
                mUpgrades.Add(upgrade);
            }
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return null;
    }

    #endregion
}
