using System;
using System.Globalization;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// The rift: RiftsScene from the rift's start (Player/StartRift) through holding its tears while the spirits swarm,
/// the timer, the abort dialog and a spirit's hit, to Player/FinishRift, the results and the way back to MainScene;
/// the draining and timer rules the game rests on.
/// </summary>
[Collection("Engine")]
public class RiftTests
{
	/// <summary>Old Mill Library's rift in the stand-in's world: three tears (60 aethyr) and two spirits.</summary>
	const int RIFT = 601;

	/// <summary>The stand-in rift's game time: its tears' sizes (0.309 + 0.2135 + 0.4045) times RIFT_GAME_TIME_FACTOR 40.</summary>
	const float DURATION = 37.08f;

	static DDRiftGameRoot Game
	{
		get { return Harness.Find<DDRiftGameRoot>("DDRiftGameRoot"); }
	}

	static UISlider Timer
	{
		get { return Harness.Find<UISlider>("DDRiftGameRoot/Timer"); }
	}

	static GameServerRequest Last(string method)
	{
		return Harness.Last("Player", method);
	}

	static int Calls(string call)
	{
		return Harness.Calls().FindAll(c => c == call).Count;
	}

	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	/// <summary>The aethyr gathered so far, as the label shows it ("12.3/[45f8ff]60").</summary>
	static float Gathered()
	{
		return Number(Text("_aethyrTotal").Split('/')[0]);
	}

	/// <summary>
	/// What the location panel's rift button does: PlayerManager.StartRift, and on its reply RiftsScene, as the panel's
	/// OnStartRift loads it.
	/// </summary>
	static void StartRift()
	{
		PlayerManager.StartRiftDelegate load = rift => SingletonMonoBehaviour<SceneManager>.Instance.LoadLevel("RiftsScene", true, 1f);
		SingletonMonoBehaviour<PlayerManager>.Instance.OnStartRift += load;
		SingletonMonoBehaviour<PlayerManager>.Instance.StartRift(RIFT, false);
		Harness.RunUntil(() => Application.loadedLevelName == "RiftsScene" && !SingletonMonoBehaviour<SceneManager>.Instance.IsLoadingLevel && Harness.Count<DDTearObject>() > 0);
		SingletonMonoBehaviour<PlayerManager>.Instance.OnStartRift -= load;
	}

	static void CloseHelp()
	{
		Commands.Execute("send Tutorial/Close OnClick", Harness.RunFor);
	}

	static void BackToTheMap()
	{
		Commands.Execute("send Results/Exit OnClick", Harness.RunFor);
		Harness.RunUntil(() => Application.loadedLevelName == "MainScene" && !SingletonMonoBehaviour<SceneManager>.Instance.IsLoadingLevel);
		Assert.Null(SingletonMonoBehaviour<PlayerManager>.Instance.CurrentRift);
	}

