/// <summary>
/// A stack of a tactical (duel) item the player owns.
/// </summary>
public class InventoryTacticalItemModel : InventoryItemModel
{
	#region constructors

	public InventoryTacticalItemModel()
	{
	}

	#endregion

	#region properties

	public TacticalItemModel Item { get { return mItem as TacticalItemModel; } }

	public int Qty { get { return mQty; } }

	#endregion
}
