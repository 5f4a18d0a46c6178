/// <summary>
/// A weapon the player owns: its wear (condition, in percent), its upgrade level and what
/// repairing and upgrading it cost. A hunt lowers Condition as the weapon is used.
/// </summary>
public class InventoryWeaponModel : InventoryItemModel
{
	#region constructors

	public InventoryWeaponModel()
	{
	}

	#endregion

	#region properties

	public WeaponModel Item { get { return mItem as WeaponModel; } }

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
