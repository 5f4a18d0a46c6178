/*
 * Tests cover another player's popup and the friends screen under More. OpenPopup reaches a hunter
 * through MapTests.OpenMap and waits for the popup's single Friends call and then its friend or
 * remove button, since which one shows depends on that list. OpenFriends queues Friends replies
 * before the screen opens. Sent waits for the nth call of a method and returns its form, so each
 * step checks the call it just caused. Message reads and closes the popup that each popup action
 * ends with.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// Another player's popup (from a hunter on the map or a friend's cell): add and remove friend, haven invite, hire,
/// profile; the friends screen from the More menu: the friends page by page, filters, search and add by code.
/// </summary>
[Collection("Engine")]
public class FriendsTests
{
	/// <summary>A friends page of a list of 12: the first page holds the stand-in's two friends.</summary>
	const string FIRST_PAGE = "{\"success\": true, \"content\": {\"found\": 12, \"matches\": [" +
		"{\"user_id\": 10002, \"name\": \"Ilsa Marr\", \"level\": 6, \"title_id\": \"survivor\", \"haven_id\": 301, \"health\": 60, \"health_max\": 110}," +
		"{\"user_id\": 10004, \"name\": \"Tobias Wren\", \"level\": 4, \"title_id\": \"rift_walker\", \"haven_id\": 0, \"health\": 70, \"health_max\": 90}]}}";

	/// <summary>The last page of that list.</summary>
	const string LAST_PAGE = "{\"success\": true, \"content\": {\"found\": 12, \"matches\": [" +
		"{\"user_id\": 10005, \"name\": \"Pell Dunmore\", \"level\": 3, \"haven_id\": 0, \"health\": 50, \"health_max\": 80}]}}";

	static void Tap(string path)
	{
		Commands.Execute("send \"" + path + "\" OnClick", Harness.RunFor);
	}

	/// <summary>Waits for the nth call of the method (1 = the first) and answers its form.</summary>
	static IReadOnlyDictionary<string, string> Sent(string service, string method, int nth)
	{
		// nth counts from 1: this waits until at least nth calls exist, then reads the one at
		// index nth - 1.
		Harness.RunUntil(() => Requests(service, method).Count >= nth);
		return Requests(service, method)[nth - 1].Form;
	}

	/// <summary>Waits for the message popup, reads its title and text, and dismisses it.</summary>
	static string Message()
	{
		Harness.RunUntil(() => Commands.Find("MessagePopup") != null);
		// Title and text are joined with a colon and a space, which gives strings such as Added
		// Friend: Mara Quill.
		string message = Text("MessagePopup/titleLabel") + ": " + Text("MessagePopup/messageLabel");
		Commands.Execute("send MessagePopup OnDismissClick", Harness.RunFor);
		// Waiting until the popup is gone keeps the next Message call from reading this same
		// popup.
		Harness.RunUntil(() => Commands.Find("MessagePopup") == null);
		return message;
	}

	/// <summary>Taps the hunter on the map and waits for their popup, its friend button decided.</summary>
	static void OpenPopup(string hunter)
	{
		MapTests.OpenMap();
		Commands.Execute("tap \"" + hunter + "\"", Harness.RunFor);
		// In a fresh sign-in, one Friends call means the popup's friends lookup has gone out.
		Harness.RunUntil(() => Text("Panel Player Commands/nameLabel") == hunter && Requests("Player", "Friends").Count == 1);
		// Until the friends reply is handled neither button is in the grid; either one appearing
		// settles the friend state.
		Harness.RunUntil(() => Commands.Find("commandGrid/friendButton") != null || Commands.Find("commandGrid/removeButton") != null);
	}

	/// <summary>Signs in, opens More, then Friends, and waits for the first page; the Friends calls answer the pages
	/// given, in turn, then the stand-in's file.</summary>
	static void OpenFriends(params string[] pages)
	{
		Harness.SignIn();
		foreach (string page in pages)
		{
			// Set before the screen opens, so the first Friends call already gets the first page
			// given.
			Harness.Server.SetReply("Player", "Friends", 200, page);
		}
		Tap("Panel Navigation Bar/More");
		// Half a second lets the More panel come in before Friends is tapped.
		Harness.RunFor(0.5f);
		Tap("Panel More/Friends");
		// Both the first cell and a filled page counter are awaited, then half a second more for
		// the rest of the page.
		Harness.RunUntil(() => Commands.Find("friendsGrid/Friend Cell") != null && Text("pageCounter") != string.Empty);
		Harness.RunFor(0.5f);
	}

	[Fact]
	public void AddFriendInAHuntersPopupSendsTheirIdAndTurnsToRemoveWhichSendsRemoveFriend()
	{
		OpenPopup("Mara Quill");
		Assert.Equal("Level 5", Text("Panel Player Commands/levelLabel"));
		Assert.Equal("Duelist", Text("Panel Player Commands/titleLabel"));
		// Mara has no haven, so her haven label is empty.
		Assert.Equal(string.Empty, Text("Panel Player Commands/havenLabel"));
		// Not on the friends page.
		Assert.Null(Commands.Find("commandGrid/removeButton"));

		Tap("commandGrid/friendButton");
		// AddFriend sends the hunter's user_id as friend_code.
		Assert.Equal("10003", Sent("Player", "AddFriend", 1)["friend_code"]);
		Assert.Equal("Added Friend: Mara Quill", Message());
		// After adding, the friend button gives way to remove, and it comes back after removing.
		Assert.Null(Commands.Find("commandGrid/friendButton"));

		Tap("commandGrid/removeButton");
		Assert.Equal("10003", Sent("Player", "RemoveFriend", 1)["friend_code"]);
		Assert.Equal("Removed Friend: Mara Quill", Message());
		Assert.NotNull(Commands.Find("commandGrid/friendButton"));
		Assert.Null(Commands.Find("commandGrid/removeButton"));
	}

	[Fact]
	public void AFriendOnTheFriendsPageGetsRemoveFriendAndTheirHaven()
	{
		OpenPopup("Ilsa Marr");

		// Ilsa's haven, 301 in the friends list, is shown by its name.
		Assert.Equal("Lantern Cafe", Text("Panel Player Commands/havenLabel"));
		Assert.Equal("Survivor", Text("Panel Player Commands/titleLabel"));
		Assert.NotNull(Commands.Find("commandGrid/removeButton"));
		Assert.Null(Commands.Find("commandGrid/friendButton"));
	}

	[Fact]
	public void HavenInviteSendsTheTargetToHavenInvite()
	{
		OpenPopup("Mara Quill");

		Tap("commandGrid/havenButton");
		// The invite names Mara by her user_id as target_id.
		Assert.Equal("10003", Sent("Haven", "Invite", 1)["target_id"]);
		Assert.Equal("Invited Friend to Haven: Mara Quill", Message());
	}

	[Fact]
	public void HireSendsHireAllyOnlyOnceConfirmedAndTheCashComesBack()
	{
		OpenPopup("Mara Quill");
		// The hire cost shows on the button before any tap.
		Assert.Equal("$140", Text("commandGrid/hireButton/hireCost"));

		Tap("commandGrid/hireButton");
		Harness.RunUntil(() => Commands.Find("ConfirmPopup") != null);
		Assert.Equal("Hire this hunter as your ally?", Text("ConfirmPopup/messageLabel"));
		// Dismissing the confirm sends nothing, as a second of frames then shows.
		Commands.Execute("send ConfirmPopup OnDismissClick", Harness.RunFor);
		Harness.RunFor(1f);
		Assert.Empty(Requests("Player", "HireAlly"));

		Tap("commandGrid/hireButton");
		Harness.RunUntil(() => Commands.Find("ConfirmPopup") != null);
		Commands.Execute("send ConfirmPopup OnConfirmClick", Harness.RunFor);
		Assert.Equal("10003", Sent("Player", "HireAlly", 1)["ally_id"]);
		Assert.Equal("Hired Ally: Mara Quill", Message());
		// Cash is read from the current player model after the reply.
		Assert.Equal(2360, SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Cash);
	}

	[Fact]
	public void ProfileOpensThatPlayersProfileInsteadOfThePopup()
	{
		OpenPopup("Ilsa Marr");

		Tap("commandGrid/profileButton");
		Harness.RunUntil(() => Text("Panel Profile/nameLbl") == "Ilsa Marr");
		// Index 1 because the popup's own OtherPlayerInfo was the first call and the profile's is
		// the second.
		Assert.Equal("10002", Requests("Player", "OtherPlayerInfo")[1].Form["user_id"]);
		// The popup closes once the profile is open.
		Harness.RunUntil(() => Commands.Find("Panel Player Commands") == null);
	}

	[Fact]
	public void TheFriendsScreenListsTheFriendsAndTheOwnCodeAndAFriendsArrowOpensTheirPopup()
	{
		OpenFriends();

		// With no pages queued, the default Friends reply has two friends on one page.
		Assert.Equal("2 Friends", Text("numFriends"));
		Assert.Equal("10001", Text("yourFriendCode"));
		Assert.Equal("Page 1 / 1", Text("pageCounter"));
		// The top label carries the level in brackets followed by a space.
		Assert.Equal("Ilsa Marr [6] ", Text("Friend Cell/topLabel"));
		Assert.Equal("Lantern Cafe", Text("Friend Cell/middleLabel"));
		Assert.Equal("Health: [ff2f2f]60/110", Text("Friend Cell/bottomLabel"));
		Assert.Equal("Tobias Wren [4] ", Text("topLabel#2"));
		Assert.Equal("Rift Walker", Text("titleLabel#2"));
		// The first page is asked for with an empty filter, from index 0, 10 at a time.
		IReadOnlyDictionary<string, string> form = Sent("Player", "Friends", 1);
		Assert.Equal(string.Empty, form["filter"]);
		Assert.Equal("0", form["index"]);
		Assert.Equal("10", form["count"]);

		// arrow#2 is the second cell's arrow, which is Tobias's.
		Tap("arrow#2");
		Harness.RunUntil(() => Text("Panel Player Commands/nameLabel") == "Tobias Wren" && Commands.Find("commandGrid/removeButton") != null);
		Assert.Equal("Level 4", Text("Panel Player Commands/levelLabel"));
		// Tobias has no haven, the player has one: the invite is offered; no duel from a list.
		Assert.NotNull(Commands.Find("commandGrid/havenButton"));
		Assert.Null(Commands.Find("commandGrid/battleButton"));
	}

	[Fact]
	public void TheFriendsPagesGoTenAtATimeAndAFilterOrSearchStartsAgainAtPageOne()
	{
		OpenFriends(FIRST_PAGE, LAST_PAGE, FIRST_PAGE, LAST_PAGE, FIRST_PAGE);
		// 12 found at 10 a page makes two pages.
		Assert.Equal("Page 1 / 2", Text("pageCounter"));
		Assert.Equal("12 Friends", Text("numFriends"));

		Tap("pageNextBtn");
		// Next asks from index 10, the start of the second page.
		Assert.Equal("10", Sent("Player", "Friends", 2)["index"]);
		Harness.RunUntil(() => Text("pageCounter") == "Page 2 / 2");
		Assert.Equal("Pell Dunmore [3] ", Text("Friend Cell/topLabel"));
		// The last page holds a single friend, so there is no second cell.
		Assert.Null(Commands.Find("Friend Cell#2"));
		// There is no page after the last.
		Tap("pageNextBtn");
		Harness.RunFor(1f);
		// Next on the last page sends nothing: still two calls.
		Assert.Equal(2, Requests("Player", "Friends").Count);

		Tap("filters/Online/filterOnlineBtn");
		// The online filter starts again at index 0 and gets the third queued reply, FIRST_PAGE.
		IReadOnlyDictionary<string, string> online = Sent("Player", "Friends", 3);
		Assert.Equal("online", online["filter"]);
		Assert.Equal("0", online["index"]);
		Harness.RunUntil(() => Text("pageCounter") == "Page 1 / 2");

		Tap("pageLastBtn");
		// Last jumps straight to index 10, page 2 of 2.
		Assert.Equal("10", Sent("Player", "Friends", 4)["index"]);
		Harness.RunUntil(() => Text("pageCounter") == "Page 2 / 2");
		Commands.Execute("type searchInput Ilsa", Harness.RunFor);
		Tap("searchBtn");
		// The search keeps the online filter, sends its text as like and starts again at index 0.
		IReadOnlyDictionary<string, string> search = Sent("Player", "Friends", 5);
		Assert.Equal("Ilsa", search["like"]);
		Assert.Equal("online", search["filter"]);
		Assert.Equal("0", search["index"]);
		Harness.RunUntil(() => Text("pageCounter") == "Page 1 / 2" && Text("Friend Cell/topLabel") == "Ilsa Marr [6] ");
	}

	[Fact]
	public void ACodeTypedAndAddedSendsAddFriendAndReloadsTheFirstPageButAnEmptyCodeIsRefused()
	{
		OpenFriends(FIRST_PAGE, LAST_PAGE, FIRST_PAGE);
		Tap("pageNextBtn");
		Harness.RunUntil(() => Text("pageCounter") == "Page 2 / 2");

		// With the code input empty, Add sends nothing.
		Tap("addFriendBtn");
		Harness.RunFor(1f);
		Assert.Empty(Requests("Player", "AddFriend"));

		Commands.Execute("type friendCodeInput 10003", Harness.RunFor);
		Tap("addFriendBtn");
		Assert.Equal("10003", Sent("Player", "AddFriend", 1)["friend_code"]);
		Assert.Equal("Added Friend: Mara Quill", Message());
		// After the add, the code input is cleared and the list reloads from index 0 in the third
		// Friends call.
		Assert.Equal(string.Empty, Harness.Find<UIInput>("friendCodeInput").text);
		Assert.Equal("0", Sent("Player", "Friends", 3)["index"]);
		Harness.RunUntil(() => Text("pageCounter") == "Page 1 / 2" && Text("Friend Cell/topLabel") == "Ilsa Marr [6] ");
	}
}