	[Fact]
	public void RiftFromTheLocationToTheResultsAndBackToTheMap()
	{
		// The map, the place with the rift, and its location panel's rift button.
		Harness.SignIn();
		Commands.Execute("send Map OnClick", Harness.RunFor);
		Harness.RunUntil(() => Commands.Find("Old Mill Library") != null);
		Commands.Execute("tap \"Old Mill Library\"", Harness.RunFor);
		Harness.RunUntil(() => Text("Panel Location/locationName") == "Old Mill Library");
		Commands.Execute("send riftSection/riftButton OnClick", Harness.RunFor);
		Harness.RunUntil(() => Application.loadedLevelName == "RiftsScene" && !SingletonMonoBehaviour<SceneManager>.Instance.IsLoadingLevel && Harness.Count<DDTearObject>() > 0);
		Assert.Equal("601", Last("StartRift").Form["rift_id"]);

		// The rift's tears (with the help arrows of a first rift) and spirits, the full timer, and the help on top.
		string screen = Commands.Show();
		Assert.Equal(3, screen.Split("Tear(Clone) sprite=rift_tear").Length - 1);
		Assert.Equal(3, screen.Split("HelperArrows(Clone)").Length - 1);
		Assert.Equal(2, screen.Split("Spirit(Clone)").Length - 1);
		Assert.Equal("0.0/[45f8ff]60", Text("_aethyrTotal"));
		Assert.Equal("2", Text("_spiritCount"));
		Assert.Equal(1f, Timer.sliderValue);
		Assert.Contains("title \"Close the Rift\"", screen);
		CloseHelp();

		// The player holds each tear a moment and lets go before the spirits strike, until all three are sealed. The
		// server counts the tears' 60 aethyr and adds a skill bonus of 3.
		Harness.Server.SetReply("Player", "FinishRift", 200, "{\"success\": true, \"content\": {\"aethyr_gathered\": 60, \"aethyr_total\": 63, \"aethyr_bonuses\": {\"Skill\": 3, \"Faction\": 0}, \"skill_changes\": {\"rift\": {\"value\": 12}}}}");
		while (Commands.Find("Tear") != null)
		{
			Commands.Execute("send Tear OnPress true", Harness.RunFor);
			Harness.RunFor(1.4f);
			Commands.Execute("send Tear OnPress false", Harness.RunFor);
			Assert.DoesNotContain("Close call!", Commands.Show());
			Harness.RunFor(1.6f);
		}
		Assert.Equal("60.0/[45f8ff]60", Text("_aethyrTotal"));

		// The last seal ends the rift: FinishRift with what was gathered and the tears sealed, in the order sealed.
		Harness.RunUntil(() => Last("FinishRift") != null);
		GameServerRequest finish = Last("FinishRift");
		Assert.Equal("601", finish.Form["rift_id"]);
		Assert.Equal("1", finish.Form["success"]);
		Assert.InRange(Number(finish.Form["aethyr_gathered"]), 59.99f, 60f);
		Assert.Equal("3", finish.Form["rifts_closed_num"]);
		Assert.Equal("1,2,3", finish.Form["rifts_closed_id_list"]);
		Assert.Equal("", finish.Form["spirits_consumed_id_list"]);
		// The time left is the rest of the bar, which stands from the end on, in seconds of the rift's game time.
		Assert.Equal(DURATION * Timer.sliderValue, Number(finish.Form["time_remaining"]), 0.01f);
		Assert.True(Timer.sliderValue > 0f);

		// The results count up the reply's aethyr, the bonus it adds and the skill XP.
		Harness.RunUntil(() => Text("Results/riftingSkill") == "+ 12", 10f);
		Assert.Equal("+ 60", Text("Results/consumed"));
		Assert.Equal("+ 3", Text("Results/playerBonus"));
		Assert.Equal("+ 63", Text("Results/total"));
		Assert.Equal("100% Perfect!", Text("Results/maxAethyr"));
		Assert.Equal("Perfect!", Text("Results/title"));
		Assert.Equal(1, Calls("Player/FinishRift"));
		// The help arrows were for the first rift only.
		Assert.Equal(0, PlayerPrefs.GetInt("RiftHelp", 1));

		BackToTheMap();
	}

	[Fact]
	public void ATearDrainsOnlyWhenHeldPastTheTouchDelayOneAtATimeAndSealsWithAllItsAethyr()
	{
		Harness.SignIn();
		// Two tears and no spirit: tear 1 holds 20 aethyr at size 40% (0.2135), tear 2 holds 30.
		Harness.Server.SetReply("Player", "StartRift", 200, "{\"success\": true, \"content\": {\"rift\": {\"rift_id\": \"{rift_id}\", \"num_tears\": 2, \"num_spirits\": 0, \"total_aethyr\": 50, \"exp\": 25, \"success_aethyr_pct\": 50, \"tears\": [{\"rift_tear_id\": 1, \"x_pct\": 30, \"y_pct\": 50, \"size_pct\": 40, \"aethyr\": 20}, {\"rift_tear_id\": 2, \"x_pct\": 70, \"y_pct\": 50, \"size_pct\": 60, \"aethyr\": 30}], \"spirits\": [], \"rewards\": []}}}");
		StartRift();
		CloseHelp();
		DDTearObject first = Game.TearList[0].GetComponent<DDTearObject>();
		DDTearObject second = Game.TearList[1].GetComponent<DDTearObject>();

		// Let go within the 0.45 s touch delay, the tear gives nothing.
		Commands.Execute("send Tear OnPress true", Harness.RunFor);
		Harness.RunFor(0.3f);
		Commands.Execute("send Tear OnPress false", Harness.RunFor);
		Harness.RunFor(1f);
		Assert.Equal("0.0/[45f8ff]50", Text("_aethyrTotal"));

		// Held past it, the tear drains 2 x close rate (0.05) x aethyr / (size - closed size 0.0225) a second: 10.47.
		Commands.Execute("send Tear OnPress true", Harness.RunFor);
		Harness.RunFor(1f);
		float before = first.AethyrDrained;
		Harness.Frames(10);
		Assert.Equal(10 * Harness.FRAME * 2f * 0.05f * 20f / (0.2135f - 0.0225f), first.AethyrDrained - before, 0.01f);
		Assert.Equal(first.AethyrDrained, Gathered(), 0.051f);

		// Another tear pressed meanwhile is not drained.
		Commands.Execute("send Tear#2 OnPress true", Harness.RunFor);
		Harness.RunFor(1f);
		Commands.Execute("send Tear#2 OnPress false", Harness.RunFor);
		Assert.Equal(0f, second.AethyrDrained);

		// Held on, the tear seals, and the aethyr the draining left in it counts too; the other tear keeps the rift open.
		Harness.RunUntil(() => !first.gameObject.activeSelf, 5f);
		Assert.True(first.AethyrDrained < 19f);
		Assert.Equal("20.0/[45f8ff]50", Text("_aethyrTotal"));
		Assert.True(second.gameObject.activeSelf);
		Harness.RunFor(1f);
		Assert.Null(Last("FinishRift"));
	}

