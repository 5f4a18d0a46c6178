/*
 * Drives the location panel that opens when a place on the map board is tapped, checking both what
 * the panel shows and what each of its buttons does. Every test opens the map through
 * MapTests.OpenMap, then OpenLocation taps a place by name and waits for that place's panel, so
 * later finds and taps land on it. The hunt and rift buttons are checked by the scene they load
 * and the id they send; the event and haven buttons by the request made and the panels that close
 * or open. The hunter popup and the faction panel are checked by which buttons and labels appear.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Harness;

[Collection("Engine")]
public class LocationPanelTests
{
	/// <summary>Taps the place on the board and waits for its location panel.</summary>
	internal static void OpenLocation(string name)
	{
		// The name goes inside double quotes in the typed command, so a name with spaces or an
		// apostrophe stays one argument.
		Commands.Execute("tap \"" + name + "\"", Harness.RunFor);
		// The wait is on the label's text, not on the panel's existence, so the helper returns
		// only once the panel shows this exact place.
		Harness.RunUntil(() => Text("Panel Location/locationName") == name);
	}

	[Fact]
	public void HuntButtonStartsTheLocationsHuntInHuntScene()
	{
		MapTests.OpenMap();
		OpenLocation("Juniper Park");

		// This place's hunt section shows two fiends and names the toughest, a level-6 ghoul, by
		// name, level and thumbnail.
		string screen = Commands.Show();
		Assert.Contains("locationType \"Park\"", screen);
		Assert.Contains("locationImage sprite=bld_park", screen);
		Assert.Contains("huntFiendCount \"x 2\"", screen);
		Assert.Contains("huntToughestFiendName \"Ghoul\"", screen);
		Assert.Contains("huntToughestFiendLevel \"Level 6\"", screen);
		Assert.Contains("huntDifficulty \"Medium\"", screen);
		Assert.Contains("huntCostLabel \"2 Energy\"", screen);
		Assert.Contains("huntFiendImage texture=mon_ghoul_thumb.png", screen);
		// Each place here offers either a hunt or a rift: this one shows no riftSection, and the
		// library below shows no huntSection.
		Assert.DoesNotContain("riftSection", screen);

		Tap("huntSection/huntButton");
		// Only the scene name is awaited, and the request list is read right after, so the
		// StartHunt call is already recorded by the time HuntScene is loaded.
		Harness.RunUntil(() => Application.loadedLevelName == "HuntScene");

		// The hunt id goes to the server as the form string "501" and is kept on CurrentHunt as
		// the int 501, so both forms are checked.
		Assert.Equal("501", Requests("Player", "StartHunt")[0].Form["hunt_id"]);
		Assert.Equal(501, PlayerManager.Instance.CurrentHunt.HuntId);
	}

	[Fact]
	public void RiftButtonStartsTheLocationsRiftInRiftsScene()
	{
		MapTests.OpenMap();
		OpenLocation("Old Mill Library");

		string screen = Commands.Show();
		Assert.Contains("locationType \"Library\"", screen);
		Assert.Contains("riftDifficulty \"Easy\"", screen);
		Assert.Contains("riftCostLabel \"3 Energy\"", screen);
		Assert.DoesNotContain("huntSection", screen);

		Tap("riftSection/riftButton");
		Harness.RunUntil(() => Application.loadedLevelName == "RiftsScene");

		// As for the hunt: the rift id is sent as a form string and held as CurrentRift.RiftId.
		Assert.Equal("601", Requests("Player", "StartRift")[0].Form["rift_id"]);
		Assert.Equal(601, PlayerManager.Instance.CurrentRift.RiftId);
	}

	[Fact]
	public void EventButtonAnswersTheActivityAndClosesThePanel()
	{
		MapTests.OpenMap();
		OpenLocation("Ferryman's Tavern");
		// The custom button's title and the type label both come from this place; a tavern is
		// typed "Bar".
		Assert.Equal("Investigate", Text("customButton/customButtonTitle"));
		Assert.Equal("Bar", Text("Panel Location/locationType"));

		Tap("eventSection/customButton");
		// The wait ends once exactly one ActivityResponse has been recorded.
		Harness.RunUntil(() => Requests("Gameplay", "ActivityResponse").Count == 1);

		GameServerRequest request = Requests("Gameplay", "ActivityResponse")[0];
		// The answer carries the board's id and the activity's id; after it the panel is gone from
		// the scene.
		Assert.Equal("9001", request.Form["gameboard_id"]);
		Assert.Equal("403", request.Form["activity_id"]);
		Assert.Null(Commands.Find("Panel Location"));
	}

	[Fact]
	public void EnteringALocationWithAnOnEntryEventAnswersItOnce()
	{
		MapTests.OpenMap();
		OpenLocation("Copperleaf Museum");
		Assert.Equal("Museum", Text("Panel Location/locationType"));
		// No tap is needed: the on-entry event is answered on its own. After the first answer, one
		// more second runs so that a repeated answer would have time to be recorded before Single
		// checks the count.
		Harness.RunUntil(() => Requests("Gameplay", "ActivityResponse").Count > 0);
		Harness.RunFor(1f);

		List<GameServerRequest> answers = Requests("Gameplay", "ActivityResponse");
		Assert.Single(answers);
		Assert.Equal("404", answers[0].Form["activity_id"]);
		// Once answered, the panel shows no event section.
		Assert.Null(Commands.Find("eventSection"));
	}

	[Fact]
	public void EstablishOnALocationWithoutAHavenCreatesOneThereAndOpensItsView()
	{
		MapTests.OpenMap();
		PlayerModel player = PlayerManager.Instance.CurrentPlayer;
		OpenLocation("Juniper Park");
		// A player in a haven is offered no haven at a place without one.
		Assert.Null(Commands.Find("havenSection/havenButton"));
		// Closing the panel and then leaving the player's haven clears player.Haven, which is what
		// lets the haven button appear on the next visit.
		Tap("Panel Location/Close");
		// HavenLeave is called on the manager directly, not through a panel; the wait that follows
		// lasts until its reply has cleared the player's haven.
		LocationManager.Instance.HavenLeave(player.Haven);
		Harness.RunUntil(() => player.Haven == null);

		OpenLocation("Juniper Park");
		// With no haven at the place, the button's sub label reads Establish.
		Assert.Equal("Establish", Text("havenButton/havenSubLabel"));
		Tap("havenSection/havenButton");
		// The tap closes the location panel and opens the haven action panel, which names the
		// place, offers Create and shows a cash fee of 30.
		Harness.RunFor(0.5f);
		Assert.Null(Commands.Find("Panel Location"));
		Assert.Equal("Juniper Park", Text("Panel Haven Action/_havenName"));
		Assert.Equal("Create", Text("actionButton/_actionLabel"));
		Assert.Equal("30", Text("_havenFeesObject/_cashCost"));

		// Create sends EstablishHaven with the place's location id 202, sets the new haven 303 on
		// the player, then sends GetInfo for it, which opens the haven view and closes the action
		// panel.
		Tap("Panel Haven Action/actionButton");
		Harness.RunUntil(() => Text("Panel Haven/havenName") == "Juniper Park");

		Assert.Equal("202", Requests("Location", "EstablishHaven")[0].Form["location_id"]);
		Assert.Equal(303, player.Haven.Id);
		Assert.Equal("303", Requests("Haven", "GetInfo")[0].Form["haven_id"]);
		Assert.Equal("Juniper Park", player.Haven.Location.Name);
		Assert.Null(Commands.Find("Panel Haven Action"));
	}

	[Fact]
	public void HavenButtonManagesTheOwnHavenAndViewsAnother()
	{
		MapTests.OpenMap();
		OpenLocation("Lantern Cafe");
		// The sub label depends on whose haven stands at the place: Manage for the player's own,
		// View for another's.
		Assert.Equal("Manage", Text("havenButton/havenSubLabel"));
		Tap("Panel Location/Close");
		// The second gives the closing panel time to go before the next place is tapped.
		Harness.RunFor(1f);

		OpenLocation("Ferryman's Tavern");
		Assert.Equal("View", Text("havenButton/havenSubLabel"));
		Tap("havenSection/havenButton");
		// Viewing another's haven sends GetInfo with that haven's id, 302, and closes the location
		// panel.
		Harness.RunUntil(() => Text("Panel Haven/havenName") == "Ferryman's Tavern");

		Assert.Equal("302", Requests("Haven", "GetInfo")[0].Form["haven_id"]);
		Assert.Null(Commands.Find("Panel Location"));
	}

	[Fact]
	public void TappingAHunterOpensTheirPopupWithTheCommandsTheirKindAllows()
	{
		MapTests.OpenMap();

		// Hunters on the board are tapped by their names; opening the popup sends OtherPlayerInfo
		// with the tapped hunter's user id.
		Commands.Execute("tap \"Mara Quill\"", Harness.RunFor);
		Harness.RunUntil(() => Text("Panel Player Commands/nameLabel") == "Mara Quill");
		Assert.Equal("Level 5", Text("Panel Player Commands/levelLabel"));
		Assert.Equal("10003", Requests("Player", "OtherPlayerInfo")[0].Form["user_id"]);
		// A duellist of a level that may be fought, outside the player's haven.
		Assert.NotNull(Commands.Find("commandGrid/battleButton"));
		// The commands follow the hunter's relation to the player: battle and haven for a hunter
		// outside the player's haven, heal only for an associate in it.
		Assert.Null(Commands.Find("commandGrid/healButton"));
		Assert.NotNull(Commands.Find("commandGrid/havenButton"));
		Tap("Panel Player Commands/Close");
		Harness.RunFor(1f);

		Commands.Execute("tap \"Ilsa Marr\"", Harness.RunFor);
		Harness.RunUntil(() => Text("Panel Player Commands/nameLabel") == "Ilsa Marr");
		Assert.Equal("Level 6", Text("Panel Player Commands/levelLabel"));
		// An associate in the player's own haven.
		Assert.NotNull(Commands.Find("commandGrid/healButton"));
		Assert.Null(Commands.Find("commandGrid/battleButton"));
		Assert.Null(Commands.Find("commandGrid/havenButton"));
	}

	[Fact]
	public void FactionChangeShowsTheNewFactionsLeaveLabelAndLeavingClearsIt()
	{
		MapTests.OpenMap();
		// The faction panel is reached through the navigation bar's More panel; the player's
		// current faction reads Leave and the others read Join.
		Tap("Panel Navigation Bar/More");
		Tap("Panel More/Faction");
		Harness.RunFor(0.5f);
		Assert.Equal("Leave", Text("knightsTemplarFactionBtn/knightsTemplarFactionLabel"));
		Assert.Equal("Join", Text("umberWulfFactionBtn/umberWulfFactionLabel"));
		Assert.Contains("umberWulfFaction texture=faction_umberwulf", Commands.Show());

		Tap("Panel Faction/umberWulfFactionBtn");
		// A change goes through a confirmation panel; its button sends ChangeFaction with the new
		// faction's code, then the two labels swap and the confirmation panel is gone.
		Tap("changePanel/changeBtn");
		Harness.RunUntil(() => Text("umberWulfFactionBtn/umberWulfFactionLabel") == "Leave");
		Assert.Equal("UMBR", Requests("Player", "ChangeFaction")[0].Form["faction_id"]);
		Assert.Equal("Join", Text("knightsTemplarFactionBtn/knightsTemplarFactionLabel"));
		Assert.Null(Commands.Find("changePanel"));

		Tap("Panel Faction/umberWulfFactionBtn");
		Tap("leavePanel/leaveBtn");
		// Leaving sends the code NONE as a second ChangeFaction; the wait needs both that request
		// and the label's return to Join before the player's Faction is checked.
		Harness.RunUntil(() => Requests("Player", "ChangeFaction").Count == 2 && Text("umberWulfFactionBtn/umberWulfFactionLabel") == "Join");
		Assert.Equal("NONE", Requests("Player", "ChangeFaction")[1].Form["faction_id"]);
		Assert.Equal(FactionType.NONE, PlayerManager.Instance.CurrentPlayer.Faction);
	}
}
