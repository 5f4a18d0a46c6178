using System;

/// <summary>
/// One entry of the player's inventory: an item of ItemDict, keyed by its item id, with what the
/// player holds of it. The subclasses parallel WeaponModel, ArmourModel, TacticalItemModel and
/// ConsumableItemModel; each shows the part of the entry that fits its kind (condition, upgrade
/// level and prices for weapons and armour, a quantity for tactical and consumable items).
/// </summary>
public class InventoryItemModel : BaseResponse
{
	#region fields

	protected string mId;
	protected ItemModel mItem;
	protected int mQty;
	protected int mCondition;
	protected int mUpgradeLevel;
	protected PriceModel mRepairPrice;
	protected PriceModel mUpgradePrice;

	#endregion

	#region constructors

	public InventoryItemModel()
	{
	}

	#endregion

	#region methods

	/// <summary>
	/// The item comes from ItemDict, so item data must be loaded before the inventory is read. An
	/// entry is read whole: what the response leaves out (a quantity, a price) is none, also when
	/// an entry the player holds is read again.
	/// </summary>
	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		mQty = 0;
		mCondition = 0;
		mUpgradeLevel = 0;
		mRepairPrice = null;
		mUpgradePrice = null;

		if (SerializeFrom(response, "item_id", ref mId))
		{
			mItem = SingletonMonoBehaviour<GameDataManager>.Instance.ItemDict[mId];
		}

		SerializeFrom(response, "quantity", ref mQty);
		SerializeFrom(response, "condition", ref mCondition);
		SerializeFrom(response, "upgrade_level", ref mUpgradeLevel);

		// Both prices come from one "prices" block, as an item's market prices do.
		WebServiceResponseModel prices = response.GetSubResponse("prices");
		if (prices != null)
		{
			PriceModel.SerializePriceFrom(prices, timestamp, "repair", ref mRepairPrice);
			PriceModel.SerializePriceFrom(prices, timestamp, "upgrade", ref mUpgradePrice);
		}
	}

	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}

	/// <summary>
	/// Builds the entry of the kind that matches the item's type in ItemDict. Returns null when
	/// item_id is missing or names no known item.
	/// </summary>
	public static InventoryItemModel SerializeItem(WebServiceResponseModel response, DateTime timestamp)
	{
		string id = string.Empty;
		if (!SerializeFrom(response, "item_id", ref id))
		{
			return null;
		}

		ItemModel item = SingletonMonoBehaviour<GameDataManager>.Instance.ItemDict[id];
		if (item == null)
		{
			return null;
		}

		InventoryItemModel inventoryItem = null;
		if (item.IsWeapon())
		{
			inventoryItem = new InventoryWeaponModel();
		}
		else if (item.IsArmour())
		{
			inventoryItem = new InventoryArmourModel();
		}
		else if (item.IsTactical())
		{
			inventoryItem = new InventoryTacticalItemModel();
		}
		else if (item.IsConsumable())
		{
			inventoryItem = new InventoryConsumableItemModel();
		}

		if (inventoryItem != null)
		{
			inventoryItem.SerializeFrom(response, timestamp);
		}
		return inventoryItem;
	}

	public bool IsConsumable()
	{
		return GetType() == typeof(InventoryConsumableItemModel);
	}

	public bool IsTactical()
	{
		return GetType() == typeof(InventoryTacticalItemModel);
	}

	#endregion

	#region properties

	/// <summary>
	/// The item id, which is also the key of the entry in the player's inventory.
	/// </summary>
	public string Id { get { return mId; } }

	public int Qty
	{
		get { return mQty; }
		set { mQty = value; }
	}

	/// <summary>
	/// Wear of a weapon or a piece of armour, in percent; a hunt lowers it as the item is used.
	/// </summary>
	public int Condition
	{
		get { return mCondition; }
		set { mCondition = value; }
	}

	public int UpgradeLevel { get { return mUpgradeLevel; } }

	public PriceModel RepairPrice { get { return mRepairPrice; } }
	public bool HasRepairPrice { get { return mRepairPrice != null; } }

	public PriceModel UpgradePrice { get { return mUpgradePrice; } }
	public bool HasUpgradePrice { get { return mUpgradePrice != null; } }

	#endregion
}
