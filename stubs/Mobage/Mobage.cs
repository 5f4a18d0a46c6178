// Stand-in for the Mobage SDK (sign-in and billing): a plain stand-in that answers at once, not a rebuild.
using UnityEngine;

namespace Mobage
{
	public enum ServerEnvironment
	{
		SERVER_ENVIRONMENT_SANDBOX,
		SERVER_ENVIRONMENT_PRODUCTION
	}

	public enum SimpleAPIStatus
	{
		SIMPLE_API_OK,
		SIMPLE_API_ERROR
	}

	public enum CancelableAPIStatus
	{
		CANCELABLE_API_OK,
		CANCELABLE_API_CANCELED,
		CANCELABLE_API_ERROR
	}

	public class Error
	{
		public string code;
		public string localizedDescription;

		public Error(string code, string localizedDescription)
		{
			this.code = code;
			this.localizedDescription = localizedDescription;
		}
	}

	public class ItemData
	{
		public string id;
	}

	public class BillingItem
	{
		public ItemData item;
		public int quantity;
	}

	public class Transaction
	{
		public string transactionId;
	}

	/// <summary>The SDK's start: there is no SDK to set up here, so nothing of its arguments is kept.</summary>
	public static class Mobage
	{
		public static void initializeMobageWithStandardParameters(ServerEnvironment environment, string appId, string version, string consumerKey, string consumerSecret)
		{
		}
	}

	/// <summary>Every callback is answered before the call returns.</summary>
	public static class SocialService
	{
		public delegate void executeLogin_onCompleteCallback(CancelableAPIStatus status, Error error);

		public delegate void showBalanceButton_onCompleteCallback(SimpleAPIStatus status, Error error);

		public static bool BalanceButtonShown { get; private set; }

		/// <summary>How many times the community screen was asked for.</summary>
		public static int CommunityUIShownCount { get; private set; }

		/// <summary>The user signs in at once.</summary>
		public static void executeLogin(executeLogin_onCompleteCallback callback)
		{
			Debug.Log("Mobage: login");
			callback(CancelableAPIStatus.CANCELABLE_API_OK, null);
		}

		public static void showCommunityUI()
		{
			CommunityUIShownCount++;
			Debug.Log("Mobage: community UI shown");
		}

		public static void showBalanceButton(int x, int y, int width, int height, showBalanceButton_onCompleteCallback callback)
		{
			BalanceButtonShown = true;
			Debug.Log("Mobage: balance button shown at (" + x + ", " + y + ", " + width + ", " + height + ")");
			callback(SimpleAPIStatus.SIMPLE_API_OK, null);
		}

		public static void hideBalanceButton()
		{
			BalanceButtonShown = false;
			Debug.Log("Mobage: balance button hidden");
		}
	}

	public static class Auth
	{
		public delegate void authorizeToken_onCompleteCallback(SimpleAPIStatus status, Error error, string verifier);

		/// <summary>Answers OK with the verifier "verifier-" + token.</summary>
		public static void authorizeToken(string token, authorizeToken_onCompleteCallback callback)
		{
			callback(SimpleAPIStatus.SIMPLE_API_OK, null, "verifier-" + token);
		}
	}

	public static class BankInventory
	{
		public delegate void getItemForId_onCompleteCallback(SimpleAPIStatus status, Error error, ItemData item);

		public static void getItemForId(string id, getItemForId_onCompleteCallback callback)
		{
			ItemData item = new ItemData();
			item.id = id;
			callback(SimpleAPIStatus.SIMPLE_API_OK, null, item);
		}
	}

	/// <summary>
	/// Nothing is paid here: a purchase answers CANCELABLE_API_ERROR with an "UNPAID" error and no transaction,
	/// unless a test has called <see cref="SetPaysForTests"/>(true).
	/// </summary>
	public static class BankDebit
	{
		public delegate void createTransactionForItem_onCompleteCallback(CancelableAPIStatus status, Error error, Transaction transaction);

		static bool mPays;

		/// <summary>For tests only: makes purchases pay (OK with a transaction) or not.</summary>
		public static void SetPaysForTests(bool pays)
		{
			mPays = pays;
		}

		internal static bool Pays
		{
			get { return mPays; }
		}

		internal static Error Unpaid()
		{
			return new Error("UNPAID", "The purchase was not paid: no billing service is available.");
		}

		/// <summary>When paying, the transaction id is "tx-" + item id + "-" + comment.</summary>
		public static void createTransactionForItem(ItemData item, int quantity, string comment, createTransactionForItem_onCompleteCallback callback)
		{
			Debug.Log("Mobage: purchase of " + quantity + " x " + item.id + (mPays ? " paid" : " not paid"));
			if (!mPays)
			{
				callback(CancelableAPIStatus.CANCELABLE_API_ERROR, Unpaid(), null);
				return;
			}
			Transaction transaction = new Transaction();
			transaction.transactionId = "tx-" + item.id + "-" + comment;
			callback(CancelableAPIStatus.CANCELABLE_API_OK, null, transaction);
		}
	}

	public static class BankPurchase
	{
		public delegate void continueTransaction_onCompleteCallback(CancelableAPIStatus status, Error error, Transaction transaction);

		/// <summary>
		/// Like <see cref="BankDebit"/>: unpaid (CANCELABLE_API_ERROR with the "UNPAID" error, no transaction) unless a
		/// test has called BankDebit.SetPaysForTests(true); then the transaction completes as it is.
		/// </summary>
		public static void continueTransaction(Transaction transaction, continueTransaction_onCompleteCallback callback)
		{
			if (!BankDebit.Pays)
			{
				callback(CancelableAPIStatus.CANCELABLE_API_ERROR, BankDebit.Unpaid(), null);
				return;
			}
			callback(CancelableAPIStatus.CANCELABLE_API_OK, null, transaction);
		}
	}
}
