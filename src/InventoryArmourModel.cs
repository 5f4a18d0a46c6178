/// <summary>
/// A piece of armour the player owns: its wear (condition, in percent), its upgrade level and what
/// repairing and upgrading it cost. A hunt lowers Condition as the piece of armour is used.
/// </summary>
public class InventoryArmourModel : InventoryItemModel
{
	#region constructors

	public InventoryArmourModel()
	{
	}

	#endregion

	#region properties

	public ArmourModel Item { get { return mItem as ArmourModel; } }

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
