/// <summary>
/// A weapon the player owns.
/// </summary>
public class InventoryWeaponModel : InventoryItemModel
{
	public WeaponModel Item { get { return mItem as WeaponModel; } }
}
