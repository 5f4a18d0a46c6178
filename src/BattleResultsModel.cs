/// <summary>
/// Reads the outcome of a battle: the win flag, attack counts, losses and gains from top-level
/// keys, duel bonus figures from a duel_bonuses sub-response, and the per-attack rolls as a list of
/// booleans. SerializeTo returns null.
/// </summary>
public class BattleResultsModel : BaseResponse {
	#region fields

	private bool mPlayerWon;
	private int mSuccessfulAttacks;
	private int mFailedAttacks;
	private int mHealthLoss;
	private int mStaminaLoss;
	private int mXpGained;
	private int mCashChange;
	private int mAethyrChange;

	private int mDuelBonuses;
	private int mDuelHealthPenalty;

	private BetterList<bool> mRolls;

	#endregion

	#region constructors

	public BattleResultsModel() {
	}

	#endregion

	#region methods

	public override void SerializeFrom(WebServiceResponseModel response, System.DateTime timestamp) {
		base.SerializeFrom(response, timestamp);
	
		BaseResponse.SerializeFrom(response, "player_won", ref mPlayerWon);
		BaseResponse.SerializeFrom(response, "successful_attacks", ref mSuccessfulAttacks);
		BaseResponse.SerializeFrom(response, "failed_attacks", ref mFailedAttacks);
		BaseResponse.SerializeFrom(response, "health_loss", ref mHealthLoss);
		BaseResponse.SerializeFrom(response, "stamina_loss", ref mStaminaLoss);
		// The xp_gain key fills the field exposed as XpGained.
		BaseResponse.SerializeFrom(response, "xp_gain", ref mXpGained);
		BaseResponse.SerializeFrom(response, "cash_change", ref mCashChange);
		BaseResponse.SerializeFrom(response, "aethyr_change", ref mAethyrChange);

		// Here duel_bonuses hangs directly off the response, whereas BattleModel reads it from
		// inside the player sub-response.
		WebServiceResponseModel duelBonusResponse = response.GetSubResponse("duel_bonuses");
		
		// The duel_skill_bonus key feeds the property named DuelBonuses.
		BaseResponse.SerializeFrom(duelBonusResponse, "duel_skill_bonus", ref mDuelBonuses);
		BaseResponse.SerializeFrom(duelBonusResponse, "health_penalty", ref mDuelHealthPenalty);

		// Replaces any earlier list with the one GetArray returns for rolls, rather than appending
		// to it.
		mRolls = response.GetArray<bool>("rolls");
	}

	public override WebServiceResponseModel SerializeTo() {
		return null;
	}

	#endregion

	#region properties

	public bool PlayerWon { get { return mPlayerWon;} }
	public int SuccessfulAttacks{get {return mSuccessfulAttacks;} }
	public int FailedAttacks{get {return mFailedAttacks;} }
	public int HealthLoss { get { return mHealthLoss;} }
	public int StaminaLoss { get { return mStaminaLoss;} }
	public int XpGained { get { return mXpGained;} }
	public int CashChange { get { return mCashChange;} }
	public int AethyrChange { get { return mAethyrChange;} }

	public int DuelBonuses { get { return mDuelBonuses; } }
	public int DuelHealthPenalty { get { return mDuelHealthPenalty; } }
	public BetterList<bool> Rolls { get { return mRolls;} }

	#endregion
}
