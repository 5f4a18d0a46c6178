/// <summary>
/// A piece of armour the player owns.
/// </summary>
public class InventoryArmourModel : InventoryItemModel
{
	public ArmourModel Item { get { return mItem as ArmourModel; } }
}
