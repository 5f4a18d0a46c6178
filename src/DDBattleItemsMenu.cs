using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Data structure to display the list of Battle Items that the player may use.
/// </summary>
public class DDBattleItemsMenu : MonoBehaviour
{
	private UIDraggablePanel itemsScrollPanel;

	// The current available cash to spend
	public UILabel _currentCash;
	// panel that displays all the items
	public UIGrid _itemsGrid;
	// the prefab to use for all the items in the _itemsGrid
	public GameObject _itemCellPrefab;

	// reference to the running instance of the DDBattle in the scene
	public DDBattle mRootRef;

	/// <summary>
	/// Holds every cell created by UpdateGrid, so the next rebuild can destroy them all before
	/// adding new ones.
	/// </summary>
	private BetterList<GameObject> mGridChildren = new BetterList<GameObject>();

	/// <summary>
	/// Function called when the GameObject is made active
	/// </summary>
	private void OnEnable()
	{
		// If the field is not set in the inspector, the DDBattle must sit on the grandparent of
		// this object. Otherwise the call in BuyItemResponse has no target.
		if (mRootRef == null)
		{
			mRootRef = transform.parent.parent.GetComponent<DDBattle>();
		}
		// This is paired with the removal in OnDisable, so a purchase is handled only while the
		// menu is shown. An unmatched += would run BuyItemResponse twice per purchase.
		SingletonMonoBehaviour<MarketManager>.Instance.OnPurchaseBattleItem += BuyItemResponse;

		// sets the amount to be displayed currently
		UpdateCash();
		// Fires off the functions to make / refresh the view of all possible items
		UpdateGrid();
	}

	/// <summary>
	/// Function called when the GameObject is made non-active
	/// </summary>
	private void OnDisable()
	{
		SingletonMonoBehaviour<MarketManager>.Instance.OnPurchaseBattleItem -= BuyItemResponse;
	}

	/// <summary>
	/// Update the view of the amount being displayed
	/// </summary>
	private void UpdateCash()
	{
		_currentCash.text = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Cash.ToString();
	}

	/// <summary>
	/// Refreshes the list of all the items that the player may use
	/// </summary>
	private void UpdateGrid()
	{
		for (int i = 0 ; i < mGridChildren.size ; ++i)
		{
			// GameObjects created from a prefab through NGUITools must be destroyed the same way
			NGUITools.DestroyImmediate(mGridChildren[i]);
		}
		// Clear this list so it can be reused
		mGridChildren.Clear();
		// Lays out the empty grid before the new cells are added.
		_itemsGrid.Reposition();

		// The index.  This will be increased each time an item is actually added to the grid
		int j = 0;
		// All the possible items that the player can buy
		BetterList<TacticalItemModel> lootItems = new BetterList<TacticalItemModel>();
		// Dictionary of all the items that the player currently has in their collection
		Dictionary<string, InventoryTacticalItemModel> inventoryDict = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.TacticalInventory;
		// Loop through the player's collection and add an item cell of each one they currently possess
		foreach (InventoryTacticalItemModel item in inventoryDict.Values)
		{
			// Only owned items with the duel_initiative attribute are listed. Each one is also
			// recorded in lootItems so the shop pass below skips it.
			if (item.Item.Attributes != null && item.Item.Attributes.HasAttributeModel("duel_initiative"))
			{
				lootItems.Add(item.Item);
				AddInventoryCell(item, j, item.Qty);
				++ j;
			}
		}
		// Loops through each item and creates a new cell displaying the information about the item and a button to purchase
		// or add to the character
		foreach (ItemModel itemModel in SingletonMonoBehaviour<GameDataManager>.Instance.ItemDict.Values)
		{
			// This is an exact type match, so subclasses of TacticalItemModel are excluded.
			if (itemModel.GetType() == typeof(TacticalItemModel) && itemModel.Attributes != null && !itemModel.Hidden)
			{
				// Shop items need a level no higher than the player's, must not be owned already,
				// must have a price and must have duel_initiative. j carries on from the owned
				// pass: with 2 owned items, the first shop item gets index 2.
				if (itemModel.Level <= SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Level
				    && !IsInStock(lootItems, (TacticalItemModel)itemModel)
				    && itemModel.HasPurchasePrice && itemModel.Attributes.HasAttributeModel("duel_initiative"))
				{
					AddItemCell((TacticalItemModel)itemModel, j, 0);
					++ j;
				}
			}
		}
		// The grid is laid out again at the end of the frame, after the new cells have been added
		// and given their data.
		StartCoroutine(Reset());
	}

