/*
 * Wraps Mobage SDK calls for login, token authorization, currency-pack purchase and the bank
 * balance button. SDK callbacks do not raise the public events directly. They append TriggerItem
 * records, and Update drains those records in order, so listeners run from the Unity update loop.
 * A purchase is a chain of calls: look up the item by id, create a transaction, then report
 * success with the Transaction or failure with an error string. A queued error also shows a popup
 * before OnPurchaseCurrencyPackError is raised.
 */
using Mobage;
using UnityEngine;

sealed public class MobageManager : SingletonMonoBehaviour<MobageManager>
{
	
	public delegate void OnLoginDelegate();
	
	public delegate void OnAuthorizeTokenDelegate( string verifier );
	
	public delegate void OnAuthorizeTokenErrorDelegate();

	public delegate void OnPurchaseCurrencyPackDelegate( Transaction transaction );
	
	public delegate void OnPurchaseCurrencyPackErrorDelegate();
	
	/// <summary>
	/// One deferred event. Depending on type, parameter holds nothing, the verifier string, a
	/// Transaction or an error string, and Update casts it to match, so type and parameter must
	/// agree.
	/// </summary>
	private class TriggerItem
	{
		public enum TriggerItemType
		{
			TypeLogin,
			TypeAuthorizeToken,
			TypeAuthorizeTokenError,
			TypePurchaseCurrencyPack,
			TypePurchaseCurrencyPackError
		}
		
		public TriggerItemType type;
		
		public System.Object parameter;
		
		public TriggerItem( TriggerItemType newType ) {
			type = newType;
		}
		
		public TriggerItem( TriggerItemType newType, System.Object newParameter ) {
			type = newType;
			parameter = newParameter;
		}
	}
	
	/// <summary>
	/// Set true only by a successful login callback; Login and ClearMobageLogin reset it.
	/// </summary>
	private bool mLoggedIntoMobage;
	
	/// <summary>
	/// Events waiting for the next Update, in the order the callbacks produced them.
	/// </summary>
	private BetterList<TriggerItem> mTriggerItems
		= new BetterList<TriggerItem>();

#region Events

	public event OnLoginDelegate OnLogin;
	
	public event OnAuthorizeTokenDelegate OnAuthorizeToken;

	public event OnAuthorizeTokenErrorDelegate OnAuthorizeTokenError;

	public event OnPurchaseCurrencyPackDelegate OnPurchaseCurrencyPack;
	
	public event OnPurchaseCurrencyPackErrorDelegate OnPurchaseCurrencyPackError;
	
#endregion

#region Initialization Methods

	public MobageManager() {
		
	}
	
	protected override void Init() {
		Mobage.Mobage.initializeMobageWithStandardParameters( Mobage.ServerEnvironment.SERVER_ENVIRONMENT_PRODUCTION,
			"YOUR_APP_ID", "1.0.5",
			"YOUR_CONSUMER_KEY", "YOUR_CONSUMER_SECRET"
		);
	}
	
#endregion

#region Methods

	public bool IsLoggedIntoMobage {
		get { return mLoggedIntoMobage; }
	}
	
	public void ClearMobageLogin() {
		mLoggedIntoMobage = false;
	}
	
	/// <summary>
	/// Every purchase is created for a single item with quantity 1 (see OnMobageGetItemForId). The
	/// outcome arrives in whichever OnMobageCreateTransactionForItem overload matches the SDK's
	/// callback type.
	/// </summary>
	private void CreateTransaction( ItemData itemData, int quantity, string comment ) {
		BankDebit.createTransactionForItem( itemData, quantity, comment, OnMobageCreateTransactionForItem );
	}
	
	private void TriggerOnLogin() {
		mTriggerItems.Add( new TriggerItem( TriggerItem.TriggerItemType.TypeLogin ) );
	}
	
	private void TriggerOnAuthorizeToken( string verifier ) {
		mTriggerItems.Add( new TriggerItem( TriggerItem.TriggerItemType.TypeAuthorizeToken, verifier ) );
	}
	
	private void TriggerOnAuthorizeTokenError() {
		mTriggerItems.Add( new TriggerItem( TriggerItem.TriggerItemType.TypeAuthorizeTokenError ) );
	}

	private void TriggerOnPurchaseCurrencyPack( Transaction transaction ) {
		mTriggerItems.Add( new TriggerItem( TriggerItem.TriggerItemType.TypePurchaseCurrencyPack, transaction ) );
	}
	
	private void TriggerOnPurchaseCurrencyPackError( string errorString ) {
		mTriggerItems.Add( new TriggerItem( TriggerItem.TriggerItemType.TypePurchaseCurrencyPackError, errorString ) );
	}
	
	/// <summary>
	/// Clearing the flag first means IsLoggedIntoMobage stays false until the callback reports OK.
	/// A cancel or an error leaves it false.
	/// </summary>
	public void Login() {
		mLoggedIntoMobage = false;
		
		SocialService.executeLogin( new SocialService.executeLogin_onCompleteCallback( OnMobageLogin ) );
	}
	
