using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// The hunt: HuntScene from the hunt's start (Player/StartHunt) through taps on the weapons, the potion, the monsters'
/// turns and the helpers, to Player/FinishHunt, the results and the way back to MainScene; the damage and pairing
/// rules the fight rests on.
/// </summary>
[Collection("Engine")]
public class HuntTests
{
	/// <summary>Juniper Park's hunt in the stand-in's world: a shade (level 5 for the player's level 5) and a ghoul (6).</summary>
	const int HUNT = 501;

	static PlayerManager Players
	{
		get { return SingletonMonoBehaviour<PlayerManager>.Instance; }
	}

	static DDHuntGame Game
	{
		get { return Harness.Find<DDHuntGame>("Hunt"); }
	}

	static GameServerRequest Last(string method)
	{
		return Harness.Last("Player", method);
	}

	/// <summary>The player's way in: the map, a tap on Juniper Park, its location panel's hunt button.</summary>
	static void StartHuntFromTheMap()
	{
		Commands.Execute("send Map OnClick", Harness.RunFor);
		Harness.RunUntil(() => Commands.Find("Juniper Park") != null);
		Commands.Execute("tap \"Juniper Park\"", Harness.RunFor);
		Harness.RunUntil(() => Commands.Show().Contains("locationName \"Juniper Park\""));
		Commands.Execute("send huntButton OnClick", Harness.RunFor);
		Harness.RunUntil(() => Application.loadedLevelName == "HuntScene" && !SingletonMonoBehaviour<SceneManager>.Instance.IsLoadingLevel && Harness.Count<DDHuntMonster>() > 0);
	}

	/// <summary>
	/// The hunt button's call, PlayerManager.StartHunt, and on its reply HuntScene, as the location panel's
	/// OnStartHunt loads it.
	/// </summary>
	static void StartHunt()
	{
		PlayerManager.StartHuntDelegate load = hunt => SingletonMonoBehaviour<SceneManager>.Instance.LoadLevel("HuntScene", true, 0.1f);
		Players.OnStartHunt += load;
		Players.StartHunt(HUNT, false);
		Harness.RunUntil(() => Application.loadedLevelName == "HuntScene" && !SingletonMonoBehaviour<SceneManager>.Instance.IsLoadingLevel && Harness.Count<DDHuntMonster>() > 0);
		Players.OnStartHunt -= load;
	}

	/// <summary>Waits for the weapons of the player's turn and taps the first button, or the first that shows the named weapon.</summary>
	static void TapWeapon(string name = null)
	{
		Transform weapon = Commands.Find("Weapon0").transform;
		Harness.RunUntil(() => weapon.localScale.x == 1f, 120f);
		DDHuntWeaponButton button = name == null ? Game.weaponButtons[0] : System.Array.Find(Game.weaponButtons, b => b.nameLabel.text == name);
		Assert.NotNull(button);
		Commands.Execute("tap " + button.name, Harness.RunFor);
	}

	/// <summary>Taps a weapon (the named one, if given) each turn until no monster is left, then waits for the results.</summary>
	static void FightToTheEnd(string name = null)
	{
		Transform weapon = Commands.Find("Weapon0").transform;
		while (Game.monsters.size > 0)
		{
			TapWeapon(name);
			// The turn goes on once the weapons are put away.
			Harness.RunUntil(() => weapon.localScale.x == 0f, 120f);
		}
		Harness.RunUntil(() => Last("FinishHunt") != null);
	}

