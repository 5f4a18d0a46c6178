/*
 * Detail panel for consumable and tactical market items. It shows the owned quantity against the
 * storage limit, buy prices in credits and in a special currency, a purchase-quantity counter, a
 * use button and an optional storage-upgrade button. The UpdateDisplay override recomputes all of
 * this from mItemModel and mInventoryItemModel, and runs again after each registered market
 * response and after a storage upgrade. Button handlers forward actions to MarketManager, and the
 * use popup is shown only when MarketManager raises OnUse. OnNavigate and OnDismiss add and remove
 * the handlers in pairs.
 */
using System;
using UnityEngine;

public class UIMarketTCItemDescription : UIMarketItemDescription
{
	[SerializeField]
	private UILabel quantityLabel;
	
	[SerializeField]
	private GameObject	purchaseQuantityCounter;
	
	[SerializeField]
	private	GameObject	purchaseQuantityDecrease;
	
	[SerializeField]
	private GameObject	purchaseQuantityIncrease;	
	
	[SerializeField]
	private UILabel purchaseQuantityCounterValue;	
	
	[SerializeField]
	private	GameObject	purchaseSpecialButton;

	[SerializeField]
	private GameObject	storageUpgradeButton;
	
	[SerializeField]
	private	UILabel		storageUpgradeCost;	
	
	[SerializeField]
	private	UILabel		purchaseSpecialCost;

	[SerializeField]
	private UISprite	purchaseSpecialSprite;	
	
	[SerializeField]
	private	GameObject	sellItemButton;
	
	[SerializeField]
	private	UILabel		sellItemCost;	
	
	[SerializeField] 
	private	GameObject	purchaseButton;	
	
	[SerializeField]
	private	UILabel		purchaseLbl;
	
	[SerializeField]
	private UILabel		purchaseCost;
	
	[SerializeField]
	private UISprite	purchaseSprite;

	[SerializeField]
	private	GameObject	useButton;
	
	[SerializeField]
	private	GameObject	oneButton;
	
	[SerializeField]
	private	GameObject	twoButton;
	
	[SerializeField]
	private UIPanel singlePopup;
	
	/// <summary>
	/// Units to buy; reset to 1 on navigation and after every purchase, and kept between 1 and the
	/// remaining room under the limit by the counter buttons.
	/// </summary>
	private int mPurchaseCount;
	/// <summary>
	/// NGUI colour prefixes placed before the cost numbers, chosen per currency in UpdateDisplay.
	/// </summary>
	private string mCurrencyColor = string.Empty;
	private string mSpecialCurrencyColor = string.Empty;
	/// <summary>
	/// Unit prices after any level multiplier; UpdatePurchaseCounter multiplies them by
	/// mPurchaseCount for display.
	/// </summary>
	private int mPurchaseCost;
	private int mPurchaseSpecialCost;
	/// <summary>
	/// Player's storage limit for the current item, set only for hard-limit items; the upgrade
	/// lookup asks for the tier one above it.
	/// </summary>
	private int mCurrentUpgradeQty;
	private void Start()
	{
	}

	public void OnUpdate( bool success, WebServiceResponseModel response, DateTime timestamp )
	{
		UpdateDisplay( true );
	}	
	
	/// <summary>
	/// Resets the counter to 1 each time the panel opens, so a previous item's count does not carry
	/// over.
	/// </summary>
	private void OnNavigate()
	{
		SingletonMonoBehaviour< WebServiceManager >.Instance.AddResponseHandler( OnUpdate, "Market", "PurchaseItem" ); 
		SingletonMonoBehaviour< WebServiceManager >.Instance.AddResponseHandler( OnUpdate, "Market", "SellItem" ); 
		SingletonMonoBehaviour< WebServiceManager >.Instance.AddResponseHandler( OnUpdate, "Market", "UseItem" );
		
		SingletonMonoBehaviour< MarketManager >.Instance.OnUse += OnResponse;
		SingletonMonoBehaviour< MarketManager >.Instance.OnUpgradeItemLimit += OnUpgradeLimit;
		
		mPurchaseCount = 1;
		UpdatePurchaseCounter();
	}
	
	private void OnDismiss()
	{
		SingletonMonoBehaviour< WebServiceManager >.Instance.RemoveResponseHandler( OnUpdate );			
		SingletonMonoBehaviour< MarketManager >.Instance.OnUse -= OnResponse;
		SingletonMonoBehaviour< MarketManager >.Instance.OnUpgradeItemLimit -= OnUpgradeLimit;
		// Both descriptions are navigated with the window; only the one given an item redraws.
		mItemModel = null;
	}
	
