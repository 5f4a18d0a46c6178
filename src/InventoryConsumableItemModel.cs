/// <summary>
/// A stack of a consumable item the player owns, such as health packs. A hunt counts down Qty as packs are used.
/// </summary>
public class InventoryConsumableItemModel : InventoryItemModel
{
}
