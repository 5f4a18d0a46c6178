/*
 * Drives the market screen through the UI command runner and checks labels, sprites, player fields
 * and the form values that the market's server calls carried. OpenMarket starts most tests by
 * signing in and waiting for the default tab's grid, and ShowItem then opens one item's details.
 * Tap sends OnClick to a named object and hands Harness.RunFor to the command. Sent and CountCalls
 * read the recorded calls back through Harness, so a check on a call's form comes after a wait for
 * that call or for the view its reply redraws.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// The market from MainScene's Market tab: the item lists by category, buying, repairing, upgrading, repair all, using,
/// raising a carry limit, and the chat token packages; the rules the views rest on.
/// </summary>
[Collection("Engine")]
public class MarketTests
{
	/// <summary>
	/// Read fresh on each access, so checks after a reply see whatever the PlayerManager singleton
	/// holds at that moment.
	/// </summary>
	static PlayerModel Player
	{
		get { return SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer; }
	}

	/// <summary>Signs in, taps the Market tab and waits for the inventory's refresh to list the first tab.</summary>
	internal static void OpenMarket()
	{
		Harness.SignIn();
		Tap("Market");
		// The wait is on a cell rather than on the tab, because the grid's cells are what later
		// taps and label reads address.
		Harness.RunUntil(() => Commands.Find("itemGrid/(0001)healing_potion") != null);
	}

	static void Tap(string name)
	{
		// The name is quoted because many paths hold spaces and slashes, such as "Panel Item
		// Details/Close".
		Commands.Execute("send \"" + name + "\" OnClick", Harness.RunFor);
	}

	/// <summary>Taps a tab, then the cell of the item, and waits for the details to be filled.</summary>
	internal static void ShowItem(string tab, string cell, string title)
	{
		Tap("Categories/" + tab);
		// Tapping a tab rebuilds the grid, and a cell from the previous tab is gone afterwards, so
		// the new tab's cell is awaited before it is tapped.
		Harness.RunUntil(() => Commands.Find("itemGrid/" + cell) != null);
		Tap("itemGrid/" + cell);
		// EndsWith lets the title label hold something before the item's name; the panel's
		// existence is checked first so Text never reads a missing object.
		Harness.RunUntil(() => Commands.Find("Panel Item Details") != null && Text("Panel Item Details/title").EndsWith(title));
	}

	static bool Shown(string name)
	{
		return Commands.Find(name) != null;
	}

	static int CountCalls(string method)
	{
		// Matches the whole "Market/<method>" entry, so other services' calls with the same method
		// name are not counted; it returns 0 before the first call.
		return Harness.Calls().FindAll(c => c == "Market/" + method).Count;
	}

	/// <summary>The form values of the last call of the market's method.</summary>
	static IReadOnlyDictionary<string, string> Sent(string method)
	{
		// Only the newest call is read, so in a test with several purchases each check has to
		// follow the wait for the purchase it means.
		return Last("Market", method).Form;
	}

	[Fact]
	public void MarketListsEachCategorysItemsWithWhatThePlayerOwns()
	{
		OpenMarket();

		Assert.Contains("Market/RefreshInventory", Harness.Calls());
		Assert.Equal("40", Text("Panel Market/elderGems"));
		Assert.True(Harness.Find<UICheckbox>("Categories/Consumables").isChecked);
		Assert.Equal("Owned: 3", Text("(0001)healing_potion/bottomLeftLabel"));
		// The bracketed colour code comes before the number: the hunting knife's [75ff45]200 is
		// bought with cash later, and the lucky charm's [ff2586] cost goes with its credits
		// purchase.
		Assert.Equal("[75ff45]100", Text("(0001)healing_potion/centerLabel"));
		Assert.Equal("[ff2586]3", Text("(0003)energy_drink/centerLabel"));
		// The spirit tonic's aethyr price shows as the icon_mana sprite, the same sprite its
		// special buy button uses.
		Assert.Equal("icon_mana", Harness.Find<UISprite>("(0002)spirit_tonic/currencyIcon").spriteName);

		Tap("Categories/Weapon");
		Harness.RunUntil(() => Shown("itemGrid/(0001)cobra_22"));
		// The cobra's condition of 85 shows as a percent, and the class label carries its own
		// colour code.
		Assert.Equal("[ffffff]85%", Text("(0001)cobra_22/durabilityLabel"));
		Assert.Equal("[A7A7A7]CLASS I", Text("(0001)cobra_22/classLabel"));
		Assert.Equal("[75ff45]200", Text("(0001)hunting_knife/centerLabel"));
		// In this cell the centre label holds a level where other weapons show a price.
		Assert.Equal("Level 6", Text("(0006)storm_crossbow/centerLabel"));
		// Neither an item the grid doesn't list nor a cell from the consumables tab may appear
		// after the switch.
		Assert.False(Shown("itemGrid/(0001)gilded_revolver"));
		Assert.False(Shown("itemGrid/(0001)healing_potion"));

		Tap("Categories/Tactical");
		Harness.RunUntil(() => Shown("itemGrid/(0001)smoke_bomb"));
		Assert.Equal("Owned: 5", Text("(0001)smoke_bomb/bottomLeftLabel"));
		Assert.Equal("+10%", Text("(0002)lucky_charm/bottomRightLabel"));

		Tap("Categories/Armour");
		Harness.RunUntil(() => Shown("itemGrid/(0001)leather_duster"));
		Assert.Equal("D: 8", Text("(0001)leather_duster/bottomRightLabel"));
		Assert.Equal("[75ff45]1200", Text("(0004)chain_vest/centerLabel"));
	}

	[Fact]
	public void BuyingWithEachCurrencySendsTheItemQuantityAndCurrencyAndShowsTheReply()
	{
		OpenMarket();

		// Credits: two lucky charms through the quantity picker.
		ShowItem("Tactical", "(0002)lucky_charm", "Lucky Charm");
		// The quantity label reads owned/limit; 999 is the lucky charm's limit, against 5 for the
		// healing potion and smoke bomb.
		Assert.Equal("Owned: 0/999", Text("TCItemDescription/quantityLabel"));
		Tap("purchaseQuantityIncrease");
		// The picker starts at 1, so one increase sets the quantity to 2, and the cost label shows
		// 10 for it.
		Assert.Equal("[ff2586]10", Text("purchaseButton/purchaseCost"));
		Tap("purchaseButton");
		// The owned count reaching 2 in the open details shows the reply was applied without
		// closing the panel.
		Harness.RunUntil(() => Text("TCItemDescription/quantityLabel") == "Owned: 2/999");
		Assert.Equal("lucky_charm", Sent("PurchaseItem")["item_id"]);
		Assert.Equal("2", Sent("PurchaseItem")["quantity"]);
		Assert.Equal("credits", Sent("PurchaseItem")["currency_id"]);
		// The credits purchase moves elderGems from the 40 shown on opening to 38.
		Assert.Equal("38", Text("Panel Market/elderGems"));
		Assert.Equal("Owned: 2", Text("(0002)lucky_charm/bottomLeftLabel"));
		Tap("Panel Item Details/Close");

		// Cash: the hunting knife's right button.
		ShowItem("Weapon", "(0001)hunting_knife", "Hunting Knife");
		Assert.Equal("[75ff45]200", Text("rightButton/rightCost"));
		Tap("rightButton");
		Harness.RunUntil(() => Shown("WAItemDescription/condition"));
		Assert.Equal("hunting_knife", Sent("PurchaseItem")["item_id"]);
		Assert.Equal("1", Sent("PurchaseItem")["quantity"]);
		Assert.Equal("cash", Sent("PurchaseItem")["currency_id"]);
		// Once bought, the weapon shows its condition and the right button switches from buying to
		// upgrading.
		Assert.Equal("Condition: 100", Text("WAItemDescription/condition"));
		Assert.Equal("Upgrade", Text("rightButton/rightButtonTitle"));
		// Cash is read from the player model, so this checks the reply reached it as well as the
		// labels.
		Assert.Equal(2350, Player.Cash);
		Assert.Equal("[ffffff]100%", Text("(0001)hunting_knife/durabilityLabel"));
		Tap("Panel Item Details/Close");

		// Aethyr: the spirit tonic's special price.
		ShowItem("Consumables", "(0002)spirit_tonic", "Spirit Tonic");
		// This item has no regular buy button; only the special button with the aethyr icon buys
		// it.
		Assert.False(Shown("TCItemDescription/purchaseButton"));
		Assert.Equal("icon_mana", Harness.Find<UISprite>("purchaseSpecialButton/purchaseSpecialSprite").spriteName);
		Tap("purchaseSpecialButton");
		Harness.RunUntil(() => Text("TCItemDescription/quantityLabel") == "Owned: 1/999");
		Assert.Equal("spirit_tonic", Sent("PurchaseItem")["item_id"]);
		Assert.Equal("aethyr", Sent("PurchaseItem")["currency_id"]);
		// One more frame lets the status bar show the new aethyr before its label is read.
		Harness.Frames(1);
		Assert.Equal("170", Text("Status Bar/aethyrLabel"));
	}

	[Fact]
	public void AnItemPricedInCashAndAethyrIsChargedTheCashItsButtonShows()
	{
		OpenMarket();
		ShowItem("Weapon", "(0003)silver_sabre", "Silver Sabre");
		Assert.Equal("[75ff45]900", Text("rightButton/rightCost"));
		// Of the two prices, the right button shows the cash one with the cash icon, and the
		// purchase is sent with the cash currency.
		Assert.Equal("icon_cash", Harness.Find<UISprite>("rightButton/rightSprite").spriteName);

		Tap("rightButton");
		Harness.RunUntil(() => CountCalls("PurchaseItem") == 1);
		Assert.Equal("cash", Sent("PurchaseItem")["currency_id"]);
	}

	[Fact]
	public void RepairingAWornWeaponShowsItAtFullCondition()
	{
		OpenMarket();
		ShowItem("Weapon", "(0001)cobra_22", "Cobra .22");
		Assert.Equal("Condition: 85", Text("WAItemDescription/condition"));
		// The left button offers the repair and shows its cost, 40.
		Assert.Equal("[75ff45]40", Text("leftButton/leftCost"));

		Tap("leftButton");
		Harness.RunUntil(() => Shown("Panel Item Action"));
		Assert.Equal("cobra_22", Sent("RepairItem")["item_id"]);
		Assert.Equal("Repair", Text("Panel Item Action/_title"));
		Assert.Equal("Condition: 100", Text("WAItemDescription/condition"));
		// At full condition there is nothing left to repair, so the left button is gone.
		Assert.False(Shown("WAItemDescription/leftButton"));
		Assert.Equal("[ffffff]100%", Text("(0001)cobra_22/durabilityLabel"));
		// 2460 here plus the 40 repair equals 2420 after repair all plus its 80, both 2500.
		Assert.Equal(2460, Player.Cash);

		// The bar fills from the old condition; until it is full the back key does not close the popup.
		Assert.False(Shown("Panel Item Action/_doneBtn"));
		// Escape is sent while the bar still fills; two frames later the popup must still be up.
		Commands.Execute("key escape", Harness.RunFor);
		Harness.Frames(2);
		Assert.True(Shown("Panel Item Action"));
		Commands.Execute("send ConfirmPopup OnDismissClick", Harness.RunFor);
		// 2.5 seconds lets the bar finish filling; the done button appears only then, and escape
		// then closes the popup.
		Harness.RunFor(2.5f);
		Assert.Equal("100%", Text("Panel Item Action/_progressLabel"));
		Assert.True(Shown("Panel Item Action/_doneBtn"));
		Commands.Execute("key escape", Harness.RunFor);
		Harness.Frames(2);
		Assert.False(Shown("Panel Item Action"));
	}

	[Fact]
	public void UpgradingAWeaponRaisesItsClass()
	{
		OpenMarket();
		ShowItem("Weapon", "(0001)cobra_22", "Cobra .22");
		Assert.Equal("[A7A7A7]CLASS I", Text("WAItemDescription/qualityValue"));
		Assert.Equal("27-33", Text("WAItemDescription/attackValue"));

		Tap("rightButton");
		Harness.RunUntil(() => Shown("Panel Item Action"));
		Assert.Equal("cobra_22", Sent("UpgradeItem")["item_id"]);
		Assert.Equal("Upgrade", Text("Panel Item Action/_title"));
		// CLASS II raises the attack range from 27-33 to 29-36, and the right cost becomes the
		// next upgrade's 450 in its own colour.
		Assert.Equal("[FFFD45]CLASS II", Text("WAItemDescription/qualityValue"));
		Assert.Equal("29-36", Text("WAItemDescription/attackValue"));
		Assert.Equal("[45f8ff]450", Text("rightButton/rightCost"));
		// The grid cell's class label is updated as well as the details.
		Assert.Equal("[FFFD45]CLASS II", Text("(0001)cobra_22/classLabel"));
	}

	[Fact]
	public void RepairAllShowsEveryDamagedItemRepaired()
	{
		OpenMarket();
		Tap("Categories/Weapon");
		Harness.RunUntil(() => Shown("itemGrid/(0001)cobra_22"));

		Tap("repairAllButton");
		Harness.RunUntil(() => Shown("Panel Repair All"));
		Harness.Frames(2);
		// The first RepairAll is sent without a mode, and the panel lists each damaged item at 85%
		// with an 80 cash total; GetValueOrDefault yields null when the key is absent.
		Assert.Null(Sent("RepairAll").GetValueOrDefault("mode"));
		Assert.Equal("80", Text("Panel Repair All/_cashLabel"));
		Assert.Equal("85%", Text("_scrollGrid/1/condition"));
		Assert.Equal("85%", Text("_scrollGrid/2/condition"));
		Assert.False(Shown("Panel Repair All/_doneBtn"));

		Tap("_okayBtn");
		Harness.RunUntil(() => Shown("Panel Repair All/_doneBtn"));
		// Okay sends a second RepairAll with mode true, after which the panel's rows and the grid
		// cell both read 100%.
		Assert.Equal("true", Sent("RepairAll")["mode"]);
		Assert.Equal("[ffffff]100%", Text("_scrollGrid/1/condition"));
		Assert.Equal("[ffffff]100%", Text("_scrollGrid/2/condition"));
		Assert.Equal("[ffffff]100%", Text("(0001)cobra_22/durabilityLabel"));
		Assert.Equal(2420, Player.Cash);
	}

	[Fact]
	public void RepairAllCostingMoreThanThePlayerHasIsRefused()
	{
		OpenMarket();
		// This reply replaces the usual RepairAll with a total of 500 aethyr for one item, which
		// the panel shows before Okay is tapped.
		Harness.Server.SetReply("Market", "RepairAll", 200, "{\"success\": true, \"content\": {\"total_cost\": {\"aethyr\": 500}, \"breakdown\": [{\"item_id\": \"cobra_22\"}]}}");

		Tap("repairAllButton");
		Harness.RunUntil(() => Shown("Panel Repair All"));
		Harness.Frames(2);
		Assert.Equal("500", Text("Panel Repair All/_aethyrLabel"));

		Tap("_okayBtn");
		Harness.RunFor(1f);
		Assert.Equal("Not Sufficient Funds", Text("MessagePopup/titleLabel"));
		// After the refusal there is still only the first RepairAll call, and the panel keeps its
		// Okay button.
		Assert.Equal(1, CountCalls("RepairAll"));
		Assert.True(Shown("Panel Repair All/_okayBtn"));
	}

	[Fact]
	public void UsingAPotionDropsItsCount()
	{
		OpenMarket();
		ShowItem("Consumables", "(0001)healing_potion", "Healing Potion");
		Assert.Equal("Owned: 3/5", Text("TCItemDescription/quantityLabel"));

		Tap("useButton");
		Harness.RunUntil(() => Shown("Panel Item Action"));
		Assert.Equal("healing_potion", Sent("UseItem")["item_id"]);
		// A use sends a quantity of 1, and the count drops from 3 to 2 in both the details and the
		// grid cell.
		Assert.Equal("1", Sent("UseItem")["quantity"]);
		Assert.Equal("Use", Text("Panel Item Action/_title"));
		Assert.Equal("Owned: 2/5", Text("TCItemDescription/quantityLabel"));
		Assert.Equal("Owned: 2", Text("(0001)healing_potion/bottomLeftLabel"));
	}

	[Fact]
	public void RaisingAFullItemsLimitLetsMoreBeBought()
	{
		OpenMarket();
		ShowItem("Tactical", "(0001)smoke_bomb", "Smoke Bomb");
		Assert.Equal("Owned: 5/5", Text("TCItemDescription/quantityLabel"));
		// At 5/5 the limit is full, so the special buy button is hidden until the limit is raised.
		Assert.False(Shown("purchaseSpecialButton"));
		Assert.Equal("10", Text("storageUpgradeButton/storageUpgradeCost"));

		Tap("storageUpgradeButton");
		Harness.RunUntil(() => Shown("MessagePopup"));
		Assert.Equal("smoke_bomb", Sent("UpgradeItemLimit")["item_id"]);
		Assert.Equal("Upgrade Successful!", Text("MessagePopup/messageLabel"));
		Assert.Equal("Owned: 5/10", Text("TCItemDescription/quantityLabel"));
		Assert.False(Shown("storageUpgradeButton"));
		// Raising the limit to 10 hides its button and takes 10 from elderGems, 40 to 30.
		Assert.Equal("30", Text("Panel Market/elderGems"));

		Tap("purchaseQuantityIncrease");
		Assert.Equal("2", Text("purchaseQuantityCounterValue"));
		Tap("purchaseSpecialButton");
		Harness.RunUntil(() => CountCalls("PurchaseItem") == 1);
		// The raised limit lets the picker reach 2, and that quantity is sent.
		Assert.Equal("2", Sent("PurchaseItem")["quantity"]);
	}

	[Fact]
	public void ABuyAfterAnotherKindOfItemWasShownRedrawsOnlyTheItemShown()
	{
		OpenMarket();
		ShowItem("Weapon", "(0001)hunting_knife", "Hunting Knife");
		Tap("Panel Item Details/Close");
		ShowItem("Consumables", "(0001)healing_potion", "Healing Potion");

		Tap("purchaseSpecialButton");
		Harness.RunUntil(() => CountCalls("PurchaseItem") == 1);
		Harness.RunFor(1f);
		Assert.Equal("Healing Potion", Text("Panel Item Details/title"));
		Assert.True(Shown("Panel Item Details/TCItemDescription/quantityLabel"));
		// After a buy, the details are still those of the consumable shown last; the weapon
		// description from the earlier item is not drawn.
		Assert.False(Shown("Panel Item Details/WAItemDescription"));
	}

	[Fact]
	public void BuyingAChatTokenPackageAddsItsTokensAndClosesTheScreen()
	{
		Harness.SignIn();
		UIPanel tokens = null;
		// Passing true includes inactive children, so the tokens panel is found while hidden; the
		// loop keeps the last panel with that name.
		foreach (UIPanel panel in Commands.Find("Anchor/Main").GetComponentsInChildren<UIPanel>(true))
		{
			tokens = panel.name == "Panel Chat Tokens" ? panel : tokens;
		}
		// The panel is brought up through NavigationPanel directly, with no tab tap.
		NavigationPanel.Navigate(tokens, NavigationButton.NavigationType.ShowPanelOnTop);
		Harness.Frames(2);
		Assert.Equal("40", Text("tokens/_currentElderCoins"));
		Assert.Equal("10 Chat Tokens", Text("_tokensGrid/1/_tokenPackage"));
		Assert.Equal("25 Chat Tokens", Text("_tokensGrid/2/_tokenPackage"));
		Assert.Equal("10", Text("_tokensGrid/2/_coinCost"));

		Tap("_tokensGrid/1");
		Harness.RunUntil(() => !Shown("Panel Chat Tokens"));
		Assert.Equal("1", Sent("BuyChatTokens")["package_id"]);
		// Buying package 1 closes the screen, sets the player's chat tokens to 22 and leaves 35
		// credits of the 40 shown.
		Assert.Equal(22, Player.ChatTokens);
		Assert.Equal(35, Player.Credits);
	}
}
