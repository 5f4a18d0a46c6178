/*
 * Base model for shop and inventory items, read from a web service response and written back in
 * the same shape. SerializeFrom copies scalar fields, builds purchase and sell prices from a
 * nested prices object, and parses a nested attributes object into an AttributeListModel. The
 * static SerializeItem picks the subclass from category_id and keeps one instance per item id in
 * the inherited mObjects cache, refreshing an existing instance instead of creating a new one.
 * Name and Description hold localization keys that are resolved only when the properties are read.
 */
using UnityEngine;
using System;

public class ItemModel : BaseModelResponse<ItemModel>
{
	private string mId;
	private string mCategory;
	private string mName;
	private string mDescription;
	private string mImage;

	private int mLevel;
	private bool mHidden;
	private bool mCanBeActivated;

	private PriceModel mPurchasePrice;
	private PriceModel mSellPrice;

	/// <summary>
	/// Null unless the response carried a non-null attributes object.
	/// </summary>
	private AttributeListModel mAttributes;
	
	private int mPriority;
	private string mPriceMultiplier;
	
	private int mHardLimit;
	
	public ItemModel ()
	{

	}

	public override void SerializeFrom (WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom (response, timestamp);

		// Name and description are not read from the response but derived from the id as
		// localization keys. For item_id sword01 they become item_name_sword01 and
		// item_description_sword01.
		if(SerializeFrom (response, "item_id", ref mId))
		{
			mName = "item_name_"+mId;
			mDescription = "item_description_"+mId;
		}
		
		SerializeFrom (response, "category_id", ref mCategory);
		SerializeFrom (response, "image", ref mImage);
		
		SerializeFrom (response, "level_required", ref mLevel);
		SerializeFrom (response, "hidden", ref mHidden);
		SerializeFrom (response, "can_be_activated", ref mCanBeActivated);
		
		SerializeFrom (response, "priority", ref mPriority);
		SerializeFrom (response, "price_multiplier", ref mPriceMultiplier);
		
		SerializeFrom (response, "hard_limit", ref mHardLimit);
		
		// market_price fills the purchase price and buy_back fills the sell price. Both come from
		// the nested prices object, not the top level.
		if (response.HasKey ("prices")) 
		{
			WebServiceResponseModel prices = response.GetSubResponse ("prices");

			PriceModel.SerializePriceFrom (prices, timestamp, "market_price", ref mPurchasePrice);
			PriceModel.SerializePriceFrom (prices, timestamp, "buy_back", ref mSellPrice);
		}

		if (response.HasKey ("attributes")) {
			WebServiceResponseModel attributesResponse = response.GetSubResponse ("attributes");

			if (attributesResponse != null) {
				mAttributes = new AttributeListModel ();
				mAttributes.SerializeFrom (attributesResponse, timestamp);
			}
		}
	}


	public override WebServiceResponseModel SerializeTo()
	{
		WebServiceResponseModel response = base.SerializeTo();

		// Name and description are not written, because they are rebuilt from item_id when the
		// response is read.
		SerializeTo(ref response, "item_id", mId);
		SerializeTo(ref response, "category_id", mCategory);
		SerializeTo(ref response, "image", mImage);
		
		SerializeTo(ref response, "level_required", mLevel);
		SerializeTo(ref response, "hidden", mHidden);
		SerializeTo(ref response, "can_be_activated", mCanBeActivated);
		
		SerializeTo(ref response, "priority", mPriority);
		SerializeTo(ref response, "price_multiplier", mPriceMultiplier);
		
		SerializeTo(ref response, "hard_limit", mHardLimit);
		
		// A prices object is added only when at least one price serialized, so an item without
		// prices round-trips without an empty prices entry.
		bool hasPrices = false;
		WebServiceResponseModel prices = new WebServiceResponseModel();
		
		if (mPurchasePrice != null) 
		{
			WebServiceResponseModel purchasePriceResponse = mPurchasePrice.SerializeTo();
			
			if(purchasePriceResponse != null)
			{
				prices.SetSubResponse ("market_price", purchasePriceResponse);
				hasPrices = true;
			}
		}
		
		if (mSellPrice != null) 
		{
			WebServiceResponseModel sellPriceResponse = mSellPrice.SerializeTo();
			
			if(sellPriceResponse != null)
			{
				prices.SetSubResponse ("buy_back", sellPriceResponse);
				hasPrices = true;
			}
		}
		
		if(hasPrices)
		{
			response.SetSubResponse("prices", prices);
		}
		
		if (mAttributes != null) 
		{
			WebServiceResponseModel attributesResponse = mAttributes.SerializeTo ();

			if (attributesResponse != null) {
				response.SetSubResponse ("attributes", attributesResponse);
			}
		}

		return response;
	}