	/// <summary>
	/// Called when we are adding an Item that is already currently owned
	/// </summary>
	private void AddInventoryCell(InventoryTacticalItemModel item, int index, int qty)
	{
		GameObject GO = NGUITools.AddChild(_itemsGrid.gameObject, _itemCellPrefab);
		mGridChildren.Add(GO);
		GO.name = item.Item.Id;
		if (GO != null)
		{
			DDBattleItemCell cell = GO.GetComponent<DDBattleItemCell>();
			if (cell != null)
			{
				cell.SetData(item, index, qty);
			}
		}
	}
	
	/// <summary>
	/// Adds cell of an item that isn't owned yet
	/// </summary>
	private void AddItemCell(TacticalItemModel item, int index, int qty)
	{
		GameObject GO = NGUITools.AddChild(_itemsGrid.gameObject, _itemCellPrefab);
		mGridChildren.Add(GO);
		GO.name = item.Id;
		if (GO != null)
		{
			DDBattleItemCell cell = GO.GetComponent<DDBattleItemCell>();
			if (cell != null)
			{
				cell.SetData(item, index, qty);
			}
		}
	}

	/// <summary>
	/// Check to see if the item is already in our inventory
	/// </summary>
	private bool IsInStock(BetterList<TacticalItemModel> lootItems, TacticalItemModel invItem)
	{
		// Items are matched by Id only. The search is linear, once per shop item.
		foreach (TacticalItemModel item in lootItems)
		{
			if (item.Id == invItem.Id)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Buys the item from the marketplace
	/// </summary>
	private void BuyBattleItem (TacticalItemModel lootItem)
	{
		// string defining the type of currency thats being used to purchase
		string type = lootItem.PurchasePrice.HasCreditCost ? "credits" : (lootItem.PurchasePrice.HasAethyrCost ? "aethyr" : "cash");
		
		// Call the function that actually performs the purchase
		SingletonMonoBehaviour<MarketManager>.Instance.Buy(lootItem, type);
	}

	/// <summary>
	/// Equips an item the player already owns for the battle
	/// </summary>
	private void UseBattleItem (InventoryTacticalItemModel lootItem)
	{
		// An owned item takes the same path as a finished purchase: it is set on the battle and
		// the panel is dismissed.
		BuyItemResponse(lootItem);
	}

	/// <summary>
	/// Responder to attempting to Buy a new Item
	/// </summary>
	private void BuyItemResponse(InventoryTacticalItemModel lootItem)
	{
		// Cash is refreshed because a purchase may have spent it.
		UpdateCash();

		// Sets the item on the current battle
		SingletonMonoBehaviour<PlayerManager>.Instance.CurrentBattle.BattleItem = lootItem;

		NavigationPanel.Navigate(gameObject.transform.parent.GetComponent<UIPanel>(),
		                         NavigationButton.NavigationType.DismissPanel, true);

		// DDBattle is told about the new item only after the panel dismissal has been requested.
		mRootRef.OnUpdateBattleItem();
	}

	/// <summary>
	/// Co-routine to reposition the grid at the end of the frame
	/// </summary>
	private IEnumerator Reset()
	{
		yield return new WaitForEndOfFrame();
		_itemsGrid.Reposition();
	}
}