	public void AuthorizeToken( string token ) {
		Auth.authorizeToken( token, new Auth.authorizeToken_onCompleteCallback( OnMobageAuthorizeToken ) );
	}
	
	/// <summary>
	/// Both purchase entry points feed the same lookup callback; this one takes the id from the
	/// model and the next takes a raw id.
	/// </summary>
	public void PurchaseCurrencyPack( CurrencyPackModel currencyPack ) {
		BankInventory.getItemForId( currencyPack.Id, new BankInventory.getItemForId_onCompleteCallback( OnMobageGetItemForId ) );
	}
	
	public void PurchaseCurrencyPackById( string id ) {
		BankInventory.getItemForId( id, new BankInventory.getItemForId_onCompleteCallback( OnMobageGetItemForId ) );
	}
	
	public void ShowCommunity() {
		SocialService.showCommunityUI();
	}
	
	/// <summary>
	/// The button height is 6% of the screen height, rounded up, but never below 50 px. The width
	/// is three times the height, and the button is centered horizontally on the bottom edge. On
	/// 1920x1080 the height is ceil(64.8) = 65, the width 195, x = (int)(960 - 97.5) = 862 and y =
	/// 1015. On 1280x720 the floor applies: height 50, width 150, x 565, y 670.
	/// </summary>
	public void ToggleBankButton( bool show ) {
		if ( show ) {
			float screenWidth = Screen.width;
			float screenHeight = Screen.height;
			int height = Mathf.Max( (int)Mathf.Ceil( screenHeight * 0.06f ), 50 );
			int width = height * 3;
			int x = (int)( (screenWidth * 0.5f ) - ( width * 0.5f ) );
			int y = (int)screenHeight - height;
			
			Debug.Log( "Bank Button @ (" + x + ", " + y + ", " + (height * 3) + ", " + height + ")" );
			
			SocialService.showBalanceButton( x, y, (height * 3), height, OnMobageShowBalanceButton );
		}
		else {
			SocialService.hideBalanceButton();
		}
	}
	
#endregion

#region Mobage Callbacks
	
	/// <summary>
	/// Cancel and error only log the message and queue no event, so OnLogin listeners hear nothing
	/// when a login fails.
	/// </summary>
	private void OnMobageLogin( CancelableAPIStatus status, Mobage.Error error ) {
		switch ( status ) {
		case CancelableAPIStatus.CANCELABLE_API_CANCELED:
			if ( error != null ) {
				string errorString = error.localizedDescription + "\n\n" + error.code;
				Debug.Log( errorString );
			}
			break;
		
		case CancelableAPIStatus.CANCELABLE_API_ERROR:
			if ( error != null ) {
				string errorString = error.localizedDescription + "\n\n" + error.code;
				Debug.Log( errorString );
			}
			break;
		
		case CancelableAPIStatus.CANCELABLE_API_OK:
			Debug.Log( "Login: The user is now logged in." );
			mLoggedIntoMobage = true;
			TriggerOnLogin();
			break;
		}
	}
	
	/// <summary>
	/// Both outcomes are queued: an error becomes OnAuthorizeTokenError, and success passes the
	/// verifier string on to OnAuthorizeToken.
	/// </summary>
	private void OnMobageAuthorizeToken( SimpleAPIStatus status, Mobage.Error error, string verifier ) {
		switch ( status ) {
		case SimpleAPIStatus.SIMPLE_API_ERROR:
			if ( error != null ) {
				string errorString = error.localizedDescription + "\n\n" + error.code;
				Debug.Log( errorString );
			}
			
			TriggerOnAuthorizeTokenError();
			break;
		
		case SimpleAPIStatus.SIMPLE_API_OK:
			Debug.Log( "Authorization success." );
			
			TriggerOnAuthorizeToken( verifier );
			break;
		}
	}

	/// <summary>
	/// On error, the log text also becomes the popup message. On success, the transaction comment
	/// joins the current player's id with the current tick count, giving a tag that differs for
	/// each purchase attempt by the same player.
	/// </summary>
	private void OnMobageGetItemForId( SimpleAPIStatus status, Mobage.Error error, ItemData itemData ) {
		switch ( status ) {
		case SimpleAPIStatus.SIMPLE_API_ERROR:
			string errorString = error.localizedDescription + "\n\n" + error.code;
			Debug.Log( errorString );
			
			TriggerOnPurchaseCurrencyPackError( errorString );
			break;
		
		case SimpleAPIStatus.SIMPLE_API_OK:
			Debug.Log( "Get item success." );

		    BillingItem billingItem = new BillingItem();
		    billingItem.item = itemData;
		    billingItem.quantity = 1;
	
		    string comment = "Transaction_" + PlayerManager.Instance.CurrentPlayer.Id.ToString() + "_" + System.DateTime.Now.Ticks.ToString();
		
			CreateTransaction( itemData, 1, comment );
		    break;
		}
	}

