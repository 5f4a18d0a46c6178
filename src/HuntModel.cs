/*
 * Holds one hunt parsed from a web service response: its id and type, the monsters and tanks
 * taking part, and four lists of named attack and defense bonuses. SerializeFrom fills every field
 * in one pass. It clears the lists, reads the scalars, resolves monster names through
 * GameDataManager, builds a HuntTankModel for each tank entry, and turns each key of the bonus
 * sub-objects into a HuntBonus. The public properties hand out the same list objects that each
 * parse clears and refills.
 */
using UnityEngine;
using System.Collections;

public class HuntModel : BaseModelResponse<HuntModel> {

	/// <summary>
	/// A bonus name paired with its value, read from one key of a bonus_factors or bonus_points
	/// object.
	/// </summary>
	public class HuntBonus
	{
		public string name;
		public float bonus;
	}
	
	private int mHuntId;
	private string mHuntType;
	
	private BetterList<MonsterModel> mMonsters = new BetterList<MonsterModel>();
	private BetterList<HuntTankModel> mTanks = new BetterList<HuntTankModel>();
	
	private BetterList<HuntBonus> mAttackBonusFactors = new BetterList<HuntBonus>();
	private BetterList<HuntBonus> mAttackBonusPoints = new BetterList<HuntBonus>();
	
	private BetterList<HuntBonus> mDefenseBonusFactors = new BetterList<HuntBonus>();
	private BetterList<HuntBonus> mDefenseBonusPoints = new BetterList<HuntBonus>();
	
	public HuntModel() : base()
	{
	}

	/// <summary>
	/// Runs the base parse first, then reads the hunt's own fields into lists emptied just below.
	/// </summary>
	public override void SerializeFrom(WebServiceResponseModel response, System.DateTime timestamp)
    {
		base.SerializeFrom(response, timestamp);
		
		// The lists are rebuilt on every parse, as RiftModel's are, so a hunt started again after leaving it
		// does not hold its monsters and helpers twice.
		mMonsters.Clear();
		mTanks.Clear();
		mAttackBonusFactors.Clear();
		mAttackBonusPoints.Clear();
		mDefenseBonusFactors.Clear();
		mDefenseBonusPoints.Clear();
		
		SerializeFrom(response, "hunt_id", ref mHuntId);
		SerializeFrom(response, "hunt_type", ref mHuntType);

		BetterList<string> monsterArray = response.GetArray<string>("monsters");
		for (int i = 0; i < monsterArray.size; i++) {
			// Monster entries arrive as string keys into GameDataManager.Instance.MonsterDict, so
			// that table must be filled before a hunt is parsed.
			mMonsters.Add(GameDataManager.Instance.MonsterDict[monsterArray[i]]);
		}
		
		BetterList<WebServiceResponseModel> tankArray = response.GetArray<WebServiceResponseModel>("tanks");
		for (int i = 0; i < tankArray.size; i++) {
			HuntTankModel ht = new HuntTankModel();
			// Each tank is parsed with the same timestamp as the hunt itself.
			ht.SerializeFrom(tankArray[i], timestamp);
			mTanks.Add(ht);
		}
		
		WebServiceResponseModel attackResponse	= response.GetSubResponse("attack_bonuses");
		// The bonus group and each of its bonus_factors and bonus_points objects may be absent;
		// the null checks skip them, and their lists stay empty after the clears above.
		if (attackResponse != null) {
			WebServiceResponseModel attackFactorsResponse	= attackResponse.GetSubResponse("bonus_factors");
			if (attackFactorsResponse != null) {
				// Every key of the object is a bonus name; for example {"fire": 1.5} becomes one
				// HuntBonus named fire with bonus 1.5, added in the order Keys returns.
				ArrayList attackFactorKeysArray	= attackFactorsResponse.Keys;
				
				for (int i = 0; i < attackFactorKeysArray.Count; i++) {
					mAttackBonusFactors.Add(SerializeHuntBonus(attackFactorsResponse, attackFactorKeysArray[i] as string));
				}			
			}

			WebServiceResponseModel attackPointsResponse	= attackResponse.GetSubResponse("bonus_points");
			if (attackPointsResponse != null) {
				ArrayList attackPointsKeysArray	= attackPointsResponse.Keys;
				
				for (int i = 0; i < attackPointsKeysArray.Count; i++) {
					mAttackBonusPoints.Add(SerializeHuntBonus(attackPointsResponse, attackPointsKeysArray[i] as string));
				}				
			}
		}
	
		WebServiceResponseModel defenseResponse	= response.GetSubResponse("defense_bonuses");
		if (defenseResponse != null) {
			// Defense bonuses have the same shape and follow the same rules as the attack block
			// above.
			WebServiceResponseModel defenseFactorsResponse	= defenseResponse.GetSubResponse("bonus_factors");
			if (defenseFactorsResponse != null) {
				ArrayList defenseFactorKeysArray	= defenseFactorsResponse.Keys;
				
				for (int i = 0; i < defenseFactorKeysArray.Count; i++) {
					mDefenseBonusFactors.Add(SerializeHuntBonus(defenseFactorsResponse, defenseFactorKeysArray[i] as string));
				}			
			}

			WebServiceResponseModel defensePointsResponse	= defenseResponse.GetSubResponse("bonus_points");
			if (defensePointsResponse != null) {
				ArrayList defensePointsKeysArray	= defensePointsResponse.Keys;
				
				for (int i = 0; i < defensePointsKeysArray.Count; i++) {
					mDefenseBonusPoints.Add(SerializeHuntBonus(defensePointsResponse, defensePointsKeysArray[i] as string));
				}				
			}
		}
    }
	
	/// <summary>
	/// Returns null, so this model builds no response of its own.
	/// </summary>
	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}
	
	private HuntBonus SerializeHuntBonus(WebServiceResponseModel bonusResponse, string bonusName)
	{
		// The decimal value is cast to float, so digits beyond float precision are dropped.
		return new HuntBonus(){ name = bonusName, bonus = (float)bonusResponse.GetDecimal(bonusName)};
	}
	
	public int HuntId
	{
		get
		{
			return mHuntId;
		}
	}
	
	public string HuntType
	{
		get
		{
			return mHuntType;
		}
	}
	
	/// <summary>
	/// Getters return the live lists, so a reference kept by a caller is emptied and refilled by
	/// the next SerializeFrom.
	/// </summary>
	public BetterList<MonsterModel> Monsters
	{
		get
		{
			return mMonsters;
		}
	}
	
	public BetterList<HuntTankModel> Tanks
	{
		get
		{
			return mTanks;
		}
	}
	
	public BetterList<HuntBonus> AttackBonusFactors
	{
		get
		{
			return mAttackBonusFactors;
		}
	}
	
	public BetterList<HuntBonus> AttackBonusPoints
	{
		get
		{
			return mAttackBonusPoints;
		}
	}

	public BetterList<HuntBonus> DefenseBonusFactors
	{
		get
		{
			return mDefenseBonusFactors;
		}
	}
	
	public BetterList<HuntBonus> DefenseBonusPoints
	{
		get
		{
			return mDefenseBonusPoints;
		}
	}
}
