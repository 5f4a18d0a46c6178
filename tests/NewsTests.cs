using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// The news tab (DDNewsRoot): the stand-in's Player/GetMessages listed one cell per message, the cell chosen by the
/// message type, and each kind of item's action: revenge to the battle, a haven invite's join, a player's name to
/// the player's popup, a banner to the market or the bank (or a sale), an announcement's page, the community button.
/// </summary>
[Collection("Engine")]
public class NewsTests
{
	const string EPOCH = "\"success\": true, \"system_epoch\": \"2026-01-01 00:00:00\"";

	static void Tap(string name)
	{
		Commands.Execute("send \"" + name + "\" OnClick", Harness.RunFor);
	}

	static Transform Grid()
	{
		return Commands.Find("Panel News/newsScrollPanel/ScrollGrid").transform;
	}

	/// <summary>Signs in (the news opens by itself) and waits for the feed's cells.</summary>
	static void OpenNews()
	{
		Harness.SignIn();
		Harness.RunUntil(() => Commands.Find("ScrollGrid/N012") != null);
		Harness.Frames(2);
	}

	/// <summary>The form values of each call of the service's method that reached the stand-in, in order.</summary>
	static List<IReadOnlyDictionary<string, string>> Sent(string service, string method)
	{
		List<IReadOnlyDictionary<string, string>> forms = new List<IReadOnlyDictionary<string, string>>();
		foreach (GameServerRequest request in Harness.Server.Requests)
		{
			if (request.Service == service && request.Method == method)
			{
				forms.Add(request.Form);
			}
		}
		return forms;
	}

	/// <summary>A feed of the given messages ("key": {...}) answered to the next Player/GetMessages.</summary>
	static void NextFeed(string messages)
	{
		Harness.Server.SetReply("Player", "GetMessages", 200, "{" + EPOCH + ", \"content\": {" + messages + "}}");
	}

	/// <summary>Leaves the news for the map and opens it again, which fetches the feed again.</summary>
	static void ReopenNews()
	{
		Tap("Panel Navigation Bar/Map");
		Harness.RunFor(0.5f);
		Tap("Panel Navigation Bar/News");
		Harness.RunFor(1f);
	}

	[Fact]
	public void NewsListsEachMessageInItsTypesCell()
	{
		OpenNews();
		Assert.Single(Sent("Player", "GetMessages"));
		Type[] cells =
		{
			typeof(DDNewsCellEvent), typeof(DDNewsCellPrivateChat), typeof(DDNewsCellAnnouncement), typeof(DDNewsCellGeneral),
			typeof(DDNewsCellGeneral), typeof(DDNewsCellDuelLoss), typeof(DDNewsCellDuelLoss), typeof(DDNewsCellDuelWon),
			typeof(DDNewsCellHiring), typeof(DDNewsCellInvite), typeof(DDNewsCellFriend), typeof(DDNewsCellHealing)
		};
		Assert.Equal(cells.Length, Grid().childCount);
		for (int i = 0; i < cells.Length; i++)
		{
			GameObject cell = Commands.Find("ScrollGrid/N" + (i + 1).ToString("000"));
			Assert.IsType(cells[i], cell.GetComponent<DDNewsCell>());
		}
		// The table stacks the cells top-down in the feed's order.
		Assert.True(Commands.Find("ScrollGrid/N002").transform.localPosition.y > Commands.Find("ScrollGrid/N003").transform.localPosition.y);

		Assert.Equal("12-31   11:50:00", Text("N002/_timestamp"));
		Assert.Equal("Ilsa Marr: Meet me at the library after dark.", Text("N002/_message"));
		Assert.Equal("Mara Quill attacked you and won 85 cash and 4 aethyr. Take your revenge!", Text("N006/_message"));
		Assert.Equal("[45F8FF]Ilsa Marr[FFFFFF] healed you for [45F8FF]15[FFFFFF] Health. Add them as a Friend to Heal them back!", Text("N012/_message"));
		Assert.NotNull(Commands.Find("N006/revengeButton"));
		Assert.Null(Commands.Find("N007/revengeButton"));
		UITexture banner = Harness.Find<UITexture>("N001/_mainImage");
		Harness.RunUntil(() => banner.mainTexture != null && banner.mainTexture.name == "banner_winter_sale.png");
	}

	[Fact]
	public void NewsOpenedAgainShowsOnlyTheNewFeedAndAnUnknownTypeGetsTheGeneralCell()
	{
		OpenNews();
		NextFeed("\"7\": {\"release_at\": \"2026-01-01 09:15:00\", \"message_type_id\": \"haven_upgraded\", \"text\": \"Your haven's armory was upgraded.\"}");
		ReopenNews();

		Assert.Equal(2, Sent("Player", "GetMessages").Count);
		Assert.Equal(1, Grid().childCount);
		Assert.IsType<DDNewsCellGeneral>(Harness.Find<DDNewsCell>("ScrollGrid/N007"));
		Assert.Equal("01-01   09:15:00", Text("N007/_timestamp"));
		Assert.Equal("Your haven's armory was upgraded.", Text("N007/_message"));
		Assert.Contains("Unhandled news item, ID = haven_upgraded", Harness.Log);
	}

	[Fact]
	public void RevengeLoadsTheBattleAgainstTheAttacker()
	{
		OpenNews();
		Tap("N006/revengeButton");
		Harness.RunUntil(() => Application.loadedLevelName == "BattleScene" && !SingletonMonoBehaviour<SceneManager>.Instance.IsLoadingLevel);

		Assert.Equal("10003", Sent("Duel", "EvaluateOpponent")[0]["opponent_id"]);
		Assert.Equal(10003, PlayerManager.Instance.CurrentBattle.Opponent.Id);
		Assert.Equal("Mara Quill", PlayerManager.Instance.CurrentBattle.Opponent.Name);
	}

