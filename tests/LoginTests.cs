/*
 * Signs in through Harness.SignIn and checks the sign-in requests and the stats shown in
 * MainScene, then how a failing RefreshStats reply is handled. Each failure test sets the server's
 * next RefreshStats reply, calls RefreshStats directly and waits for the popup or scene change
 * that reply leads to: an expired session returns to LoginScene and signs in again, an
 * upgrade-required reply shows its message and then opens its url, and a 503 status shows a
 * maintenance popup.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Harness;

[Collection("Engine")]
public class LoginTests
{
	[Fact]
	public void ReturningPlayerSignsInAndSeesTheirStatsInMainScene()
	{
		Harness.SignIn();

		GameServerRequest authorizeUser = Last("Mobage", "AuthorizeUser");
		Assert.Equal("auth-7f3c2a91", authorizeUser.Form["authorization"]);
		Assert.Equal("verifier-auth-7f3c2a91", authorizeUser.Form["verifier"]);
		Assert.Equal("session-10001", Last("Gameboard", "GetGameboard").Form["token"]);
		List<string> calls = Harness.Calls();
		// The first AuthorizeClient call must be recorded before the first AuthorizeUser call.
		Assert.True(calls.IndexOf("Mobage/AuthorizeClient") < calls.IndexOf("Mobage/AuthorizeUser"));

		string screen = Commands.Show();
		Assert.Contains("levelLabel \"Lvl 5\"", screen);
		// Cash is shown in short form, "2.5K", while health, energy and stamina are shown as
		// current over maximum.
		Assert.Contains("cashLabel \"2.5K\"", screen);
		Assert.Contains("healthLabel \"85/100\"", screen);
		Assert.Contains("energyLabel \"20/25\"", screen);
		Assert.Contains("staminaLabel \"8/10\"", screen);
		// The user id is kept in PlayerPrefs; MapTests sets the same key before loading
		// LoadingScene directly.
		Assert.Equal(10001, PlayerPrefs.GetInt("user_id"));
		Assert.Equal("Rowan Vale", SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Name);
	}

	[Fact]
	public void SessionExpiredReturnsToLoginAndSignsInAgain()
	{
		Harness.SignIn();
		Harness.Server.SetReply("Player", "RefreshStats", 200, "{\"success\": false, \"error_code\": \"session_expired\"}");

		SingletonMonoBehaviour<PlayerManager>.Instance.RefreshStats();
		Harness.RunUntil(() => Application.loadedLevelName == "LoginScene");
		// The session is cleared on the way to LoginScene; the game then signs in by itself, a
		// second AuthorizeUser, and returns to MainScene within the 60-second limit.
		Assert.Null(SingletonMonoBehaviour<SessionManager>.Instance.CurrentSession);

		Harness.RunUntil(() => Application.loadedLevelName == "MainScene" && SingletonMonoBehaviour<SessionManager>.Instance.CurrentSession != null, 60f);
		Assert.Equal(2, Harness.Calls().FindAll(c => c == "Mobage/AuthorizeUser").Count);
	}

	[Fact]
	public void UpgradeRequiredShowsItsMessageThenOpensItsUrlAndGoesToLogin()
	{
		Harness.SignIn();
		Harness.Server.SetReply("Player", "RefreshStats", 200, "{\"success\": false, \"error_code\": \"upgrade_required\", \"url\": \"https:\\/\\/store.example\\/app\", \"messages\": [\"A new version is out.\"]}");

		SingletonMonoBehaviour<PlayerManager>.Instance.RefreshStats();
		Harness.RunUntil(() => Commands.Find("MessagePopup") != null);
		Assert.Contains("messageLabel \"A new version is out.\"", Commands.Show());

		// Dismissing the popup both opens the reply's url, seen in the log, and loads LoginScene.
		Commands.Execute("send MessagePopup OnDismissClick", Harness.RunFor);
		Harness.RunUntil(() => Application.loadedLevelName == "LoginScene");
		Assert.Contains("OpenURL: https://store.example/app", Harness.Log);
	}

	[Fact]
	public void MaintenanceShowsItsPopupThenGoesToLogin()
	{
		Harness.SignIn();
		// A 503 status with an empty body is enough to bring up the maintenance popup.
		Harness.Server.SetReply("Player", "RefreshStats", 503, "");

		SingletonMonoBehaviour<PlayerManager>.Instance.RefreshStats();
		Harness.RunUntil(() => Commands.Find("MessagePopup") != null);
		Assert.Contains("titleLabel \"Maintenance\"", Commands.Show());

		Commands.Execute("send MessagePopup OnDismissClick", Harness.RunFor);
		Harness.RunUntil(() => Application.loadedLevelName == "LoginScene");
	}
}