	/// <summary>
	/// Reading needs both item_id and category_id. If either is missing, or the category is not
	/// weapon, armour, consumable or tactical, nothing is cached and null is returned. A new id
	/// creates and caches the subclass instance, while a known id reuses the cached one, so the
	/// cast assumes the category has not changed since the first read.
	/// </summary>
	public static ItemModel SerializeItem (WebServiceResponseModel response, DateTime timestamp)
	{
		string id = string.Empty;
		string category = string.Empty;

		if (SerializeFrom (response, "item_id", ref id) 
			&& SerializeFrom (response, "category_id", ref category)) {
			if (!mObjects.ContainsKey (id)) {
				switch (category) {
					case "weapon": {
						WeaponModel weapon = new WeaponModel ();
						weapon.SerializeFrom (response, timestamp);
						mObjects.Add (id, weapon);
						return weapon;
					}
				
					case "armour": {
						ArmourModel armour = new ArmourModel ();
						armour.SerializeFrom (response, timestamp);
						mObjects.Add (id, armour);
						return armour;
					}
				
					case "consumable": {
						ConsumableItemModel consumable = new ConsumableItemModel ();
						consumable.SerializeFrom (response, timestamp);
						mObjects.Add (id, consumable);
						return consumable;
					}
				
					case "tactical": {
						TacticalItemModel tactical = new TacticalItemModel ();
						tactical.SerializeFrom (response, timestamp);
						mObjects.Add (id, tactical);
						return tactical;
					}
				}
			} else {
				switch (category) {
					case "weapon": {
						WeaponModel weapon = (WeaponModel) Get (id);
						weapon.SerializeFrom (response, timestamp);
						return weapon;
					}
				
					case "armour": {
						ArmourModel armour = (ArmourModel) Get (id);
						armour.SerializeFrom (response, timestamp);
						return armour;
					}
				
					case "consumable": {
						ConsumableItemModel consumable = (ConsumableItemModel) Get (id);
						consumable.SerializeFrom (response, timestamp);
						return consumable;
					}
				
					case "tactical": {
						TacticalItemModel tactical = (TacticalItemModel) Get (id);
						tactical.SerializeFrom (response, timestamp);
						return tactical;
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// This is an exact type comparison, so a class derived from WeaponModel would not count as a
	/// weapon; the other three checks work the same way.
	/// </summary>
	public virtual bool IsWeapon ()
	{
		return GetType () == typeof(WeaponModel);
	}

	public virtual bool IsArmour ()
	{
		return GetType () == typeof(ArmourModel);
	}

	public virtual bool IsConsumable ()
	{
		return GetType () == typeof(ConsumableItemModel);
	}

	public virtual bool IsTactical ()
	{
		return GetType () == typeof(TacticalItemModel);
	}

	public string Id
	{
		get { return mId; }
	}
	
	public string Name
	{
		// Looks up the derived localization key on every read rather than storing the translated
		// text.
		get { return GameDataManager.Instance.LocalizationDict[mName]; }
	}

	public string Description
	{
		get { return GameDataManager.Instance.LocalizationDict[mDescription]; }
	}
	
	public string Image
	{
		get { return mImage; }
	}

	public int Level
	{
		get { return mLevel; }
	}

	public bool Hidden
	{
		get { return mHidden; }
	}

	public bool CanBeActivated
	{
		get { return mCanBeActivated; }
	}

	public PriceModel PurchasePrice
	{
		get { return mPurchasePrice; }
	}
	
	public bool HasPurchasePrice 
	{
		get { return mPurchasePrice != null; }
	}

	public PriceModel SellPrice
	{
		get { return mSellPrice; }
	}

	public bool HasSellPrice 
	{
		get { return mSellPrice != null; }
	}

	public AttributeListModel Attributes
	{
		get { return mAttributes; }
	}
	
	public int Priority
	{
		get { return mPriority; }
	}
	
	public string PriceMultiplier
	{
		get { return mPriceMultiplier; }
	}
	
	public int HardLimit
	{
		get { return mHardLimit; }
	}
	
	/// <summary>
	/// Only a positive hard_limit counts as a limit; zero or a negative value means none.
	/// </summary>
	public bool HasHardLimit
	{
		get { return mHardLimit > 0; }
	}
}