	/// <summary>
	/// Cancel and error are both reported as purchase errors; OK queues success carrying the
	/// transaction.
	/// </summary>
	private void OnMobageCreateTransactionForItem( CancelableAPIStatus status, Mobage.Error error, Transaction transaction ) {
		switch ( status ) {
  		case CancelableAPIStatus.CANCELABLE_API_ERROR:
			string errorString = error.localizedDescription + "\n\n" + error.code;
			Debug.Log( errorString );

			TriggerOnPurchaseCurrencyPackError( errorString );
			break;
		
		case CancelableAPIStatus.CANCELABLE_API_CANCELED:
			errorString = error.localizedDescription + "\n\n" + error.code;
			Debug.Log( errorString );
			
			TriggerOnPurchaseCurrencyPackError( errorString );
			break;
		
		case CancelableAPIStatus.CANCELABLE_API_OK:
			Debug.Log( "Mobage create transaction success." );
			
			TriggerOnPurchaseCurrencyPack( transaction );
			break;
		
		default:
			break;
        }
	}

	/// <summary>
	/// Unlike the other overload, success here does not report completion. It continues the
	/// transaction, and the final result comes through OnMobageContinueTransaction.
	/// </summary>
	private void OnMobageCreateTransactionForItem( SimpleAPIStatus status, Mobage.Error error, Transaction transaction ) {
		switch ( status ) {
  		case SimpleAPIStatus.SIMPLE_API_ERROR:
			string errorString = error.localizedDescription + "\n\n" + error.code;
			Debug.Log( errorString );
			
			TriggerOnPurchaseCurrencyPackError( errorString );
			break;
		
		case SimpleAPIStatus.SIMPLE_API_OK:
			Debug.Log( "Mobage create purchase transaction success." );
			
			BankPurchase.continueTransaction( transaction, OnMobageContinueTransaction );
			return;
		
		default:
			break;
        }
	}
	
	/// <summary>
	/// Last step of the purchase chain: cancel and error become purchase errors, and OK queues the
	/// transaction for OnPurchaseCurrencyPack.
	/// </summary>
	private void OnMobageContinueTransaction( CancelableAPIStatus status, Mobage.Error error, Transaction transaction ) {
		switch ( status ) {
  		case CancelableAPIStatus.CANCELABLE_API_ERROR:
			string errorString = error.localizedDescription + "\n\n" + error.code;
			Debug.Log( errorString );
 			
			TriggerOnPurchaseCurrencyPackError( errorString );
			break;
		
		case CancelableAPIStatus.CANCELABLE_API_CANCELED:
			errorString = error.localizedDescription + "\n\n" + error.code;
			Debug.Log( errorString );

			TriggerOnPurchaseCurrencyPackError( errorString );
			break;
		
		case CancelableAPIStatus.CANCELABLE_API_OK:
			Debug.Log( "Mobage continue transaction success." );
			
			TriggerOnPurchaseCurrencyPack( transaction );
			break;
		
		default:
			break;
        }
	}
	
	/// <summary>
	/// The result of showing the balance button is ignored.
	/// </summary>
	private void OnMobageShowBalanceButton( SimpleAPIStatus status, Mobage.Error error ) {
	}
	
#endregion

	
#region Update Loop
	
	/// <summary>
	/// Drains every pending item each frame, head first. An item is removed after it is dispatched,
	/// and an item with no listener is simply discarded.
	/// </summary>
	private void Update() {
		while ( mTriggerItems.size > 0 ) {
			TriggerItem triggerItem = mTriggerItems[0];
			
			switch ( triggerItem.type ) {
			case TriggerItem.TriggerItemType.TypeLogin:
				if ( OnLogin != null ) {
					OnLogin();
				}
				break;
			case TriggerItem.TriggerItemType.TypeAuthorizeToken:
				if ( OnAuthorizeToken != null ) {
					OnAuthorizeToken( (string)triggerItem.parameter );
				}
				break;

			case TriggerItem.TriggerItemType.TypeAuthorizeTokenError:
				if ( OnAuthorizeTokenError != null ) {
					OnAuthorizeTokenError();
				}
				break;

			case TriggerItem.TriggerItemType.TypePurchaseCurrencyPack:
				if ( OnPurchaseCurrencyPack != null ) {
					OnPurchaseCurrencyPack( (Transaction)triggerItem.parameter );
				}
				break;

			case TriggerItem.TriggerItemType.TypePurchaseCurrencyPackError:
				// The error popup appears even when no OnPurchaseCurrencyPackError listener is
				// attached.
				GenericPopup.Show( string.Empty, (string)triggerItem.parameter, null );
				
				if ( OnPurchaseCurrencyPackError != null ) {
					OnPurchaseCurrencyPackError();
				}
				break;
			}
			
			mTriggerItems.RemoveAt( 0 );
		}
	}

#endregion
	
}