	[Fact]
	public void ASpiritReachingTheHeldTearFailsTheRiftAndTakesItsStrengthInPercentOfTheAethyr()
	{
		Harness.SignIn();
		StartRift();
		CloseHelp();

		// The player holds a tear and does not let go: the spirits swarm it and one strikes.
		Commands.Execute("send Tear OnPress true", Harness.RunFor);
		Harness.RunUntil(() => Commands.Show().Contains("title \"Close call!\""), 10f);
		float gathered = Gathered();
		Assert.True(gathered > 0f);

		// The tear is let go: no more draining, the sealing sound stops, and the timer stands.
		float timer = Timer.sliderValue;
		Harness.RunFor(1f);
		Assert.Equal(gathered, Gathered());
		Assert.False(Game.OneTouch);
		Assert.False(Commands.Find("DDRiftGameRoot").transform.Find("riftSealingSound").gameObject.activeSelf);
		Assert.Equal(timer, Timer.sliderValue);
		Assert.Null(Last("FinishRift"));

		// OK ends the rift, failed, less the striking spirit's strength (spirit 1: 10%, spirit 2: 15%).
		Commands.Execute("send Fail/OK OnClick", Harness.RunFor);
		Harness.RunUntil(() => Last("FinishRift") != null);
		GameServerRequest finish = Last("FinishRift");
		string spirit = finish.Form["spirits_consumed_id_list"];
		Assert.Contains(spirit, new[] { "1", "2" });
		float strength = spirit == "1" ? 10f : 15f;
		Assert.Equal("0", finish.Form["success"]);
		Assert.Equal(gathered * (1f - strength / 100f), Number(finish.Form["aethyr_gathered"]), 0.06f);
		Assert.Equal("0", finish.Form["rifts_closed_num"]);

		Harness.RunUntil(() => Text("Results/riftingSkill") == "+ 12", 10f);
		Assert.Equal("+ " + (int)Number(finish.Form["aethyr_gathered"]), Text("Results/consumed"));
		Assert.Equal(1, Calls("Player/FinishRift"));
	}

