using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// Havens from the More menu's haven button: the search (nearby and by name), a haven's view (members page by page,
/// upgrades), join, leave, and cash given to an upgrade.
/// </summary>
[Collection("Engine")]
public class HavensTests
{
	/// <summary>Haven/GetInfo of a haven of 12 members: two pages of members.</summary>
	const string TWELVE_MEMBERS = "{\"success\": true, \"content\": {\"haven_id\": \"{haven_id}\", \"level\": 3, \"member_count\": 12, " +
		"\"fee_aethyr\": 30, \"fee_cash\": 120, \"equipment\": [{\"equipment_id\": \"armory\", \"level\": 2, \"progress\": 310}]}}";

	static void Tap(string path)
	{
		// A class member hides the Tap brought in by the using static; both send the same OnClick
		// command, with frames run by Harness.RunFor.
		Commands.Execute("send \"" + path + "\" OnClick", Harness.RunFor);
	}

	/// <summary>Waits for the nth call of the method (1 = the first) and answers its form.</summary>
	static IReadOnlyDictionary<string, string> Sent(string service, string method, int nth)
	{
		// nth counts from 1, so the second call is read at index 1; when fewer calls ever arrive,
		// RunUntil throws after its 30 game seconds.
		Harness.RunUntil(() => Requests(service, method).Count >= nth);
		// Requests is read again after the wait because the list it returns is a snapshot, not a
		// live view.
		return Requests(service, method)[nth - 1].Form;
	}

	/// <summary>Signs in and opens the haven search from the More menu, waiting for the nearby havens.</summary>
	static void OpenSearch()
	{
		Harness.SignIn();
		Tap("Panel Navigation Bar/More");
		Tap("Panel More/havenButton");
		// A Haven Cell appears only once the FindNearby reply has filled the search, so the tests'
		// first reads find cells.
		Harness.RunUntil(() => Commands.Find("Haven Cell") != null);
	}

	/// <summary>Opens the player's own haven from the search's manage button.</summary>
	static void OpenOwnHaven()
	{
		OpenSearch();
		Tap("Panel Haven Search/manageButton");
		// Both are awaited: the panel on screen and a Member Cell from the ListMembers reply, so
		// the member labels can be read at once.
		Harness.RunUntil(() => Showing("Panel Haven") && Commands.Find("Member Cell") != null);
	}

	/// <summary>The player leaves the haven as a LeaveHaven reply says, before any haven screen is opened.</summary>
	static void LeaveWithoutScreens()
	{
		// Called straight on LocationManager, not through a screen, so the search stays open while
		// the player loses the haven; the wait ends when Haven is null.
		LocationManager.Instance.HavenLeave(PlayerManager.Instance.CurrentPlayer.Haven);
		Harness.RunUntil(() => PlayerManager.Instance.CurrentPlayer.Haven == null);
	}

	[Fact]
	public void SearchListsTheHavensNearTheDeviceAndThoseMatchingATypedName()
	{
		OpenSearch();

		// The first FindNearby was made by OpenSearch; its coordinates are those that SignIn puts
		// in GAME_LOCATION, and the name is empty for a nearby search.
		IReadOnlyDictionary<string, string> nearby = Sent("Haven", "FindNearby", 1);
		Assert.Equal("45.52", nearby["latitude"]);
		Assert.Equal("-122.68", nearby["longitude"]);
		Assert.Equal("", nearby["name"]);
		Assert.Equal("Lantern Cafe", Text("Haven Cell/nameLabel"));
		Assert.Equal("2", Text("Haven Cell/membersLabel"));
		Assert.Equal("Ferryman's Tavern", Text("Haven Cell/nameLabel#2"));
		Assert.Equal("1", Text("Haven Cell/membersLabel#2"));
		// The player has a haven to manage.
		Assert.NotNull(Commands.Find("Panel Haven Search/manageButton"));

		// Set before the typed search, so the second FindNearby gets this reply with haven 302
		// alone, and no second cell is left.
		Harness.Server.SetReply("Haven", "FindNearby", 200, "{\"success\": true, \"content\": {\"302\": {\"haven_id\": 302, " +
			"\"member_count\": 1, \"location_id\": 204, \"name\": \"Ferryman's Tavern\"}}}");
		Commands.Execute("type \"Panel Haven Search/searchInput\" Ferry", Harness.RunFor);
		Tap("Panel Haven Search/searchButton");
		Harness.RunUntil(() => Text("Haven Cell/nameLabel") == "Ferryman's Tavern");

		// The typed text reaches the form's name field: "Ferry" as typed, not the full haven name.
		Assert.Equal("Ferry", Sent("Haven", "FindNearby", 2)["name"]);
		Assert.Null(Commands.Find("Haven Cell#2"));
	}

