/*
 * Drives the market screen. On navigation it registers web-service and repair-all handlers, then
 * one frame later fills a grid with the consumables category and sizes the scrolling panel to the
 * screen's aspect ratio. Category buttons rebuild the grid from MarketManager item lists, reusing
 * a pool of item objects kept in mDisplayedObjects. Clicking an item opens either the
 * weapon/armour or the consumable/tactical detail panel. The credits label is refreshed from the
 * current player after market responses and player updates, and OnDismiss undoes every
 * registration made in OnNavigate and destroys the pooled items.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIMarketManager : MonoBehaviour
{

	[SerializeField]
	private GameObject elderButton;
	
	[SerializeField]
	private UILabel elderGems;
	
	[SerializeField]
	private	GameObject repairAllButton;
	
	[SerializeField]
	private GameObject armourButton;
	
	[SerializeField]
	private GameObject consumableButton;
	
	[SerializeField]
	private GameObject tacticalButton;
	
	[SerializeField]
	private GameObject weaponButton;
	
	[SerializeField]
	private UIGrid itemGrid;
	
	[SerializeField]
	private UIDraggablePanel itemPanel;
	
	[SerializeField]
	private GameObject itemPrefab;
	
	[SerializeField]
	private	UIPanel detailWindow;
	
	[SerializeField]
	private	UIPanel actionPopup;
	
	[SerializeField]
	private NavigationProperties navProps;	
	
	public GameObject indicatorPrefab;
	
	/// <summary>
	/// Pool of item objects created by ChangeCaterogy; entries past the current category's count
	/// are deactivated rather than destroyed, and all of them are destroyed in OnDismiss.
	/// </summary>
	private List< GameObject > mDisplayedObjects = new List< GameObject >();
	
	/// <summary>
	/// Virtual UI size; the height stays 960 and OnNavigate replaces the width with one that
	/// matches the screen's aspect ratio.
	/// </summary>
	private float mUnityWidth = 720;	
	private float mUnityHeight = 960;	
	
	private Vector2	mNativeResolution;
	/// <summary>
	/// Name of the category button last loaded; OnCategoryChange skips a rebuild when the same
	/// button is clicked again.
	/// </summary>
	private string	mCurrentMarketTab;
	
	public void Start()
	{
		UIEventListener.Get( elderButton ).onClick += ElderButtonClick;
		UIEventListener.Get( repairAllButton ).onClick += RepairButtonClick;

		UIEventListener.Get( armourButton ).onClick += OnCategoryChange;
		UIEventListener.Get( consumableButton ).onClick += OnCategoryChange;
		UIEventListener.Get( tacticalButton ).onClick += OnCategoryChange;
		UIEventListener.Get( weaponButton ).onClick += OnCategoryChange;
	}
	
	/// <summary>
	/// Holds navigation until OnCurrentPlayerUpdate sets ReadyToNavigate back to true, so the
	/// screen waits for fresh player data after the inventory refresh.
	/// </summary>
	private void PreNavigate()
	{
		navProps.ReadyToNavigate = false;
		SingletonMonoBehaviour< PlayerManager >.Instance.OnCurrentPlayerUpdate += OnCurrentPlayerUpdate;
		
		SingletonMonoBehaviour< MarketManager >.Instance.RefreshInventory();
	}
	
	public void OnNavigate()
	{
		// Resetting to a name no button has lets the first category load after each navigation go
		// through OnCategoryChange's same-tab check.
		mCurrentMarketTab = "None";		
		// The coroutine runs to its first yield here and resumes after this frame ends, so the
		// mNativeResolution computed below is already set when it calls SetBounds.
		StartCoroutine( DelayLoad( consumableButton ) );	
		
		float screenwidth	 	= Screen.width;
		float screenheight		= Screen.height;
		float screenRatio 		= screenwidth / screenheight;		
		// Example: a 1080x1920 screen gives a ratio of 0.5625, so the width becomes 960 * 0.5625 =
		// 540.
		mUnityWidth 			= mUnityHeight * screenRatio;
	
		mNativeResolution = new Vector2( mUnityWidth, mUnityHeight );		
		
		
		// Every purchase, sale, use, repair, upgrade or repair-all response refreshes the credits
		// label through OnUpdate.
		SingletonMonoBehaviour< WebServiceManager >.Instance.AddResponseHandler( OnUpdate, "Market", "PurchaseItem" ); 
		SingletonMonoBehaviour< WebServiceManager >.Instance.AddResponseHandler( OnUpdate, "Market", "SellItem" ); 
		SingletonMonoBehaviour< WebServiceManager >.Instance.AddResponseHandler( OnUpdate, "Market", "UseItem" ); 
		SingletonMonoBehaviour< WebServiceManager >.Instance.AddResponseHandler( OnUpdate, "Market", "RepairItem" ); 
		SingletonMonoBehaviour< WebServiceManager >.Instance.AddResponseHandler( OnUpdate, "Market", "UpgradeItem" ); 				
		SingletonMonoBehaviour< WebServiceManager >.Instance.AddResponseHandler( OnUpdate, "Market", "RepairAll" ); 

		SingletonMonoBehaviour< MarketManager >.Instance.OnRepairAll += OnRepairAll;
		
		
		GameObject panelNavigationBar = GameObject.Find( "Panel Navigation Bar" );
		if ( panelNavigationBar != null )
		{
			panelNavigationBar.GetComponent< MainMenu >().MarketOpen = true;
		}		
	}
	
	public void OnDismiss()
	{
		SingletonMonoBehaviour< WebServiceManager >.Instance.RemoveResponseHandler( OnUpdate );
		SingletonMonoBehaviour< MarketManager >.Instance.OnRepairAll -= OnRepairAll;
		SingletonMonoBehaviour< PlayerManager >.Instance.OnCurrentPlayerUpdate -= OnCurrentPlayerUpdate;
		
		GameObject panelNavigationBar = GameObject.Find( "Panel Navigation Bar" );
		if ( panelNavigationBar != null )
		{
			panelNavigationBar.GetComponent< MainMenu >().MarketOpen = false;
		}		
		
		// Destroys every pooled item, back to front, and empties the pool so the next OnNavigate
		// builds fresh ones.
		for ( int i = mDisplayedObjects.Count - 1; i >= 0; --i )
		{
			NGUITools.DestroyImmediate( mDisplayedObjects[ i ] );
		}
		mDisplayedObjects.Clear();
		
		SingletonMonoBehaviour< DynamicTexturePacker >.Instance.RemoveGroup( "MarketItem", false );
	}
	
	/// <summary>
	/// Stretches the item panel's clip area to the full virtual width and splits it into three
	/// columns. With a width of 540, cellWidth is 540 / 3 - 5 = 175 and the grid starts at x =
	/// -175, so the middle column sits at the panel's centre.
	/// </summary>
	private void SetBounds()
	{
		Vector3 pos = itemPanel.transform.localPosition;
		
		// center the objects!
		itemPanel.transform.localPosition = new Vector3( 0, pos.y, pos.z );
		UIPanel uIPanel = itemPanel.GetComponent< UIPanel >();
		uIPanel.clipRange = new Vector4( 0, uIPanel.clipRange.y, mNativeResolution.x, uIPanel.clipRange.w );
		
		itemGrid.cellWidth = mNativeResolution.x / (float) 3 - 5;
		
		// position grid accordingly according to cellwidth
		itemGrid.gameObject.transform.localPosition = new Vector3( -itemGrid.cellWidth, itemGrid.gameObject.transform.localPosition.y, 0 );
		
		// recenter items
		itemGrid.repositionNow = true;		
	}
	
	private void ElderButtonClick( GameObject go )
	{
		Debug.Log( go.name );
	}
	
	private void RepairButtonClick( GameObject go )
	{
		SingletonMonoBehaviour< MarketManager >.Instance.RepairAll();
	}
	
	private void OnCategoryChange( GameObject go )
	{
		// Tabs are keyed by the clicked button's GameObject name, which ChangeCaterogy matches
		// against its category names.
		if ( mCurrentMarketTab == go.name )
		{
			return;			
		}
		
		ChangeCaterogy( go.name );
		mCurrentMarketTab = go.name;
	}
	
	public IEnumerator DelayLoad( GameObject go )
	{		
		yield return new WaitForEndOfFrame();
		OnCategoryChange( go );
		// Checks the loaded tab's checkbox so the tab visuals match the category just shown.
		go.GetComponent<UICheckbox>().isChecked = true;
		SetBounds();
	}
	
	/// <summary>
	/// Rebuilds the grid for one category: fetches that item type's list, sorts it, filters it,
	/// then binds each remaining item to a pooled grid object. Unknown names leave the grid
	/// unchanged.
	/// </summary>
	private void ChangeCaterogy( string type )
	{
		List< ItemModel > items;
		switch ( type )
		{
		case "Weapon":
			items = SingletonMonoBehaviour< MarketManager >.Instance.GetItems< WeaponModel >();  			
			break;
		case "Armour":
			items = SingletonMonoBehaviour< MarketManager >.Instance.GetItems< ArmourModel >();  					
			break;
		case "Tactical":
			items = SingletonMonoBehaviour< MarketManager >.Instance.GetItems< TacticalItemModel >();  			
			break;
		case "Consumables":
			items = SingletonMonoBehaviour< MarketManager >.Instance.GetItems< ConsumableItemModel >();  			
			break;
		default:
			Debug.Log( "Unknown item type unable to change category" );  			
			return;
		}

		// Ascending by Priority, ties broken by Level: priorities 2 and 1 put the priority-1 item
		// first; equal priorities with levels 5 and 3 put the level-3 item first.
		items.Sort( ( ItemModel x, ItemModel y ) => 
		{ 
			if ( x.Priority - y.Priority != 0 )
			{
				return ( x.Priority - y.Priority );
			}
			
			return ( x.Level - y.Level );
		} );
		
		itemPanel.ResetPosition();
		
		PlayerModel player = SingletonMonoBehaviour< PlayerManager >.Instance.CurrentPlayer;
		
		int count = 0;
		for ( int i = 0, length = items.Count; i < length; ++i )
		{
			// Items above the game's player level cap are never listed.
			if ( items[ i ].Level > SingletonMonoBehaviour< GameDataManager >.Instance.GameParameterDict[ "PLAYER_LEVEL_CAP" ].IntValue )
			{
				continue;
			}
			
			// Hidden items are listed only if the current player already owns one; with no current
			// player they are not filtered out.
			if ( items[ i ].Hidden && player != null && player.GetInventoryItem( items[ i ].GetType(), items[ i ].Id ) == null )
			{
				continue;
			}

			GameObject go = null;
			// Grows the pool only when the pooled objects run out; the click handler is attached
			// once at creation, so reused objects never get it twice.
			if ( count >= mDisplayedObjects.Count )
			{					
				go = NGUITools.AddChild( itemGrid.gameObject, itemPrefab );
				mDisplayedObjects.Add( go );
				UIEventListener.Get( go ).onClick += DisplayDetails;	
			}
			else
			{
				go = mDisplayedObjects[ count ];
				NGUITools.SetActive( go, true );							
			}
			
			// Passing true includes inactive children in the search.
			UIMarketItem marketItem = go.GetComponentsInChildren< UIMarketItem >( true )[ 0 ];
			marketItem.dragPanelContents.draggablePanel = itemPanel;
			marketItem.SetItemModel( items[ i ], ( player != null ? player.GetInventoryItem( items[ i ].GetType(), items[ i ].Id ) : null ) );

			++count;								
		}
		
		// note: not delete, just disabled temp for now.
		for ( int i = count, length = mDisplayedObjects.Count; i < length; ++i )
		{
			NGUITools.SetActive( mDisplayedObjects[ i ], false );							
		}

		// Reposition runs after the deactivation loop so the grid lays out only the items shown
		// for this category.
		itemGrid.Reposition();
		
		if ( player != null )
		{
			elderGems.text = player.Credits.ToString();
		}
	}
	
	private void DisplayDetails( GameObject go )
	{
		UIMarketItem marketItem = go.GetComponent< UIMarketItem >();
		if ( marketItem != null )
		{	
			UIMarketItemDescription description = null;
			
			ItemModel itemModel = marketItem.itemModel;			
			// Items above the player's level open no detail window.
			if ( itemModel.Level <= SingletonMonoBehaviour< PlayerManager >.Instance.CurrentPlayer.Level )
			{
				// Weapons and armour use the WA description panel and consumables and tactical
				// items the TC one; any other type returns without opening anything.
				if ( itemModel.IsArmour() || itemModel.IsWeapon() )
				{
					description = detailWindow.GetComponentsInChildren< UIMarketWAItemDescription >( true )[ 0 ];
				}
				else if ( itemModel.IsConsumable() || itemModel.IsTactical() )
				{
					description = detailWindow.GetComponentsInChildren< UIMarketTCItemDescription >( true )[ 0 ];
				}
				
				if ( description == null )
				{
					return;
				}
				
				NavigationPanel.Navigate( detailWindow, NavigationButton.NavigationType.ShowPanelOnTop, true );								
				
				description.SetItemModel( marketItem.itemModel, marketItem.inventoryItemModel );				
			}


		}
	}
	
	public void OnUpdate( bool success, WebServiceResponseModel response, System.DateTime timestamp )
	{
		elderGems.text = SingletonMonoBehaviour< PlayerManager >.Instance.CurrentPlayer.Credits.ToString();
	}
	
	public void OnRepairAll( RepairAllModel repairAll )
	{
		// A repair-all result that arrives while the popup is already shown is ignored, leaving
		// the popup's current data unchanged.
		if ( actionPopup.gameObject.active )
		{
			return;
		}

		DDMarketActionPopup dd = actionPopup.GetComponent< DDMarketActionPopup >();
		dd.RepairAll = repairAll;
		
		NavigationPanel.Navigate( actionPopup, NavigationButton.NavigationType.ShowPanelOnTop, true );				
	}
	
	private void OnCurrentPlayerUpdate( PlayerModel player )
	{
		elderGems.text = player.Credits.ToString();
		// Releases the navigation hold set in PreNavigate.
		navProps.ReadyToNavigate = true;		
	}
	
	public void EnableWeaponIndicator( bool enable )
	{
		if ( enable )
		{
			// The indicator is named so that the disable branch can find it; disabling removes the
			// first child found with that name.
			GameObject go = NGUITools.AddChild( weaponButton, indicatorPrefab );
			go.name = "Weapon Indicator";
			go.transform.localScale = new Vector3( 100, 100, 1 );
			go.transform.localRotation = Quaternion.Euler( new Vector3( 0, 0, 180 ) );
		}
		else
		{
			Transform transform = weaponButton.transform.Find( "Weapon Indicator" );
			if ( transform != null )
			{
				DestroyImmediate( transform.gameObject );
			}
		}
	}
}