	protected override void UpdateDisplay( bool checkForInventory )
	{
		if ( mItemModel == null )
		{
			return;
		}
		
		// Hides WAItem before the base class draws the shared parts.
		NGUITools.SetActive( WAItem, false );		
		
		base.UpdateDisplay(checkForInventory);
		
		if ( mItemModel.CanBeActivated )
		{
			NGUITools.SetActive( oneButton, false );
			NGUITools.SetActive( twoButton, true );						
		}
		else
		{
			NGUITools.SetActive( oneButton, true );
			NGUITools.SetActive( twoButton, false );
		}

		bool showPurchaseButton = true;
		bool enableUseButton	= true;
		
		int ownQty = 0;
		// Items without a hard limit use 999 as their limit.
		int itemLimit = 999;
		if ( mInventoryItemModel != null )
		{
			if ( mInventoryItemModel.IsConsumable() == true )
			{
				ownQty = ( ( InventoryConsumableItemModel ) mInventoryItemModel ).Qty;
			}
			else if ( mInventoryItemModel.IsTactical() == true )
			{
				ownQty = ( ( InventoryTacticalItemModel ) mInventoryItemModel ).Qty;
			}
		}
		
		if ( mItemModel.HasHardLimit )
		{
			mCurrentUpgradeQty = SingletonMonoBehaviour< PlayerManager >.Instance.CurrentPlayer.GetItemLimit( mItemModel );
			itemLimit = mCurrentUpgradeQty;
		}
		
		// At the limit, the purchase buttons and counter are hidden. With 3 owned of a limit of 5
		// they stay, and the label reads Owned: 3/5.
		if ( ownQty == itemLimit )
		{
			showPurchaseButton = false;
		}

		if ( ownQty == 0 )
		{
			enableUseButton = false;
		}
		
		quantityLabel.text = "Owned: " + ownQty.ToString() + "/" + itemLimit.ToString();
		
		NGUITools.SetActive( storageUpgradeButton, false );		
		// The upgrade button appears only when the upgrade table for this item has an entry for
		// the next limit; for a limit of 5 it looks up key 6 and shows that entry's price.
		if ( SingletonMonoBehaviour< GameDataManager >.Instance.ItemLimitUpgradeDict.ContainsKey( mItemModel.Id ) &&
				SingletonMonoBehaviour< GameDataManager >.Instance.ItemLimitUpgradeDict[ mItemModel.Id ].ContainsKey( mCurrentUpgradeQty + 1 ) )
		{
			NGUITools.SetActive( storageUpgradeButton, true );
			storageUpgradeCost.text = SingletonMonoBehaviour< GameDataManager >.Instance.ItemLimitUpgradeDict[ mItemModel.Id ][ mCurrentUpgradeQty + 1 ].UpgradePrice.ToString();			
		}
		
		NGUITools.SetActive( purchaseButton, showPurchaseButton && mItemModel.PurchasePrice.HasCreditCost );
		NGUITools.SetActive( purchaseSpecialButton, showPurchaseButton && ( mItemModel.PurchasePrice.HasCashCost || mItemModel.PurchasePrice.HasAethyrCost ) );		
	
		NGUITools.SetActive( sellItemButton, false );
		
		NGUITools.SetActive( purchaseQuantityCounter, showPurchaseButton );
		
		UIGreyer.EnableGrey( useButton, enableUseButton );
		
		// Setup Purchase Costs
		if ( showPurchaseButton == true )
		{
			mPurchaseCost = 0;
			
			if ( mItemModel.PurchasePrice.HasCreditCost )
			{
				mPurchaseCost = mItemModel.PurchasePrice.CreditCost;
				purchaseSprite.spriteName = "icon_eldercoins";
				purchaseSprite.MakePixelPerfect();
				mCurrencyColor = "[ff2586]";
			}
			
			// Aethyr takes precedence over cash for the special button, matching the currency
			// OnPurchaseSpecial sends.
			if ( mItemModel.PurchasePrice.HasAethyrCost )
			{
				mPurchaseSpecialCost = mItemModel.PurchasePrice.AethyrCost;
				purchaseSpecialSprite.spriteName = "icon_mana";
				purchaseSpecialSprite.MakePixelPerfect();
				mSpecialCurrencyColor = "[45f8ff]";
			}
			else if ( mItemModel.PurchasePrice.HasCashCost )
			{
				mPurchaseSpecialCost = mItemModel.PurchasePrice.CashCost;
				purchaseSpecialSprite.spriteName = "icon_cash";
				purchaseSpecialSprite.MakePixelPerfect();	
				mSpecialCurrencyColor = "[75ff45]";
			}

			// With a level multiplier both prices scale by the player's level: a credit cost of 50
			// at level 4 becomes 200.
			if ( mItemModel.PriceMultiplier == "level" )
			{
				mPurchaseCost *= SingletonMonoBehaviour< PlayerManager >.Instance.CurrentPlayer.Level;
				mPurchaseSpecialCost *= SingletonMonoBehaviour< PlayerManager >.Instance.CurrentPlayer.Level;
			}
			
			purchaseLbl.text = "Purchase";	
			purchaseCost.text = mCurrencyColor + mPurchaseCost.ToString();
			purchaseSpecialCost.text = mSpecialCurrencyColor + mPurchaseSpecialCost.ToString();			
		}
		
		// Rewrites the cost labels as count times unit price, replacing the unit prices written
		// just above.
		UpdatePurchaseCounter();
	}
	