	[Fact]
	public void HuntFromTheStartToTheResultsAndBackToTheMap()
	{
		Harness.SignIn();
		StartHuntFromTheMap();
		Assert.Equal("501", Last("StartHunt").Form["hunt_id"]);
		// Fixes the draws of the fight from here: the first hit is not a critical one.
		Random.seed = 7;

		// The monsters, weakest first, with the front one's health; the helper and the buffs; the player's weapon.
		Assert.Equal(2, Harness.Count<DDHuntMonster>());
		Assert.Equal("Shade [5]", Text("Monster Health/nameLabel"));
		Assert.Equal(1f, Harness.Find<UISlider>("Monster Health/slider").sliderValue);
		Assert.Equal("Ilsa Marr", Text("Helpers/DDHuntHelper/helperName"));
		Assert.Contains("+5% Damage", Commands.Show());
		TapWeapon();
		Assert.Equal("Cobra .22", Text("Weapon0/nameLabel"));
		Assert.Equal("27-33", Text("Weapon0/damageLabel"));
		Assert.Equal("85%", Text("Weapon0/conditionLabel"));

		// The hit: 27-33 for the level-1 Cobra, +2 points and +5% from the hunt's buffs, less the shade's defence 5.
		DDHuntMonster shade = Game.monsters[0];
		float dealt = 40f - shade.currentHealth;
		Assert.InRange(dealt, 29f * 1.05f - 5f - 0.01f, 35f * 1.05f - 5f + 0.01f);
		Assert.Equal("Hit\n" + (int)dealt, Harness.Find<UILabel>("Hunt/DDHuntCombatText").text);
		Assert.Equal(shade.currentHealth / 40f, Harness.Find<UISlider>("Monster Health/slider").sliderValue);
		Assert.Equal(84, Players.CurrentPlayer.WeaponInventory["cobra_22"].Condition);

		// A potion fills the player's health (85 of 100) and one fewer is left.
		Harness.RunUntil(() => Game.mPlayerHealth == 85);
		Commands.Execute("send Potion OnClick", Harness.RunFor);
		Assert.Equal(100, Game.mPlayerHealth);
		Assert.Equal("x2", Text("Potion/healthPackLabel"));

		FightToTheEnd();
		GameServerRequest finish = Last("FinishHunt");
		Assert.Equal("501", finish.Form["hunt_id"]);
		Assert.Equal("shade|cobra_22,ghoul|cobra_22", finish.Form["killed_monsters"]);
		Assert.Equal("healing_potion|2", finish.Form["inventory_changes"]);
		int condition = Players.CurrentPlayer.WeaponInventory["cobra_22"].Condition;
		Assert.StartsWith("cobra_22|" + condition + ",leather_duster|", finish.Form["damaged_items"]);
		Assert.True(condition < 84);

		// The results count up the reply's rewards and XP, with the kills' thumbnails and the item won.
		Harness.RunUntil(() => Commands.Show().Contains("_huntSkillLabel \"+ 15\""));
		string screen = Commands.Show();
		Assert.Contains("_monstersCountLabel \"2\"", screen);
		Assert.Contains("monsterThumbs0 texture=mon_shade_thumb.png", screen);
		Assert.Contains("monsterThumbs1 texture=mon_ghoul_thumb.png", screen);
		Assert.Contains("_cashScoreLabel \"+ 120\"", screen);
		Assert.Contains("_xpScoreLabel \"+ 30\"", screen);
		Harness.RunUntil(() => Commands.Show().Contains("HuntItemRewardPrefab(Clone) texture=itm_healing_potion.png"));

		Commands.Execute("send Okay OnClick", Harness.RunFor);
		Harness.RunUntil(() => Application.loadedLevelName == "MainScene" && !SingletonMonoBehaviour<SceneManager>.Instance.IsLoadingLevel);
		Assert.Null(Players.CurrentHunt);
	}

	[Fact]
	public void AHuntWithAWeaponBoughtInTheMarketReachesItsResults()
	{
		MarketTests.OpenMarket();
		MarketTests.ShowItem("Weapon", "(0003)silver_sabre", "Silver Sabre");
		Harness.Tap("rightButton");
		Harness.RunUntil(() => Players.CurrentPlayer.WeaponInventory.ContainsKey("silver_sabre"));

		StartHunt();
		Random.seed = 7;
		FightToTheEnd("Silver Sabre");
		GameServerRequest finish = Last("FinishHunt");
		Assert.Equal("shade|silver_sabre,ghoul|silver_sabre", finish.Form["killed_monsters"]);
		Assert.StartsWith("silver_sabre|" + Players.CurrentPlayer.WeaponInventory["silver_sabre"].Condition + ",", finish.Form["damaged_items"]);
		Assert.True(Players.CurrentPlayer.WeaponInventory["silver_sabre"].Condition < 100);
		Harness.RunUntil(() => Commands.Show().Contains("_monstersCountLabel \"2\""));
	}

	[Fact]
	public void AHuntTheServerCallsFailedShowsTheFailedPanelWhoseOkayLeaves()
	{
		Harness.SignIn();
		Harness.Server.SetReply("Player", "FinishHunt", 200, "{\"success\": true, \"content\": {\"completed\": false}}");
		StartHunt();
		FightToTheEnd();
		// The hunt's potions have gone to the server: one tapped now is not taken.
		Commands.Execute("send Potion OnClick", Harness.RunFor);
		Assert.Equal("x3", Text("Potion/healthPackLabel"));

		Harness.RunUntil(() => Commands.Show().Contains("The hunt failed"));
		Assert.DoesNotContain("Panel Results", Commands.Show());
		Commands.Execute("send \"Panel Failed/Okay\" OnClick", Harness.RunFor);
		Harness.RunUntil(() => Application.loadedLevelName == "MainScene" && !SingletonMonoBehaviour<SceneManager>.Instance.IsLoadingLevel);
	}

	[Fact]
	public void AHitBelowTheMonstersDefenceLeavesItsHealth()
	{
		Harness.SignIn();
		MonsterModel shade = SingletonMonoBehaviour<GameDataManager>.Instance.MonsterDict["shade"];
		MonsterModel ghoul = SingletonMonoBehaviour<GameDataManager>.Instance.MonsterDict["ghoul"];
		try
		{
			// Met at level 80 the shade has defence 80, above any Cobra hit, even a critical one (at most 72).
			shade.ScaleMonster(80);
			ghoul.ScaleMonster(80);
			StartHunt();
			TapWeapon();

			Assert.Equal(640f, Game.monsters[0].currentHealth);
			GameObject shown = Commands.Find("Hunt/DDHuntCombatText") ?? Commands.Find("Hunt/DDHuntCriticalText");
			Assert.EndsWith("\n0", shown.GetComponent<UILabel>().text);
		}
		finally
		{
			// As they are met at the player's level 5.
			shade.ScaleMonster(5);
			ghoul.ScaleMonster(5);
		}
	}

