/*
 * Drives a new player from the loading scene through the tutorial. It taps widgets through
 * Commands and steps frames with Harness, then checks the sign-in and the funnel requests the
 * server received. Harness.Calls is used to show that the tutorial makes no gameboard or purchase
 * call.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TutorialTests
{
	static void Tap(string name)
	{
		Commands.Execute("send \"" + name + "\" OnClick", Harness.RunFor);
	}

	[Fact]
	public void NewPlayerPlaysTheTutorialOnCannedRepliesThenSignsIn()
	{
		Harness.Launch(server: true);
		Harness.Frames(3);
		Assert.Equal("You Find Yourself In A Dangerous And Unforgiving World...", Harness.Find<UILabel>("Loading/loadingLabel").text);
		string progress = string.Empty;
		Harness.RunUntil(() =>
		{
			GameObject label = Commands.Find("overlay/progress");
			// The overlay's label goes away when loading ends, so the last text seen is kept
			// rather than cleared; the 100% check reads that value.
			progress = label != null ? label.GetComponent<UILabel>().text : progress;
			// The overlay has finished once the scene name matches and no TransitionLoader is
			// left.
			return Application.loadedLevelName == "MainScene" && Harness.Count<TransitionLoader>() == 0;
		}, 60f);

		Assert.Equal("100%", progress);
		Assert.DoesNotContain("Gameboard/GetGameboard", Harness.Calls());
		string screen = Commands.Show();
		Assert.Contains("levelLabel \"Lvl 1\"", screen);
		Assert.Contains("cashLabel \"500\"", screen);
		Assert.DoesNotContain("News [", screen);
		Harness.RunUntil(() => Commands.Show().Contains("DialogLabel \"The city is not what it seems."));

		// The story's two lines, then the market the indicator points at, and the potion bought.
		Tap("Panel Dialogue/Next");
		Tap("Panel Dialogue/Next");
		Tap("Market");
		Harness.RunUntil(() => Commands.Find("itemGrid/(0001)healing_potion") != null);
		Tap("Categories/Consumables");
		Tap("itemGrid/(0001)healing_potion");
		Harness.RunUntil(() => Commands.Find("purchaseSpecialButton") != null);
		Tap("purchaseSpecialButton");
		Harness.RunUntil(() => Commands.Find("ValueProposition") != null);
		Assert.True(SingletonMonoBehaviour<TutorialManager>.Instance.TutorialCompleted);
		Assert.DoesNotContain("Market/PurchaseItem", Harness.Calls());
		// Cash falls from 500 to 480 with no purchase request, so the potion's price of 20 is
		// taken locally.
		Assert.Equal(480, SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Cash);

		// The value proposition takes a tap once its label shows, and the player signs in.
		Harness.RunFor(3.5f);
		Tap("ValueProposition");
		Harness.RunUntil(() => Application.loadedLevelName == "MainScene" && SingletonMonoBehaviour<SessionManager>.Instance.CurrentSession != null, 60f);
		Assert.Contains("Mobage/AuthorizeUser", Harness.Calls());
		Assert.Equal(10001, PlayerPrefs.GetInt("user_id"));

		// The funnel's stages reach the server, each with the funnel id it gave.
		Harness.RunUntil(() => Harness.Requests("Gameplay", "Funnel").Count == 5);
		List<string> stages = new List<string>();
		foreach (GameServerRequest funnel in Harness.Requests("Gameplay", "Funnel"))
		{
			string id;
			// Each entry is the stage plus the funnel id, if one was sent. get_funnel_id carries
			// none, and later entries read like "TUT-1 F-10001".
			stages.Add(funnel.Form["stage"] + (funnel.Form.TryGetValue("funnel_id", out id) ? " " + id : string.Empty));
		}
		Assert.Equal(new[] { "get_funnel_id", "TUT-1 F-10001", "TUT-2 F-10001", "TUT-3 F-10001", "LOG-001 F-10001" }, stages);
	}
}