	[Fact]
	public void OpeningAHavenShowsItsMembersAndUpgradesAndTheNextPageAsksForTheNextIndex()
	{
		OpenSearch();
		// Set before the tap, so the GetInfo for haven 302 answers with twelve members.
		Harness.Server.SetReply("Haven", "GetInfo", 200, TWELVE_MEMBERS);
		Tap("Haven Cell#2");
		Harness.RunUntil(() => Showing("Panel Haven") && Commands.Find("Member Cell") != null);

		Assert.Equal("302", Sent("Haven", "GetInfo", 1)["haven_id"]);
		IReadOnlyDictionary<string, string> first = Sent("Haven", "ListMembers", 1);
		Assert.Equal("302", first["haven_id"]);
		// The first page starts at index 0 with count 10; 12 members at 10 a page make two pages,
		// so the next page asks for index 10.
		Assert.Equal("0", first["index"]);
		Assert.Equal("10", first["count"]);
		Assert.Equal("Ferryman's Tavern", Text("Panel Haven/havenName"));
		Assert.Equal("12", Text("Panel Haven/_membersCount"));
		Assert.Equal("Page 1 / 2", Text("Panel Haven/pageCounter"));
		Assert.Equal("Rowan Vale [5] ", Text("Member Cell/nameLabel"));
		Assert.Equal("Ilsa Marr [6] ", Text("Member Cell/nameLabel#2"));
		Assert.Equal("member", Text("Member Cell/roleLabel#2"));
		// Another haven than the player's: neither join nor leave.
		Assert.Null(Commands.Find("Panel Haven/leaveButton"));

		Tap("Panel Haven/upgradesTab");
		// The upgrades tab removes the members grid rather than hiding it, so Find gives null.
		Assert.Null(Commands.Find("membersGrid"));
		Assert.Equal("Level 2", Text("Upgrade Cell/levelLabel"));
		Assert.Equal("+10% hunt attack", Text("Upgrade Cell/bonusLabel"));
		Assert.Equal("10/300", Text("Upgrade Cell/progressLabel"));
		Assert.Equal("Level 0", Text("Upgrade Cell/levelLabel#2"));
		Assert.Null(Commands.Find("Upgrade Cell/upgradeButton"));

		Tap("Panel Haven/membersTab");
		Tap("Panel Haven/pageNextBtn");
		IReadOnlyDictionary<string, string> second = Sent("Haven", "ListMembers", 2);
		Assert.Equal("302", second["haven_id"]);
		Assert.Equal("10", second["index"]);
		Assert.Equal("10", second["count"]);
		Harness.RunUntil(() => Text("Panel Haven/pageCounter") == "Page 2 / 2");
		// The last page has no next one.
		Tap("Panel Haven/pageNextBtn");
		// Half a second lets any stray ListMembers call arrive; the count staying at 2 shows the
		// last page sends none.
		Harness.RunFor(0.5f);
		Assert.Equal(2, Requests("Haven", "ListMembers").Count);
	}

