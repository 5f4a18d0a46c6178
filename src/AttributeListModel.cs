/*
 * Holds the attribute bonuses attached to an item. It reads them from a response whose keys are
 * attribute ids and whose values are nested attribute objects. SerializeFrom fills eighteen named
 * fields for well-known ids, then rebuilds a general list with one AttributeModel per key in the
 * response, so a named attribute appears both in its field and in the list. SerializeTo writes the
 * named fields first and then every list entry, keyed by each entry's own AttributeId. The Has
 * properties and the list lookups let callers test for an attribute before reading it, because
 * absent ones are null.
 */
using UnityEngine;
using System;

public class AttributeListModel : BaseResponse
{
	/// <summary>
	/// Named slots for well-known attribute ids. Each is null when its key was missing from the
	/// last response read, which the matching Has property reports.
	/// </summary>
	private AttributeModel mHuntDamage;
	private AttributeModel mHuntDefense;
	private AttributeModel mHuntXP;
	private AttributeModel mRiftAethyrReward;
	private AttributeModel mRiftXP;
	private AttributeModel mDuelDamage;
	private AttributeModel mDuelDefense;
	private AttributeModel mDuelXP;
	private AttributeModel mPassiveDuelDamage;
	private AttributeModel mPassiveDuelDefense;
	private AttributeModel mDuelInitiative;
	private AttributeModel mHealXP;
	private AttributeModel mHealth;
	private AttributeModel mHealthRegen;
	private AttributeModel mEnergy;
	private AttributeModel mEnergyRegen;
	private AttributeModel mStamina;
	private AttributeModel mStaminaRegen;
	
	/// <summary>
	/// Every attribute from the last read, in the order response.Keys yields them. It is created
	/// once and cleared, not replaced, on each read, so references obtained through AttributeList
	/// stay the same object.
	/// </summary>
	private BetterList<AttributeModel> mAttributeList = new BetterList<AttributeModel>();
	
