/// <summary>
/// A stack of a consumable item the player owns, such as health packs. A hunt counts down Qty as
/// packs are used and reports the count left when it finishes.
/// </summary>
public class InventoryConsumableItemModel : InventoryItemModel
{
	#region constructors

	public InventoryConsumableItemModel()
	{
	}

	#endregion

	#region properties

	public int Qty
	{
		get { return mQty; }
		set { mQty = value; }
	}

	#endregion
}