	[Fact]
	public void AnUpgradeAtItsHighestLevelShowsItsLastStepFilled()
	{
		OpenSearch();
		// The replaced text must match TWELVE_MEMBERS exactly, or Replace leaves the reply
		// unchanged and the test reads the level-2 armory.
		Harness.Server.SetReply("Haven", "GetInfo", 200, TWELVE_MEMBERS.Replace("\"level\": 2, \"progress\": 310", "\"level\": 3, \"progress\": 600"));
		Tap("Haven Cell#2");
		Harness.RunUntil(() => Showing("Panel Haven") && Commands.Find("Member Cell") != null);

		Tap("Panel Haven/upgradesTab");
		Assert.Equal("Level 3", Text("Upgrade Cell/levelLabel"));
		Assert.Equal("300/300", Text("Upgrade Cell/progressLabel"));
		Assert.Equal("Level 0", Text("Upgrade Cell/levelLabel#2"));
		Assert.Equal("3 / 3", Text("Panel Haven/_upgradesCount"));
	}

	[Fact]
	public void JoinSendsJoinHavenForThatHavenAndMakesItThePlayersHaven()
	{
		OpenSearch();
		// The player leaves first, since the haven button offers Join only to a player with no
		// haven.
		LeaveWithoutScreens();
		Tap("Panel Haven Search/nearbyButton");
		// The nearby button makes the second FindNearby; the first was OpenSearch's.
		Harness.RunUntil(() => Requests("Haven", "FindNearby").Count == 2);
		Tap("Haven Cell#2");
		// The button's label is awaited rather than the panel alone, as it shows Join only once
		// the haven's info is in.
		Harness.RunUntil(() => Showing("Panel Haven") && Text("Panel Haven/leaveButton/Label") == "Join\nHaven");

		Tap("Panel Haven/leaveButton");
		Harness.RunUntil(() => Showing("Panel Haven Action"));
		Assert.Equal("Join", Text("Panel Haven Action/actionButton/_actionLabel"));
		Assert.Equal("Ferryman's Tavern", Text("Panel Haven Action/_havenName"));
		// Haven 302's own figures: one member, a fee of 120 cash.
		Assert.Equal("Members: 1", Text("Panel Haven Action/_memberCount"));
		Assert.Equal("120", Text("_havenFeesObject/_cashCost"));
		Tap("Panel Haven Action/actionButton");

		Assert.Equal("302", Sent("Player", "JoinHaven", 1)["haven_id"]);
		// A second GetInfo is awaited: the test waits for haven 302's info to be asked for again
		// after the join before reading the panel.
		Harness.RunUntil(() => Commands.Find("Panel Haven Action") == null && Requests("Haven", "GetInfo").Count == 2);
		Assert.Equal(302, PlayerManager.Instance.CurrentPlayer.Haven.Id);
		Assert.Equal("Ferryman's Tavern", Text("Panel Haven/havenName"));
		Assert.Equal("Leave\nHaven", Text("Panel Haven/leaveButton/Label"));

		// The haven joined is now the player's: its button resigns from it.
		Tap("Panel Haven/leaveButton");
		Harness.RunUntil(() => Showing("Panel Haven Action"));
		Assert.Equal("Resign", Text("Panel Haven Action/actionButton/_actionLabel"));
	}

	[Fact]
	public void LeaveSendsLeaveHavenAndClosesTheHaven()
	{
		OpenOwnHaven();
		Assert.Equal("Lantern Cafe", Text("Panel Haven/havenName"));
		Assert.Equal("Leave\nHaven", Text("Panel Haven/leaveButton/Label"));

		Tap("Panel Haven/leaveButton");
		Harness.RunUntil(() => Showing("Panel Haven Action"));
		Assert.Equal("Resign", Text("Panel Haven Action/actionButton/_actionLabel"));
		Assert.Equal("Members: 2", Text("Panel Haven Action/_memberCount"));
		Assert.NotNull(Commands.Find("_memberGrid/Member Icon#2"));
		Tap("Panel Haven Action/actionButton");

		Assert.Equal("301", Sent("Player", "LeaveHaven", 1)["haven_id"]);
		Harness.RunUntil(() => Commands.Find("Panel Haven") == null && Commands.Find("Panel Haven Action") == null);
		Assert.Null(PlayerManager.Instance.CurrentPlayer.Haven);
	}