	public AttributeListModel()
	{
		
	}
	
	
	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);
		
		// Each call assigns its field outright, so a key missing from this response sets the field
		// to null even if an earlier read had filled it.
		SerializeAttributeFrom(response, timestamp, "hunt_attack", out mHuntDamage);
		SerializeAttributeFrom(response, timestamp, "hunt_defense", out mHuntDefense);
		SerializeAttributeFrom(response, timestamp, "hunt_xp", out mHuntXP);
		SerializeAttributeFrom(response, timestamp, "rift_aethyr_rewards", out mRiftAethyrReward);
		SerializeAttributeFrom(response, timestamp, "rift_xp", out mRiftXP);
		SerializeAttributeFrom(response, timestamp, "duel_attack", out mDuelDamage);
		SerializeAttributeFrom(response, timestamp, "duel_defense", out mDuelDefense);
		SerializeAttributeFrom(response, timestamp, "duel_xp", out mDuelXP);
		SerializeAttributeFrom(response, timestamp, "duel_initiative", out mDuelInitiative);
		SerializeAttributeFrom(response, timestamp, "passive_duel_attack", out mPassiveDuelDamage);
		SerializeAttributeFrom(response, timestamp, "passive_duel_defense", out mPassiveDuelDefense);
		SerializeAttributeFrom(response, timestamp, "heal_xp", out mHealXP);
		SerializeAttributeFrom(response, timestamp, "health", out mHealth);
		SerializeAttributeFrom(response, timestamp, "health_regen", out mHealthRegen);
		SerializeAttributeFrom(response, timestamp, "energy", out mEnergy);
		SerializeAttributeFrom(response, timestamp, "energy_regen", out mEnergyRegen);
		SerializeAttributeFrom(response, timestamp, "stamina", out mStamina);
		SerializeAttributeFrom(response, timestamp, "stamina_regen", out mStaminaRegen);
		
		// Cleared before refilling so repeated reads do not accumulate entries from older
		// responses.
		mAttributeList.Clear();
		
		// Every key becomes a list entry, including the eighteen handled above, so those
		// attributes are parsed a second time into separate objects.
		foreach(string key in response.Keys)
		{
			AttributeModel attribute = new AttributeModel();
			// The out call replaces the object made on the line above. Since key comes from
			// response.Keys, HasKey is true and a parsed model is added.
			SerializeAttributeFrom(response, timestamp, key, out attribute);
			mAttributeList.Add(attribute);
		}
	}
	
	
	public override WebServiceResponseModel SerializeTo()
	{
		WebServiceResponseModel response = base.SerializeTo();
		
		// Null named fields are skipped, so only attributes that were read are written back.
		SerializeAttributeTo(ref response, "hunt_attack", mHuntDamage);
		SerializeAttributeTo(ref response, "hunt_defense", mHuntDefense);
		SerializeAttributeTo(ref response, "hunt_xp", mHuntXP);
		SerializeAttributeTo(ref response, "rift_aethyr_rewards", mRiftAethyrReward);
		SerializeAttributeTo(ref response, "rift_xp", mRiftXP);
		SerializeAttributeTo(ref response, "duel_attack", mDuelDamage);
		SerializeAttributeTo(ref response, "duel_defense", mDuelDefense);
		SerializeAttributeTo(ref response, "duel_xp", mDuelXP);
		SerializeAttributeTo(ref response, "duel_initiative", mDuelInitiative);
		SerializeAttributeTo(ref response, "passive_duel_attack", mPassiveDuelDamage);
		SerializeAttributeTo(ref response, "passive_duel_defense", mPassiveDuelDefense);
		SerializeAttributeTo(ref response, "heal_xp", mHealXP);
		SerializeAttributeTo(ref response, "health", mHealth);
		SerializeAttributeTo(ref response, "health_regen", mHealthRegen);
		SerializeAttributeTo(ref response, "energy", mEnergy);
		SerializeAttributeTo(ref response, "energy_regen", mEnergyRegen);
		SerializeAttributeTo(ref response, "stamina", mStamina);
		SerializeAttributeTo(ref response, "stamina_regen", mStaminaRegen);
		
		// List entries are written under their AttributeId rather than the key they were read
		// from. Where an id matches a named key, this second write targets the same key after the
		// named one.
		foreach (AttributeModel attribute in AttributeList)
		{
			SerializeAttributeTo(ref response, attribute.AttributeId, attribute);
		}
		
		return response;
	}
	
	
	/// <summary>
	/// Shared reader for one attribute: it builds a fresh AttributeModel from the sub-response
	/// under attributeId, or yields null when the key is absent.
	/// </summary>
	private void SerializeAttributeFrom(WebServiceResponseModel response, DateTime timestamp, string attributeId, out AttributeModel attribute)
	{
		if(response.HasKey(attributeId))
		{
			attribute = new AttributeModel();
			attribute.SerializeFrom(response.GetSubResponse(attributeId), timestamp);
		}
		else
		{
			attribute = null;
		}
	}
	
	
	/// <summary>
	/// Writes the attribute's serialized form as a sub-response under attributeId; a null attribute
	/// leaves response untouched.
	/// </summary>
	private void SerializeAttributeTo(ref WebServiceResponseModel response, string attributeId, AttributeModel attribute)
	{
		if(attribute != null)
		{
			WebServiceResponseModel subResponse = attribute.SerializeTo();
			response.SetSubResponse(attributeId, subResponse);
		}
	}
	
	
	public AttributeModel HuntDamage
	{
		get { return mHuntDamage; }
	}
	
	public bool HasHuntDamage
	{
		get { return mHuntDamage != null; }
	}
	
	public AttributeModel HuntDefense
	{
		get { return mHuntDefense; }
	}
	
	public bool HasHuntDefense
	{
		get { return mHuntDefense != null; }
	}
	
	public AttributeModel HuntXP
	{
		get { return mHuntXP; }
	}
	
	public bool HasHuntXP
	{
		get { return mHuntXP != null; }
	}
	
	public AttributeModel RiftAethyrReward
	{
		get { return mRiftAethyrReward; }
	}
	
	public bool HasRiftAethyrReward
	{
		get { return mRiftAethyrReward != null; }
	}
	
	public AttributeModel RiftXP
	{
		get { return mRiftXP; }
	}
	
	public bool HasRiftXP
	{
		get { return mRiftXP != null; }
	}
	
	public AttributeModel DuelDamage
	{
		get { return mDuelDamage; }
	}
	
	public bool HasDuelDamage
	{
		get { return mDuelDamage != null; }
	}
	
	public AttributeModel DuelDefense
	{
		get { return mDuelDefense; }
	}
	
	public bool HasDuelDefense
	{
		get { return mDuelDefense != null; }
	}
	
	public AttributeModel DuelXP
	{
		get { return mDuelXP; }
	}
	
	public bool HasDuelXP
	{
		get { return mDuelXP != null; }
	}
	
	public AttributeModel PassiveDuelDamage
	{
		get { return mPassiveDuelDamage; }
	}
	
	public bool HasPassiveDuelDamage
	{
		get { return mPassiveDuelDamage != null; }
	}
	
	public AttributeModel PassiveDuelDefense
	{
		get { return mPassiveDuelDefense; }
	}
	
	public bool HasPassiveDuelDefense
	{
		get { return mPassiveDuelDefense != null; }
	}
	
	public AttributeModel DuelInitiative
	{
		get { return mDuelInitiative; }
	}
	
	public bool HasDuelInitiative
	{
		get { return mDuelInitiative != null; }
	}
	
	public AttributeModel HealXP
	{
		get { return mHealXP; }
	}
	
	public bool HasHealXP
	{
		get { return mHealXP != null; }
	}
	
	public AttributeModel Health
	{
		get { return mHealth; }
	}
	
	public bool HasHealth
	{
		get { return mHealth != null; }
	}
	
	public AttributeModel HealthRegen
	{
		get { return mHealthRegen; }
	}
	
	public bool HasHealthRegen
	{
		get { return mHealthRegen != null; }
	}
	
	public AttributeModel Energy
	{
		get { return mEnergy; }
	}
	
	public bool HasEnergy
	{
		get { return mEnergy != null; }
	}
	
	public AttributeModel EnergyRegen
	{
		get { return mEnergyRegen; }
	}
	
	public bool HasEnergyRegen
	{
		get { return mEnergyRegen != null; }
	}
	
	public AttributeModel Stamina
	{
		get { return mStamina; }
	}
	
	public bool HasStamina
	{
		get { return mStamina != null; }
	}
	
	public AttributeModel StaminaRegen
	{
		get { return mStaminaRegen; }
	}
	
	public bool HasStaminaRegen
	{
		get { return mStaminaRegen != null; }
	}
	
	/// <summary>
	/// Returns the live list, not a copy, so changes made by callers are seen by SerializeTo and by
	/// the lookups below.
	/// </summary>
	public BetterList<AttributeModel> AttributeList
	{
		get { return mAttributeList; }
	}
	
	
	/// <summary>
	/// Linear scan comparing each entry's AttributeId, which comes from its own attribute_id field.
	/// It returns true on the first match and false for an empty list or no match.
	/// </summary>
	public bool HasAttributeModel(string id)
	{
		foreach(AttributeModel attribute in AttributeList)
		{
			if(attribute.AttributeId == id)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Same scan as HasAttributeModel, but it returns the first matching entry or null when none
	/// matches, so callers can test the result for null instead of making a separate Has call.
	/// </summary>
	public AttributeModel GetAttributeModel(string id)
	{
		foreach(AttributeModel attribute in AttributeList)
		{
			if(attribute.AttributeId == id)
				return attribute;
		}
		return null;
	}
}
