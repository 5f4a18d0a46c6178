/*
 * Integration tests run the engine harness against a scripted server, and each test first signs in
 * a returning player until a session exists and game data is ready. One test registers handlers
 * for two methods and checks that a call reaches only its own handler. The other gives a reply a
 * newer system epoch and checks that tables are fetched, applied and cached.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs tests in one collection serially, which keeps them off the shared singletons and
/// PlayerPrefs at the same time.
/// </summary>
[Collection("Engine")]
public class WebServiceTests
{
	/// <summary>A returning player's start, up to the session.</summary>
	static void SignIn()
	{
		Harness.Start(server: true);
		PlayerPrefs.SetInt("user_id", 10001);
		Engine.LoadSceneNow("LoadingScene", false);
		Harness.RunUntil(() => SingletonMonoBehaviour<SessionManager>.Instance.CurrentSession != null && SingletonMonoBehaviour<GameDataManager>.Instance.GameDataReady);
	}

	[Fact]
	public void ReplyGoesToTheHandlersOfItsRequestOnly()
	{
		SignIn();
		List<string> got = new List<string>();
		WebServiceManager service = SingletonMonoBehaviour<WebServiceManager>.Instance;
		service.AddResponseHandler((success, response, timestamp) => got.Add("friends " + success + " " + response.GetInt("found")), "Player", "Friends");
		service.AddResponseHandler((success, response, timestamp) => got.Add("titles"), "Player", "ListTitles");

		service.CallWebService("Player", "Friends", false);
		Harness.RunUntil(() => got.Count > 0);
		// Extra frames give a misrouted reply time to reach the titles handler, so the next
		// assertion would catch it.
		Harness.Frames(2);

		Assert.Equal(new[] { "friends True 2" }, got);
		Assert.Contains("Player/Friends", Harness.Calls());
	}

	[Fact]
	public void NewerSystemEpochFetchesAndAppliesTheNewTables()
	{
		SignIn();
		GameDataManager data = SingletonMonoBehaviour<GameDataManager>.Instance;
		Harness.Server.SetReply("Gameplay", "Funnel", 200, "{\"success\": true, \"system_epoch\": \"2026-06-01 00:00:00\", \"content\": {}}");
		Harness.Server.SetReply("Gameplay", "CheckTableVersion", 200, "{\"success\": true, \"system_epoch\": \"2026-06-01 00:00:00\", \"content\": {\"LocalizationDict\": {\"ui_Easy\": \"Simple\"}, " +
			"\"AvatarClothingDict\": {\"x_crown\": {\"clothing_id\": \"x_crown\", \"model_id\": \"A\", \"price\": 20000001}}}}");
		// Only requests after this count come from the funnel call below.
		int before = Harness.Server.Requests.Count;

		SingletonMonoBehaviour<WebServiceManager>.Instance.CallWebService("Gameplay", "Funnel", false, false);
		Harness.RunUntil(() => data.LocalizationDict["ui_Easy"] == "Simple");

		GameServerRequest check = null;
		// Keeps the last CheckTableVersion request; if none was sent, check stays null and the
		// next assertion throws.
		for (int i = before; i < Harness.Server.Requests.Count; i++)
		{
			if (Harness.Server.Requests[i].Method == "CheckTableVersion")
			{
				check = Harness.Server.Requests[i];
			}
		}
		// The client reports the epoch it held before, not the newer one from the reply.
		Assert.Equal("2026-01-01 00:00:00", check.Form["client_epoch"]);
		Assert.Contains("Simple", PlayerPrefs.GetString("GameDataDict_LocalizationDict"));
		// Cached as it came: an entry without a category or placement, a price past a float's whole numbers.
		Assert.Contains("\"price\":20000001", PlayerPrefs.GetString("GameDataDict_AvatarClothingDict"));
	}
}