	[Fact]
	public void ImproveSendsTheContributionForThatUpgradeAndShowsTheNewProgress()
	{
		OpenOwnHaven();
		Tap("Panel Haven/upgradesTab");
		Assert.Equal("20/200", Text("Upgrade Cell/progressLabel"));

		Tap("Upgrade Cell/upgradeButton");
		Harness.RunUntil(() => Showing("Panel Haven Upgrade"));
		Assert.Equal("Upgrade Armory", Text("Panel Haven Upgrade/_upgradeName"));
		Assert.Equal("Level 1", Text("Panel Haven Upgrade/_level"));
		Assert.Equal("+10% hunt attack", Text("Panel Haven Upgrade/_bonusEffect"));
		Assert.Equal("20/200", Text("Panel Haven Upgrade/_progress"));
		Assert.Equal("2500", Text("Panel Haven Upgrade/_maxCash"));
		// The suggestion is what the next level still needs.
		Assert.Equal("180", Harness.Find<UIInput>("Panel Haven Upgrade/_donation").text);

		// 100 is typed over the suggested 180, so the contribution sent is 100; the test then
		// expects progress 20 to become 120 and cash 2500 to become 2400.
		Commands.Execute("type \"Panel Haven Upgrade/_donation\" 100", Harness.RunFor);
		Tap("Panel Haven Upgrade/upgradeButton");

		IReadOnlyDictionary<string, string> improve = Sent("Haven", "Improve", 1);
		Assert.Equal("armory", improve["equipment_id"]);
		Assert.Equal("100", improve["contribution"]);
		Harness.RunUntil(() => Commands.Find("Panel Haven Upgrade") == null);
		Assert.Equal("120/200", Text("Upgrade Cell/progressLabel"));
		Assert.Equal(2400, PlayerManager.Instance.CurrentPlayer.Cash);
	}

	[Fact]
	public void AContributionIsCutToThePlayersCashThenToWhatTheLevelStillNeeds()
	{
		OpenOwnHaven();
		Tap("Panel Haven/upgradesTab");

		// The watchtower's next level needs 2960 more, above the player's 2500.
		Tap("Upgrade Cell/upgradeButton#2");
		Harness.RunUntil(() => Showing("Panel Haven Upgrade"));
		Assert.Equal("40/3K", Text("Panel Haven Upgrade/_progress"));
		// The typed 9999 is first cut to the player's cash, 2500, which is below the 2960 that
		// 40/3K still needs.
		Commands.Execute("type \"Panel Haven Upgrade/_donation\" 9999", Harness.RunFor);
		Tap("Panel Haven Upgrade/upgradeButton");
		IReadOnlyDictionary<string, string> watchtower = Sent("Haven", "Improve", 1);
		Assert.Equal("watchtower", watchtower["equipment_id"]);
		Assert.Equal("2500", watchtower["contribution"]);
		Harness.RunUntil(() => Commands.Find("Panel Haven Upgrade") == null);

		// After the first reply the armory's next level needs 80 more, below the cash.
		Tap("Upgrade Cell/upgradeButton");
		Harness.RunUntil(() => Showing("Panel Haven Upgrade"));
		// The same 9999 is now cut to the armory's 80 still needed after the first reply, which
		// lies below the cash limit.
		Commands.Execute("type \"Panel Haven Upgrade/_donation\" 9999", Harness.RunFor);
		Tap("Panel Haven Upgrade/upgradeButton");
		Assert.Equal("80", Sent("Haven", "Improve", 2)["contribution"]);
	}
}