	[Fact]
	public void HavenInviteOpensTheHavenAndItsJoinSendsJoinHavenForIt()
	{
		OpenNews();
		// The invited player has no haven (as any reply's "player" would say), and haven 302's members are others.
		PlayerManager.Instance.SerializePlayer(new WebServiceResponseModel("{\"user_id\": 10001, \"haven_id\": 0}"), DateTime.MinValue, true);
		Harness.Server.SetReply("Haven", "ListMembers", 200, "{" + EPOCH + ", \"content\": {\"matches\": []}}");

		Tap("N010/joinButton");
		Harness.RunUntil(() => Showing("Panel Haven"));
		Harness.RunFor(0.5f);
		Assert.Equal("302", Sent("Haven", "GetInfo")[0]["haven_id"]);
		Assert.Equal("Ferryman's Tavern", Text("Panel Haven/havenName"));
		Assert.Equal("Join\nHaven", Text("Panel Haven/leaveButton/Label"));

		Tap("Panel Haven/leaveButton");
		Harness.RunUntil(() => Showing("Panel Haven Action"));
		Tap("Panel Haven Action/actionButton");
		Harness.RunUntil(() => Sent("Player", "JoinHaven").Count == 1);
		Assert.Equal("302", Sent("Player", "JoinHaven")[0]["haven_id"]);
		Harness.RunUntil(() => PlayerManager.Instance.CurrentPlayer.Haven != null);
		Assert.Equal(302, PlayerManager.Instance.CurrentPlayer.Haven.Id);
	}

	[Fact]
	public void FriendAndHealerNamesOpenThatPlayersPopup()
	{
		OpenNews();
		// The cell asks for the player's info, and the popup it opens asks again for its own labels.
		Tap("N011/playerButton");
		Harness.RunUntil(() => Sent("Player", "OtherPlayerInfo").Count == 2 && Showing("Panel Player Commands"));
		Assert.Equal("10004", Sent("Player", "OtherPlayerInfo")[0]["user_id"]);
		// A player the map never showed: all the popup shows comes from his OtherPlayerInfo.
		Harness.RunUntil(() => Text("Panel Player Commands/nameLabel") == "Tobias Wren");
		Assert.Equal("Level 4", Text("Panel Player Commands/levelLabel"));
		Assert.Equal("Rift Walker", Text("Panel Player Commands/titleLabel"));
		Assert.Equal("Health: [ff2f2f]70/90", Text("Panel Player Commands/healthLabel"));
		Assert.Equal("$120", Text("hireButton/hireCost"));

		Tap("Panel Player Commands/Close");
		Harness.RunUntil(() => Commands.Find("Panel Player Commands") == null);
		Tap("N012/playerButton");
		Harness.RunUntil(() => Sent("Player", "OtherPlayerInfo").Count == 4 && Showing("Panel Player Commands"));
		Assert.Equal("10002", Sent("Player", "OtherPlayerInfo")[2]["user_id"]);
	}

	[Fact]
	public void BannerOpensTheBankOverTheMarket()
	{
		OpenNews();
		Tap("N001");
		Harness.RunUntil(() => Showing("Panel Bank"));
		Assert.True(Showing("Panel Market"));
		Assert.False(Showing("Panel News"));
	}

	[Fact]
	public void MarketBannerOpensTheMarketAndSaleBannerBuysItsPackage()
	{
		OpenNews();
		NextFeed("\"1\": {\"release_at\": \"2026-01-01 00:00:00\", \"message_type_id\": \"banner\", \"text\": \"New stock\", \"details\": {\"banner_img\": \"banner_winter_sale.png\", \"panel\": \"market\"}}, "
			+ "\"2\": {\"release_at\": \"2026-01-01 00:00:00\", \"message_type_id\": \"banner\", \"text\": \"Sale\", \"details\": {\"banner_img\": \"banner_winter_sale.png\", \"panel\": \"sale\", \"package\": \"credits_small\"}}");
		ReopenNews();

		Tap("N002");
		Harness.RunUntil(() => Commands.Find("MessagePopup") != null);
		Assert.Contains("Mobage: purchase of 1 x credits_small not paid", Harness.Log);
		Assert.False(Showing("Panel Market"));

		Commands.Execute("send MessagePopup OnDismissClick", Harness.RunFor);
		Tap("N001");
		Harness.RunUntil(() => Showing("Panel Market"));
		Harness.RunFor(0.5f);
		Assert.False(Showing("Panel Bank"));
	}

	[Fact]
	public void AnnouncementOpensItsPageInTheWebView()
	{
		OpenNews();
		Tap("N003/linkButton");
		Harness.RunUntil(() => Showing("Web View Panel"));

		GameObject page = Harness.Find<DDWebViewRoot>("Web View Panel")._thisWebView;
		WebViewObject view = page.GetComponent<WebViewObject>();
		Assert.Equal("https://app.game.example/content/guide.html", view.Url);
		Assert.True(view.Visible);
		Assert.Equal(Commands.Find("Web View Panel").transform, page.transform.parent);
	}

	[Fact]
	public void CommunityButtonShowsTheMobageCommunity()
	{
		OpenNews();
		int shown = Mobage.SocialService.CommunityUIShownCount;
		Tap("Panel News/mobageButton");
		Assert.Equal(shown + 1, Mobage.SocialService.CommunityUIShownCount);
	}
}