	[Fact]
	public void TheTimerRunsOnlyInPlayFasterWhileHeldAndItsEndFinishesTheRiftOnce()
	{
		Harness.SignIn();
		// One tear of full size (0.5) and 40 aethyr, no spirit: 0.5 x RIFT_GAME_TIME_FACTOR 40 = 20 s of game time.
		Harness.Server.SetReply("Player", "StartRift", 200, "{\"success\": true, \"content\": {\"rift\": {\"rift_id\": \"{rift_id}\", \"num_tears\": 1, \"num_spirits\": 0, \"total_aethyr\": 40, \"exp\": 25, \"success_aethyr_pct\": 50, \"tears\": [{\"rift_tear_id\": 1, \"x_pct\": 50, \"y_pct\": 50, \"size_pct\": 100, \"aethyr\": 40}], \"spirits\": [], \"rewards\": []}}}");
		const float duration = 20f;
		StartRift();

		// It waits for the help to close, then drops by the frame's time over the rift's game time.
		Harness.RunFor(2f);
		Assert.Equal(1f, Timer.sliderValue);
		CloseHelp();
		Harness.RunFor(2f);
		// Within a frame: RunFor may run one frame more.
		Assert.Equal(1f - 2f / duration, Timer.sliderValue, Harness.FRAME / duration);

		// It stands while the abort dialog asks, and runs on when the player goes back to the rift.
		Commands.Execute("send DDRiftGameRoot/Exit OnClick", Harness.RunFor);
		Harness.RunFor(1f);
		Assert.Contains("title \"Leave the rift?\"", Commands.Show());
		float asked = Timer.sliderValue;
		Harness.RunFor(3f);
		Assert.Equal(asked, Timer.sliderValue);
		Commands.Execute("send Abort/CloseButton OnClick", Harness.RunFor);
		Harness.RunFor(1f);
		Assert.Equal(asked - 1f / duration, Timer.sliderValue, Harness.FRAME / duration);
		Assert.DoesNotContain("Leave the rift?", Commands.Show());

		// Held, the timer bar runs ten times as fast; let go, at its pace again.
		float held = Timer.sliderValue;
		Commands.Execute("send Timer OnPress true", Harness.RunFor);
		Harness.RunFor(0.5f);
		Commands.Execute("send Timer OnPress false", Harness.RunFor);
		Assert.Equal(held - 5f / duration, Timer.sliderValue, 10f * Harness.FRAME / duration);
		held = Timer.sliderValue;
		Harness.RunFor(1f);
		Assert.Equal(held - 1f / duration, Timer.sliderValue, Harness.FRAME / duration);

		// The alert blinks below 20% of the time, faster below 10%.
		GameObject alert = Commands.Find("DDRiftGameRoot").transform.Find("timerAlert").gameObject;
		Assert.False(alert.activeSelf);
		Harness.RunUntil(() => Timer.sliderValue < 0.19f, duration);
		Assert.True(alert.activeSelf);
		Assert.Equal(1f, alert.GetComponent<TweenAlpha>().duration);
		Harness.RunUntil(() => Timer.sliderValue < 0.09f, duration);
		Assert.Equal(0.5f, alert.GetComponent<TweenAlpha>().duration);

		// The player grabs the tear in the last moments; the end finishes the rift with what it gave so far, no time
		// left, and the tear drains no more, so it neither seals nor ends the rift again.
		Commands.Execute("send Tear OnPress true", Harness.RunFor);
		Harness.RunUntil(() => Last("FinishRift") != null, duration);
		GameServerRequest finish = Last("FinishRift");
		float gathered = Gathered();
		Assert.True(gathered > 5f);
		Assert.Equal("0", finish.Form["time_remaining"]);
		Assert.Equal(gathered, Number(finish.Form["aethyr_gathered"]), 0.06f);
		Assert.Equal("0", finish.Form["success"]);
		Harness.RunUntil(() => Text("Results/riftingSkill") == "+ 12", 10f);
		Assert.Equal("+ " + (int)Number(finish.Form["aethyr_gathered"]), Text("Results/consumed"));
		Harness.RunFor(6f);
		Assert.Equal(gathered, Gathered());
		Assert.NotNull(Commands.Find("Tear"));
		Assert.Equal(1, Calls("Player/FinishRift"));
	}

	[Fact]
	public void AbortAsksThenEndsTheRiftOnce()
	{
		Harness.SignIn();
		StartRift();
		CloseHelp();
		Harness.RunFor(1f);

		Commands.Execute("send DDRiftGameRoot/Exit OnClick", Harness.RunFor);
		Harness.RunFor(1f);
		Assert.Contains("title \"Leave the rift?\"", Commands.Show());
		Assert.Null(Last("FinishRift"));

		Commands.Execute("send Abort/AbortButton OnClick", Harness.RunFor);
		Harness.RunUntil(() => Commands.Show().Contains("title \"Rift Results\""), 10f);
		Assert.Equal("0", Last("FinishRift").Form["success"]);

		// Nothing ends it again: not the dialog's other button, not the time, which stands.
		float left = Timer.sliderValue;
		Commands.Execute("send Abort/CloseButton OnClick", Harness.RunFor);
		Harness.RunFor(DURATION + 2f);
		Assert.Equal(left, Timer.sliderValue);
		Assert.Equal(1, Calls("Player/FinishRift"));

		BackToTheMap();
	}
}