	[Fact]
	public void KillsAfterAHelpersKillArePairedWithTheWeaponsThatMadeThem()
	{
		Harness.SignIn();
		// A helper who strikes for 54-66 once: enough for the shade (40 health, defence 5) and a little of the ghoul.
		Harness.Server.SetReply("Player", "StartHunt", 200, "{\"success\": true, \"content\": {\"hunt_id\": \"{hunt_id}\", \"monsters\": [\"shade\", \"ghoul\"], \"tanks\": [{\"user_id\": 10002, \"name\": \"Ilsa Marr\", \"level\": 6, \"damage\": 60, \"proc_chance\": 30, \"num_hits\": 1}]}}");
		StartHunt();

		// The player lets the first turn pass; the helper takes the shade's blow and strikes back, killing it.
		Harness.RunUntil(() => Game.monsters.size == 1, 300f);
		Assert.Equal("Ghoul [6]", Text("Monster Health/nameLabel"));

		FightToTheEnd();
		Assert.Equal("shade|0,ghoul|cobra_22", Last("FinishHunt").Form["killed_monsters"]);
	}

	[Fact]
	public void AHelperStrikesOnceForTheBlowItTookWhenALowLevelPlayersTurnRunsOutAndIsTakenAgain()
	{
		Harness.SignIn();
		// A player of level 3, whom a timeout gives the turn again; a helper who takes one blow and strikes for 1.
		Harness.Server.SetReply("Player", "StartHunt", 200, "{\"success\": true, \"player\": {\"user_id\": 10001, \"level\": 3}, \"content\": {\"hunt_id\": \"{hunt_id}\", \"monsters\": [\"shade\", \"ghoul\"], \"tanks\": [{\"user_id\": 10002, \"name\": \"Ilsa Marr\", \"level\": 6, \"damage\": 1, \"proc_chance\": 30, \"num_hits\": 1}]}}");
		StartHunt();
		DDHuntHelper helper = Harness.Find<DDHuntHelper>("Helpers/DDHuntHelper");
		TapWeapon();

		// The monster's blow falls on the helper, who strikes back as the next turn begins; the player lets that
		// turn run out and is shown how to attack, and the weapons come again.
		Harness.RunUntil(() => helper.procCharges == 0, 120f);
		Harness.RunUntil(() => Commands.Find("attackHelp") != null, 120f);
		Transform weapon = Commands.Find("Weapon0").transform;
		Harness.RunUntil(() => weapon.localScale.x == 1f, 120f);
		Assert.Equal(0, helper.procCharges);
	}

	[Fact]
	public void AHuntLeftAndStartedAgainHasItsMonstersOnce()
	{
		Harness.SignIn();
		StartHuntFromTheMap();
		Commands.Execute("send Exit OnClick", Harness.RunFor);
		Harness.RunUntil(() => Application.loadedLevelName == "MainScene" && !SingletonMonoBehaviour<SceneManager>.Instance.IsLoadingLevel);
		Assert.Null(Last("FinishHunt"));

		StartHuntFromTheMap();
		Harness.Frames(2);
		Assert.Equal(2, Harness.Count<DDHuntMonster>());
		Assert.Equal(1, Harness.Count<DDHuntHelper>());
	}

	[Fact]
	public void APlayerWithoutWeaponsLosesTheTurnWithoutAnError()
	{
		Harness.SignIn();
		// The hunt's reply brings the player's inventory: armour and potions, no weapon.
		Harness.Server.SetReply("Player", "StartHunt", 200, "{\"success\": true, \"player\": {\"user_id\": 10001, \"inventory\": [{\"item_id\": \"leather_duster\", \"condition\": 85, \"upgrade_level\": 1}, {\"item_id\": \"healing_potion\", \"quantity\": 3}]}, \"content\": {\"hunt_id\": \"{hunt_id}\", \"monsters\": [\"shade\", \"ghoul\"], \"tanks\": [{\"user_id\": 10002, \"name\": \"Ilsa Marr\", \"level\": 6, \"damage\": 12, \"proc_chance\": 30, \"num_hits\": 2}]}}");
		int logged = Harness.Log.Length;
		StartHunt();
		Assert.Empty(Players.CurrentPlayer.WeaponInventory);

		// No weapon is offered; the turn runs out and the shade's blow falls on the helper.
		DDHuntHelper helper = Harness.Find<DDHuntHelper>("Helpers/DDHuntHelper");
		Harness.RunUntil(() => helper.overlay.enabled, 300f);
		Assert.Equal(0f, Commands.Find("Weapon0").transform.localScale.x);
		Assert.DoesNotContain("Exception", Harness.Log.Substring(logged));
	}
}