	public void DecreaseQuantity()
	{
		if ( mPurchaseCount > 1 )
		{
			--mPurchaseCount;
			UpdatePurchaseCounter();			
		}
	}
	
	public void IncreaseQuantity()
	{
		int ownQty = 0;
		int itemLimit = 999;
		if ( mInventoryItemModel != null )
		{
			if ( mInventoryItemModel.IsConsumable() == true )
			{
				ownQty = ( ( InventoryConsumableItemModel ) mInventoryItemModel ).Qty;
			}
			else if ( mInventoryItemModel.IsTactical() == true )
			{
				ownQty = ( ( InventoryTacticalItemModel ) mInventoryItemModel ).Qty;
			}		
		}

		if ( mItemModel != null && mItemModel.HasHardLimit )
		{
			itemLimit = mCurrentUpgradeQty;					
		}			

		// Caps the count at the free room under the limit: with 3 owned and a limit of 5, the
		// count can rise from 1 to 2 but not to 3.
		if ( mPurchaseCount + ownQty < itemLimit )
		{
			++mPurchaseCount;
			UpdatePurchaseCounter();
		}
	}
	
	public void OnPurchase()
	{
		string currency = "credits";
		
		SingletonMonoBehaviour< MarketManager >.Instance.Buy( mItemModel, currency, mPurchaseCount );
		// The counter goes back to 1 as soon as the request is sent, before any response arrives.
		mPurchaseCount = 1;
		UpdatePurchaseCounter();
	}
	
	public void OnPurchaseSpecial()
	{
		// Picks the same currency UpdateDisplay priced the special button in.
		string currency = mItemModel.PurchasePrice.HasAethyrCost ? "aethyr" : "cash";
		
		SingletonMonoBehaviour< MarketManager >.Instance.Buy( mItemModel, currency, mPurchaseCount );
		mPurchaseCount = 1;
		UpdatePurchaseCounter();
	}
	
	/// <summary>
	/// Sets up the use popup for this item and requests one use; the popup itself is shown by
	/// OnResponse when MarketManager raises OnUse.
	/// </summary>
	public void OnUse()
	{		
		DDMarketSinglePopup dd = singlePopup.GetComponent< DDMarketSinglePopup >();
		dd.SingleItem = mItemModel;
		dd.Condition = 0;
		dd.mThisType = DDMarketSinglePopup.MarketPopupType.Use;
		
		SingletonMonoBehaviour< MarketManager >.Instance.Use( mItemModel, 1 );
	}
	
	private void OnResponse()
	{
		NavigationPanel.Navigate( singlePopup, NavigationButton.NavigationType.ShowPanelOnTop, true );
	}
	
	private void SellItem( GameObject go )
	{
		// Sells a single unit of the item shown.
		SingletonMonoBehaviour< MarketManager >.Instance.Sell( mItemModel, 1 );
	}
	
	private void UpdatePurchaseCounter()
	{
		purchaseQuantityCounterValue.text = mPurchaseCount.ToString();
		
		// Example: 3 units at 200 show 600, each prefixed with its currency colour.
		purchaseCost.text = mCurrencyColor + ( mPurchaseCount * ( int ) mPurchaseCost ).ToString();
		purchaseSpecialCost.text = mSpecialCurrencyColor + ( mPurchaseCount * ( int ) mPurchaseSpecialCost ).ToString();		
	}
	
	public void StorageButtonClick( GameObject go )
	{
		SingletonMonoBehaviour< MarketManager >.Instance.UpgradeItemLimit( mItemModel.Id );
	}
	
	/// <summary>
	/// Redraws so the new limit and the next upgrade tier, if any, appear.
	/// </summary>
	private void OnUpgradeLimit()
	{
		GenericPopup.Show( "Upgrade Storage", "Upgrade Successful!" );
		UpdateDisplay( true );
	}
}
