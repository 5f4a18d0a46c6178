/// <summary>
/// Reads a battle setup response: the opponent through PlayerModel's Get by user id, bonus and spy
/// figures from top-level camelCase keys, and the player's duel rating and duel bonuses from nested
/// snake_case sub-responses. All properties are read-only except BattleItem, which callers assign.
/// SerializeTo returns null, so nothing is written back.
/// </summary>
public class BattleModel : BaseResponse
{
    #region fields

    private PlayerModel mOpponent;
    private TacticalItemModel mOpponentBattleItem;
    private float mDistanceBonus;
    private float mGuildBonus;
    private float mRangeBonus;

    // Spy info

    private InventoryTacticalItemModel mBattleItem;
    private int mSpyCost;
    private int mSpyAttempt;
    private float mSpyRate;
    private float mSpyBattleRate;
    private int mResultSkill;
    private int mResultAethyr;
    private int mResultCash;
    private int mResultHealth;

    // Duel bonuses

    private int mDuelRating;
    private int mDuelHealthPenalty;
    private int mDuelRetaliation;
    private int mDuelPredatorDroneAttack;

    #endregion

    #region constructors

    public BattleModel()
    {
    }

    #endregion

    #region methods

    public override void SerializeFrom(WebServiceResponseModel response, System.DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        // The opponent is obtained by the sub-response's user_id through Get and then filled from
        // that same sub-response, so the instance Get returns is the one updated.
        WebServiceResponseModel opponentResponse = response.GetSubResponse("opponent");
        mOpponent = BaseModelResponse<PlayerModel>.Get(opponentResponse.GetInt("user_id"));
        mOpponent.SerializeFrom(opponentResponse, timestamp);

        // These keys are camelCase on the top-level response, unlike the snake_case keys nested
        // below.
        BaseResponse.SerializeFrom(response, "distanceBonus", ref mDistanceBonus);
        BaseResponse.SerializeFrom(response, "guildBonus", ref mGuildBonus);
        BaseResponse.SerializeFrom(response, "rangeBonus", ref mRangeBonus);

        BaseResponse.SerializeFrom(response, "spyCost", ref mSpyCost);
        BaseResponse.SerializeFrom(response, "spyAttempt", ref mSpyAttempt);
        BaseResponse.SerializeFrom(response, "spyRate", ref mSpyRate);
        BaseResponse.SerializeFrom(response, "spyBattleRate", ref mSpyBattleRate);
        BaseResponse.SerializeFrom(response, "resultSkill", ref mResultSkill);
        BaseResponse.SerializeFrom(response, "resultAethyr", ref mResultAethyr);
        BaseResponse.SerializeFrom(response, "resultCash", ref mResultCash);
        BaseResponse.SerializeFrom(response, "resultHealth", ref mResultHealth);

        // Duel bonuses

        WebServiceResponseModel playerBattleResponse = response.GetSubResponse("player");

        BaseResponse.SerializeFrom(playerBattleResponse, "duel_rating", ref mDuelRating);

        WebServiceResponseModel bonusesResponse = playerBattleResponse.GetSubResponse("duel_bonuses");

        BaseResponse.SerializeFrom(bonusesResponse, "health_penalty", ref mDuelHealthPenalty);
        BaseResponse.SerializeFrom(bonusesResponse, "duel_retaliation_bonus", ref mDuelRetaliation);
        // This value is read back through HavenAttackBonus, not a property named after its key.
        BaseResponse.SerializeFrom(bonusesResponse, "haven_predator_drone_bonus", ref mDuelPredatorDroneAttack);
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return null;
    }

    #endregion

    #region properties

    /// <summary>
    /// Null until SerializeFrom has run.
    /// </summary>
    public PlayerModel Opponent { get { return mOpponent; } }
    public TacticalItemModel OpponentBattleItem { get { return mOpponentBattleItem; } }
    public float DistanceBonus { get { return mDistanceBonus;} }
    public float GuildBonus { get { return mGuildBonus;} }
    public float RangeBonus { get { return mRangeBonus;} }

    public InventoryTacticalItemModel BattleItem
    {
        get
        {
            return mBattleItem;
        }

        set
        {
            mBattleItem = value;
        }
    }

    public int SpyCost { get { return mSpyCost;} }
    public int SpyAttempt { get { return mSpyAttempt;} }

    public float SpyRate { get { return mSpyRate;} }
    
    public float SpyBattleRate { get { return mSpyBattleRate;} }

    public int ResultSkill { get { return mResultSkill;} }
    public int ResultAethyr { get { return mResultAethyr;} }
    public int ResultCash { get { return mResultCash;} }
    public int ResultHealth { get { return mResultHealth;} }

    /// <summary>
    /// Comes from the duel_bonuses under player, not from a battle result.
    /// </summary>
    public int HealthPenalty { get { return mDuelHealthPenalty; } }
    public int DuelRetaliation { get { return mDuelRetaliation; } }
    public int HavenAttackBonus { get { return mDuelPredatorDroneAttack; } }
    public int DuelRating{ get { return mDuelRating; } }

    #endregion
}
