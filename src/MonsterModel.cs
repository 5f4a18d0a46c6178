using System;

/// <summary>
/// A hunt monster. The table gives its level-1 stats and a level modifier; the monster has no level
/// of its own until ScaleMonster sets one from the player's level, and its health, damage and
/// defense grow in proportion to that level.
/// </summary>
public class MonsterModel : BaseModelResponse<MonsterModel>
{
	#region fields

	private string mId;
	private string mName;
	private string mImage;
	private int mLevelModifier;
	private float mBaseHealth;
	private float mBaseDamage;
	private float mBaseDefense;
	private string mAttackSound;
	private string mDeathSound;

	private int mLevel;
	private float mMaxHealth;
	private float mDamage;
	private float mDefense;

	#endregion

	#region constructors

	public MonsterModel()
	{
	}

	#endregion

	#region methods

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		BaseResponse.SerializeFrom(response, "monster_id", ref mId);
		BaseResponse.SerializeFrom(response, "name", ref mName);
		BaseResponse.SerializeFrom(response, "image", ref mImage);
		BaseResponse.SerializeFrom(response, "level_modifier", ref mLevelModifier);
		BaseResponse.SerializeFrom(response, "health", ref mBaseHealth);
		BaseResponse.SerializeFrom(response, "damage", ref mBaseDamage);
		BaseResponse.SerializeFrom(response, "defense", ref mBaseDefense);
		BaseResponse.SerializeFrom(response, "attack_sound", ref mAttackSound);
		BaseResponse.SerializeFrom(response, "death_sound", ref mDeathSound);
	}

	/// <summary>
	/// Writes the table row only; the scaled level and stats are not kept.
	/// </summary>
	public override WebServiceResponseModel SerializeTo()
	{
		WebServiceResponseModel result = base.SerializeTo();

		BaseResponse.SerializeTo(ref result, "monster_id", mId);
		BaseResponse.SerializeTo(ref result, "name", mName);
		BaseResponse.SerializeTo(ref result, "image", mImage);
		BaseResponse.SerializeTo(ref result, "level_modifier", mLevelModifier);
		BaseResponse.SerializeTo(ref result, "health", mBaseHealth);
		BaseResponse.SerializeTo(ref result, "damage", mBaseDamage);
		BaseResponse.SerializeTo(ref result, "defense", mBaseDefense);
		BaseResponse.SerializeTo(ref result, "attack_sound", mAttackSound);
		BaseResponse.SerializeTo(ref result, "death_sound", mDeathSound);

		return result;
	}

	/// <summary>
	/// Sets the monster's level to the player's level plus the level modifier, at least 1, and
	/// scales the level-1 stats by it: a monster with health 40 and modifier +1 met at player level
	/// 4 is level 5 with 200 health.
	/// </summary>
	public void ScaleMonster(int level)
	{
		mLevel = Math.Max(level + mLevelModifier, 1);
		mMaxHealth = mBaseHealth * mLevel;
		mDamage = mBaseDamage * mLevel;
		mDefense = mBaseDefense * mLevel;
	}

	#endregion

	#region properties

	public string Id { get { return mId; } }
	public string Name { get { return mName; } }
	public string Image { get { return mImage; } }

	/// <summary>
	/// Zero until ScaleMonster has run.
	/// </summary>
	public int Level { get { return mLevel; } }
	public int LevelModifier { get { return mLevelModifier; } }
	public float MaxHealth { get { return mMaxHealth; } }
	public float Damage { get { return mDamage; } }
	public float Defense { get { return mDefense; } }

	public string AttackSound { get { return mAttackSound; } }
	public string DeathSound { get { return mDeathSound; } }

	#endregion
}
