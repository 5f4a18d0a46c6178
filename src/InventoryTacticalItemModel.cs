/// <summary>
/// A stack of a tactical (duel) item the player owns.
/// </summary>
public class InventoryTacticalItemModel : InventoryItemModel
{
	public TacticalItemModel Item { get { return mItem as TacticalItemModel; } }
}
