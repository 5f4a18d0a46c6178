using System.Collections.Generic;
using Mobage;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// The bank, opened from the market's credits button: the currency packs of the table, a purchase through the Mobage
/// billing stand-in (unpaid unless the test makes it pay) settled by Market/FinishCurrencyPurchase, and the
/// conversion of credits.
/// </summary>
[Collection("Engine")]
public class BankTests
{
	static void Tap(string name)
	{
		Commands.Execute("send \"" + name + "\" OnClick", Harness.RunFor);
	}

	/// <summary>Signs in, opens the market and taps its credits button; waits for the bank's first tab.</summary>
	static void OpenBank()
	{
		Harness.SignIn();
		Tap("Market");
		Harness.RunUntil(() => Commands.Find("itemGrid/(0001)healing_potion") != null);
		Tap("Panel Market/elderButton");
		Harness.RunUntil(() => Commands.Find("grid/prefab/image") != null);
		Harness.Frames(2);
	}

	/// <summary>The pack cells of the tab shown.</summary>
	static List<UIBankerCell> Packs()
	{
		// The cells come back in hierarchy order, so packs[0] is the first cell of the tab.
		return new List<UIBankerCell>(Commands.Find("Panel Bank/mDraggablePanel/grid").GetComponentsInChildren<UIBankerCell>());
	}

	static IReadOnlyDictionary<string, string> Sent(string method)
	{
		// The Form of the most recent call to that Market method; if none was made, Last gives
		// null and reading Form fails the test.
		return Last("Market", method).Form;
	}

	[Fact]
	public void BankListsThePacksOfEachTabAndAnUnpaidPurchaseEndsInTheErrorPopup()
	{
		OpenBank();
		// The balance button shows only while the bank is open; it is hidden a frame after Close.
		Assert.True(SocialService.BalanceButtonShown);
		Assert.Equal("40", Text("Panel Bank/creditsLabel"));
		List<UIBankerCell> packs = Packs();
		Assert.Equal(2, packs.Count);
		Assert.Equal("credits_small", packs[0].model.Id);
		Assert.Equal("Pouch of Credits", Text("grid/prefab/nameLabel"));
		// The amount is tinted with NGUI colour markup placed before the number.
		Assert.Equal("[ff2586]100", Text("grid/prefab/currencyValue"));
		Assert.Equal("100", Text("grid/prefab/cost"));
		UITexture image = Harness.Find<UITexture>("grid/prefab/image");
		Harness.RunUntil(() => image.mainTexture != null && image.mainTexture.name == "iap_credits_small.png");

		Tap("Tabs/cash/cashCheck");
		Harness.RunFor(0.5f);
		packs = Packs();
		Assert.Equal(2, packs.Count);
		Assert.Equal("cash_small", packs[0].model.Id);
		Assert.Equal("[75ff45]5000", Text("grid/prefab/currencyValue"));

		Tap("grid/prefab/background");
		Harness.RunUntil(() => Commands.Find("MessagePopup") != null);
		Assert.Contains("Mobage: purchase of 1 x cash_small not paid", Harness.Log);
		Assert.Contains("not paid", Text("MessagePopup/messageLabel"));
		Harness.RunFor(1f);
		// An unpaid purchase never reaches the server's settle step, and cash stays at 2500.
		Assert.DoesNotContain("Market/FinishCurrencyPurchase", Harness.Calls());
		Assert.Equal("2500", Text("Panel Bank/cashLabel"));

		Commands.Execute("send MessagePopup OnDismissClick", Harness.RunFor);
		Tap("Panel Bank/Close");
		Harness.Frames(1);
		Assert.False(SocialService.BalanceButtonShown);
	}

	[Fact]
	public void APaidPurchaseIsSettledByTheServerAndShowsItsBalance()
	{
		OpenBank();
		BankDebit.SetPaysForTests(true);
		try
		{
			Tap("grid/prefab/background");
			Harness.RunUntil(() => Commands.Find("MessagePopup") != null);
			Harness.Frames(1);
		}
		finally
		{
			// Reset even when the test fails, so paying never leaks into later tests.
			BankDebit.SetPaysForTests(false);
		}
		// The transaction id carries the pack id and the player's id, 10001.
		Assert.StartsWith("tx-credits_small-Transaction_10001_", Sent("FinishCurrencyPurchase")["tx_id"]);
		Assert.Equal("debit", Sent("FinishCurrencyPurchase")["method"]);
		Assert.Equal("Successfully purchased.", Text("MessagePopup/messageLabel"));
		// 40 credits plus the pack's 100 gives 140.
		Assert.Equal("140", Text("Panel Bank/creditsLabel"));
	}

	[Fact]
	public void ConvertingCreditsShowsTheNewBalances()
	{
		OpenBank();
		Tap("cashConvert");
		Harness.Frames(1);
		Assert.Equal("Convert to Cash", Text("Panel Currency Conversion/titleLabel"));
		Assert.Equal("[75ff45]50", Text("Panel Currency Conversion/currencyRateLabel"));
		// The convert button is absent until an amount has been typed.
		Assert.Null(Commands.Find("convertButton"));

		Commands.Execute("type inputField 10", Harness.RunFor);
		// 10 credits at the rate of 50 gives 500 cash.
		Assert.Equal("[75ff45]500", Text("Panel Currency Conversion/amountLabel"));
		Tap("convertButton");
		Harness.RunUntil(() => Commands.Find("MessagePopup") != null);
		Harness.Frames(1);
		Assert.Equal("credits", Sent("ConvertCurrency")["from_currency"]);
		Assert.Equal("cash", Sent("ConvertCurrency")["to_currency"]);
		Assert.Equal("10", Sent("ConvertCurrency")["amount"]);
		Assert.Equal("Convert gems to cash", Text("MessagePopup/messageLabel"));
		// 40 - 10 = 30 credits left.
		Assert.Equal("30", Text("Panel Bank/creditsLabel"));
		// 2500 + 500 = 3000 cash.
		Assert.Equal("3000", Text("Panel Bank/cashLabel"));
	}
}
