/*
 * Tests follow a duel from a hunter's popup on the map into BattleScene and back, and a heal sent
 * from the same kind of popup. OpenDuel builds on MapTests.OpenMap and waits until the scene has
 * loaded and the opponent's cash label is filled, so every duel test begins with EvaluateOpponent
 * answered. During the replay, Hits counts the damage effects under each side's root to follow the
 * rolls. The checks cover both the labels shown and the forms of the calls Harness.Server
 * recorded.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// The duel: from a hunter's popup on the map (Battle) through Duel/EvaluateOpponent to BattleScene, its duel items,
/// Duel/DuelOpponent, the replay of the rolls, the results and the way back to MainScene; the heal of another player
/// (Player/HealPlayer) from the same popup.
/// </summary>
[Collection("Engine")]
public class DuelTests
{
	static void Tap(string path)
	{
		Commands.Execute("send \"" + path + "\" OnClick", Harness.RunFor);
	}

	static PlayerModel Player
	{
		// Read from PlayerManager on each use, so it follows the player of the current run.
		get { return SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer; }
	}

	static bool Loaded(string scene)
	{
		// A matching level name alone is not enough; SceneManager must also have finished loading.
		return Application.loadedLevelName == scene && !SingletonMonoBehaviour<SceneManager>.Instance.IsLoadingLevel;
	}

	/// <summary>Taps the hunter on the map and waits for their popup.</summary>
	static void OpenPopup(string hunter)
	{
		MapTests.OpenMap();
		Commands.Execute("tap \"" + hunter + "\"", Harness.RunFor);
		// The name label turning to the hunter's name marks their popup as open.
		Harness.RunUntil(() => Text("Panel Player Commands/nameLabel") == hunter);
	}

	/// <summary>The player's way into a duel: a tap on Mara Quill on the map, then Battle in her popup.</summary>
	static void OpenDuel()
	{
		OpenPopup("Mara Quill");
		Tap("commandGrid/battleButton");
		// Cash of 1800 comes from the evaluation, so this waits past the scene load until the
		// opponent panel is filled.
		Harness.RunUntil(() => Loaded("BattleScene") && Text("opponentPanel/playerCash") == "1800");
	}

	/// <summary>The damage effects the replay has put on one side.</summary>
	static int Hits(string side)
	{
		// Inactive effects are included, so the count does not drop when an effect's object is
		// turned off.
		return Commands.Find("DDBattle/" + side).GetComponentsInChildren<DDBattleDamageEffect>(true).Length;
	}

	[Fact]
	public void BattleFromAHuntersPopupShowsBothSidesThenReplaysTheRollsIntoTheResultsAndGoesBack()
	{
		OpenDuel();

		// The evaluation asks about Mara by her user_id, 10003.
		Assert.Equal("10003", Requests("Duel", "EvaluateOpponent")[0].Form["opponent_id"]);
		Assert.Equal("Rowan Vale [5]", Text("playerPanel/playerName"));
		Assert.Equal("Battle Rating: 1040", Text("playerPanel/playerRating"));
		Assert.Equal("Haven: 5", Text("havenIcon/havenBonus"));
		Assert.Equal("Duel Retaliation: 10", Text("retaliationIcon/retaliationBonus"));
		Assert.Equal("Mara Quill [5]", Text("opponentPanel/playerName"));
		Assert.Equal("Duelist", Text("opponentPanel/playerTitle"));
		Assert.Equal("Friends: 4", Text("opponentPanel/playerFriends"));
		Assert.Equal("", Text("opponentPanel/playerRating"));
		Assert.Equal("90", Text("opponentPanel/playerAethyr"));
		// The player's friends count fills in later than the other labels, so it gets its own
		// wait.
		Harness.RunUntil(() => Text("playerPanel/playerFriends") == "Friends: 2");
		Assert.Equal("Spy to determine your chances of winning", Text("opponentPanel/spyInfo"));

		Tap("opponentPanel/spyButton");
		// The spy result is in with no extra wait, and its button is gone.
		Assert.Equal("48-68% chance to win", Text("opponentPanel/spyInfo"));
		Assert.Null(Commands.Find("opponentPanel/spyButton"));

		Tap("DDBattle/Start");
		// The rolls true, false, true, true, false: a hit on the opponent first, which shakes their side.
		Harness.RunUntil(() => Hits("opponentRoot") == 1);
		Harness.Frames(1);
		// One frame after the first hit the opponent root's position tween is running, which is
		// the shake.
		Assert.True(Commands.Find("DDBattle/opponentRoot").GetComponent<TweenPosition>().enabled);
		Assert.Equal(0, Hits("playerRoot"));
		// The replay gets five seconds of game time to reach the results panel.
		Harness.RunUntil(() => Text("resultsPanel/resultsHeader") != null, 5f);

		GameServerRequest duel = Requests("Duel", "DuelOpponent")[0];
		Assert.Equal("10003", duel.Form["opponent_id"]);
		// With no item chosen, the DuelOpponent form has no equipped_items key at all.
		Assert.False(duel.Form.ContainsKey("equipped_items"));
		// Of the five rolls, the three true ones hit the opponent and the two false ones hit the
		// player: 3 and 2.
		Assert.Equal(3, Hits("opponentRoot"));
		Assert.Equal(2, Hits("playerRoot"));
		Assert.False(Commands.Find("DDBattle/opponentRoot").GetComponent<TweenPosition>().enabled);
		Assert.Equal("Victory!", Text("resultsHeader"));
		Assert.Equal("Mara Quill", Text("resultsPanel/opponentName"));
		Assert.Equal("+ 12 Skill", Text("resultsSkill"));
		Assert.Equal("+ 85", Text("resultsCash"));
		Assert.Equal("+ 4", Text("resultsAethyr"));
		Assert.Equal("-8", Text("resultsHealth"));

		Tap("resultsPanel/Finish");
		Harness.RunUntil(() => Loaded("MainScene") && Commands.Find("Status Bar/growlPanel/skillType") != null);
		// After Finish, MainScene's status bar shows the health and aethyr after the duel, and a
		// battle skill growl is shown.
		Assert.Equal("77/100", Text("Status Bar/healthLabel"));
		Assert.Equal("184", Text("Status Bar/aethyrLabel"));
		Assert.Equal("Battle Skill", Text("skillType/Title"));
	}

	[Fact]
	public void ADuelItemBoughtOrUsedShowsItsBonusAndTheUsedOnesCountDrops()
	{
		OpenDuel();
		// Before any item is chosen, the button reads Equip and there is no bonus label.
		Assert.Equal("Equip", Text("Equip/itemButtonText"));
		Assert.Null(Commands.Find("playerPanel/itemBonus"));

		Tap("playerPanel/Equip");
		Harness.RunUntil(() => Commands.Find("_itemsGrid/flash_powder") != null);
		// An item the player owns shows its stock in grey and offers Use; one not owned shows its
		// cash price and Buy.
		Assert.Equal("[aaaaaa]Stock: 2", Text("smoke_bomb/_cashCost"));
		Assert.Equal("Use", Text("smoke_bomb/Button/_buttonLabel"));
		Assert.Equal("+5", Text("smoke_bomb/_itemValue"));
		Assert.Equal("$80", Text("flash_powder/_cashCost"));
		Assert.Equal("Buy", Text("flash_powder/Button/_buttonLabel"));

		Tap("flash_powder/Button");
		// Buying flash_powder equips it with its +3 bonus, closes the items panel and turns Equip
		// into Change.
		Harness.RunUntil(() => Text("playerPanel/itemBonus") == "+3");
		GameServerRequest purchase = Requests("Market", "PurchaseItem")[0];
		Assert.Equal("flash_powder", purchase.Form["item_id"]);
		Assert.Equal("cash", purchase.Form["currency_id"]);
		Assert.Null(Commands.Find("Panel Items"));
		Assert.Equal("Change", Text("Equip/itemButtonText"));
		Harness.RunUntil(() => Harness.Find<UITexture>("playerPanel/itemIcon").mainTexture.name == "itm_flash_powder.png");

		Tap("playerPanel/Equip");
		Harness.RunUntil(() => Commands.Find("_itemsGrid/smoke_bomb") != null);
		Tap("smoke_bomb/Button");
		Harness.RunUntil(() => Text("playerPanel/itemBonus") == "+5");
		// Using the owned smoke_bomb sends no purchase, so there is still only one PurchaseItem.
		Assert.Single(Requests("Market", "PurchaseItem"));

		Tap("DDBattle/Start");
		// Starting the duel uses up one smoke_bomb, stock 2 to 1, and only the item chosen last
		// goes in equipped_items.
		Harness.RunUntil(() => Player.TacticalInventory["smoke_bomb"].Qty == 1);
		Assert.Equal("smoke_bomb", Requests("Duel", "DuelOpponent")[0].Form["equipped_items"]);
		Tap("playerPanel/Equip");
		// Reopening the items panel shows the lowered stock.
		Harness.RunUntil(() => Text("smoke_bomb/_cashCost") == "[aaaaaa]Stock: 1");
	}

	[Fact]
	public void ALostDuelShowsItsLossesAndSkipEndsTheReplayAtOnce()
	{
		OpenDuel();
		// The reply is replaced after OpenDuel, so only DuelOpponent gets it: a loss over eight
		// rolls, the first four false.
		Harness.Server.SetReply("Duel", "DuelOpponent", 200, "{\"success\": true, \"content\": {\"player_won\": false, \"health_loss\": 20, " +
			"\"xp_gain\": 2, \"cash_change\": 40, \"aethyr_change\": 3, \"duel_bonuses\": {}, \"rolls\": [false, false, false, false, true, false, false, false]}}");

		Tap("DDBattle/Start");
		// The first false roll is a hit on the player; Skip is tapped right after it.
		Harness.RunUntil(() => Hits("playerRoot") == 1);
		Tap("DDBattle/skipButton");

		// Skip shows the results without waiting for the replay to finish.
		Assert.Equal("Defeat!", Text("resultsHeader"));
		// Losses show as a minus and a space, while health shows its minus with no space.
		Assert.Equal("- 40", Text("resultsCash"));
		Assert.Equal("- 3", Text("resultsAethyr"));
		Assert.Equal("-20", Text("resultsHealth"));
		Assert.Equal("+ 2 Skill", Text("resultsSkill"));
		Assert.Null(Commands.Find("DDBattle/skipButton"));
		Harness.RunFor(3f);
		// Three more seconds after the skip still leave fewer than the 8 hits of a full replay, so
		// the replay stopped.
		Assert.True(Hits("playerRoot") + Hits("opponentRoot") < 8);
	}

	[Fact]
	public void RetreatLeavesTheDuelWithoutFighting()
	{
		OpenDuel();

		Tap("DDBattle/Cancel");
		Harness.RunUntil(() => Loaded("MainScene") && Commands.Find("Panel Map") != null);

		// Retreating never sends DuelOpponent.
		Assert.Empty(Requests("Duel", "DuelOpponent"));
	}

	[Fact]
	public void HealFromAnAssociatesPopupSendsHealPlayerAndShowsTheirNewHealth()
	{
		OpenPopup("Ilsa Marr");
		// Ilsa's health of 60 of 110 is shown in the label's colour code.
		Assert.Equal("Health: [ff2f2f]60/110", Text("Panel Player Commands/healthLabel"));
		// Her popup has asked for the friends list, which holds her too.
		Harness.RunUntil(() => Commands.Find("commandGrid/removeButton") != null);

		Tap("commandGrid/healButton");
		Harness.RunUntil(() => Commands.Find("MessagePopup") != null);

		// HealPlayer targets Ilsa by her user_id, 10002.
		Assert.Equal("10002", Requests("Player", "HealPlayer")[0].Form["target_id"]);
		Assert.Equal("Heal", Text("MessagePopup/titleLabel"));
		string message = Text("MessagePopup/messageLabel");
		Assert.Contains("You healed [00eeff]Ilsa Marr[ffffff] [6] for [00ff00]25[ffffff] Health.", message);
		Assert.Contains("has [00ff00]85[ffffff]/[00ff00]110[ffffff] Health.", message);
		Assert.Contains("awarded [00eeff]5[ffffff] aethyr", message);
		// The cached model of Ilsa now holds 85, her 60 plus the 25 healed.
		Assert.Equal(85, BaseModelResponse<PlayerModel>.Get(10002).Health);
		// The first queued growl is the heal skill's: 10 gained, progress 30 of 80 at level 1, no
		// level up.
		SkillGrowlModel growl = (SkillGrowlModel)SingletonMonoBehaviour<PlayerManager>.Instance.GrowlQueue[0];
		Assert.Equal("Heal Skill", growl.Title);
		Assert.Equal(10, growl.Increase);
		Assert.Equal(1, growl.Level);
		Assert.Equal(30, growl.Progress);
		Assert.Equal(80, growl.ProgressMax);
		Assert.False(growl.LevelUp);
	}
}
