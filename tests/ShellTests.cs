using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// MainScene's shell as the player drives it: the status bar, the panels and the back key, the level-up summary,
/// settings, help and web views, notifications, localization and the shared overlays.
/// </summary>
[Collection("Engine")]
public class ShellTests
{
	static PlayerManager Players
	{
		get { return SingletonMonoBehaviour<PlayerManager>.Instance; }
	}

	static void Tap(string command)
	{
		Commands.Execute(command, Harness.RunFor);
		Harness.RunFor(0.5f);
	}

	/// <summary>A new start of the app that keeps its saved settings, signing in again up to MainScene.</summary>
	static void Restart()
	{
		Harness.Start(keepPrefs: true, server: true);
		Environment.SetEnvironmentVariable("GAME_LOCATION", "45.52,-122.68");
		Engine.LoadSceneNow("LoadingScene", false);
		Harness.RunUntil(() => Application.loadedLevelName == "MainScene" && !SingletonMonoBehaviour<SceneManager>.Instance.IsLoadingLevel && Harness.Count<TransitionLoader>() == 0, 60f);
	}

	/// <summary>The page the web view panel shows now.</summary>
	static WebViewObject WebView()
	{
		return Harness.Find<DDWebViewRoot>("Web View Panel")._thisWebView.GetComponent<WebViewObject>();
	}

	[Fact]
	public void StatusBarCountsDownAndRefreshesTheStatsWhenATimerRunsOut()
	{
		Harness.SignIn();
		Assert.Matches("energyTimeLabel \"2:[45]\\d\"", Commands.Show());
		Harness.Server.SetReply("Player", "RefreshStats", 200, "{\"success\": true, \"player\": {\"user_id\": 10001, \"energy\": 21, \"energy_max\": 25, \"energy_timer\": 180}}");
		int before = Harness.Calls().FindAll(c => c == "Player/RefreshStats").Count;

		// The energy timer (180 s) is the first to run out.
		Harness.RunUntil(() => Text("Status Bar/energyLabel") == "21/25", 200f);
		Harness.Frames(1);
		Assert.Equal(before + 1, Harness.Calls().FindAll(c => c == "Player/RefreshStats").Count);
		Assert.Equal("85/100", Text("Status Bar/healthLabel"));
		Assert.Matches("energyTimeLabel \"2:5\\d\"", Commands.Show());
	}

	[Fact]
	public void BarAnimationRunsBeforeTheSkillGrowlsMergedByTitle()
	{
		Harness.SignIn();
		BarAnimationModel bar = new BarAnimationModel();
		bar.StartLevel = 4;
		bar.EndLevel = 5;
		bar.StartPercentage = 0.5f;
		bar.EndPercentage = 0f;
		bar.LevelUp = true;
		bar.PrevExp = 210;
		bar.PrevMaxExp = 150;
		Players.BarAnimationQueue.Add(bar);
		Players.GrowlQueue.Add(HuntGrowl(5, 2, false));
		Players.GrowlQueue.Add(HuntGrowl(10, 3, true));

		Harness.RunFor(0.5f);
		Assert.Equal("Lvl 4", Text("Status Bar/levelLabel"));

		// The news shown at sign-in holds the growls back, and so does the bar (2 s, then 1 s) once the news is left.
		Tap("send \"Panel Navigation Bar/Map\" OnClick");
		Assert.Null(Commands.Find("growlPanel/skillType"));
		Assert.Equal(2, Players.GrowlQueue.size);
		Harness.RunUntil(() => Commands.Find("growlPanel/skillType") != null, 5f);
		Assert.Equal("Lvl 5", Text("Status Bar/levelLabel"));
		// Both hunt growls come as one.
		Assert.Equal(0, Players.GrowlQueue.size);
		Assert.Equal("Level 2", Text("skillType/Level"));
		Harness.RunFor(4f);
		Assert.Equal("Hunting+15", Text("skillType/Text"));
		Assert.Equal("30/100", Text("skillType/Progress"));
		Assert.Equal("Level 3", Text("skillType/Level"));
		Assert.NotNull(Commands.Find("skillType/LevelUp"));

		// A tap sends it away and lets the next growl come.
		Tap("send growlPanel OnClick");
		Harness.RunFor(1f);
		Assert.True(Players.AllowGrowl());
	}

	static SkillGrowlModel HuntGrowl(int increase, int level, bool levelUp)
	{
		SkillGrowlModel growl = new SkillGrowlModel();
		growl.Title = "Hunt";
		growl.Text = "Hunting+";
		growl.Increase = increase;
		growl.PrevLevel = 2;
		growl.PrevProgress = 60;
		growl.PrevProgressMax = 100;
		growl.Level = level;
		growl.Progress = 30;
		growl.ProgressMax = 100;
		growl.LevelUp = levelUp;
		return growl;
	}

	[Fact]
	public void TabsOpenTheirPanelsAndTheBackKeyClosesTheTopOne()
	{
		Harness.SignIn();
		// A returning player first sees the news.
		Assert.True(Showing("Panel News"));
		Assert.True(Harness.Find<UICheckbox>("Panel Navigation Bar/News").isChecked);
		Assert.False(Showing("Panel Map"));

		// Chat comes on top without the navigation bar, which is back once chat is closed.
		Tap("send \"Chat Tab\" OnClick");
		Assert.True(Showing("Panel Chat"));
		Assert.Null(Commands.Find("Panel Navigation Bar"));
		Tap("key escape");
		Assert.False(Showing("Panel Chat"));
		Assert.True(Showing("Panel News"));
		Assert.NotNull(Commands.Find("Panel Navigation Bar"));

		string previous = "News";
		foreach (string tab in new[] { "Market", "Missions", "News", "More" })
		{
			Tap("send \"Panel Navigation Bar/" + tab + "\" OnClick");
			Assert.True(Showing("Panel " + tab), tab);
			Assert.True(Harness.Find<UICheckbox>("Panel Navigation Bar/" + tab).isChecked, tab);
			Assert.False(Showing("Panel " + previous), tab);
			previous = tab;
		}

		Tap("send \"Panel More/Settings\" OnClick");
		Assert.True(Showing("Panel Settings"));
		Assert.True(Showing("Panel More"));
		Tap("key escape");
		Assert.False(Showing("Panel Settings"));
		Assert.True(Showing("Panel More"));
		Tap("send \"Panel More/Help\" OnClick");
		Tap("key escape");
		Assert.False(Showing("Panel Help"));

		Tap("key escape");
		Assert.False(Showing("Panel More"));
		Assert.True(Showing("Panel Map"));
		Assert.True(Harness.Find<UICheckbox>("Panel Navigation Bar/Map").isChecked);

		// The map can't be dismissed: the back key asks whether to quit, every time it is pressed.
		Tap("key escape");
		Assert.Equal("Quit", Text("ConfirmPopup/titleLabel"));
		Tap("send ConfirmPopup OnDismissClick");
		Assert.Null(Commands.Find("ConfirmPopup"));
		Tap("key escape");
		Assert.NotNull(Commands.Find("ConfirmPopup"));
		Tap("send ConfirmPopup OnDismissClick");
		Assert.False(Application.Quitting);
	}

	[Fact]
	public void LevelGainedInAReplyShowsTheSummaryAndAsksForAReviewWhenDismissed()
	{
		Harness.SignIn();
		Tap("send \"Panel Navigation Bar/Map\" OnClick");
		Harness.Server.SetReply("Player", "RefreshStats", 200, "{\"success\": true, \"player\": {\"user_id\": 10001, \"level\": 6, \"exp\": 610, \"exp_max\": 810}}");

		Players.RefreshStats();
		Harness.RunUntil(() => Showing("Panel Level Up"));
		Harness.RunFor(0.5f);
		Assert.Equal("6", Text("Panel Level Up/_title"));
		// Bonuses: the differences of the "life" rows 5 and 6, and the fixed gems.
		Assert.Equal("+ 10", Text("Panel Level Up/_healthBonus"));
		Assert.Equal("+ 2", Text("Panel Level Up/_energyBonus"));
		Assert.Equal("+ 1", Text("Panel Level Up/_staminaBonus"));
		Assert.Equal("+ 10", Text("Panel Level Up/_gemBonus"));
		// The items unlocked at level 6.
		Assert.Equal(1, Commands.Find("Panel Level Up/_scrollPanel/_scrollGrid").transform.childCount);
		UITexture icon = Harness.Find<UITexture>("_scrollGrid/1/icon");
		Harness.RunUntil(() => icon.mainTexture != null && icon.mainTexture.name == "itm_storm_crossbow.png", 10f);
		Assert.False(SingletonMonoBehaviour<MissionManager>.Instance.IsReady(true));

		Tap("send \"Panel Level Up/Okay\" OnClick");
		Assert.False(Showing("Panel Level Up"));
		Assert.True(SingletonMonoBehaviour<MissionManager>.Instance.IsReady(true));
		Assert.Contains("review prompt \"Rate the Game\"", Harness.Log);

		// Only a rise in level shows it: the next refresh does not.
		Players.RefreshStats();
		Harness.RunFor(1f);
		Assert.False(Showing("Panel Level Up"));
	}

	[Fact]
	public void SoundSwitchTappedTwiceIsKeptAcrossRestarts()
	{
		Harness.SignIn();
		// The row mutes: ON (1) silences the game, as PlayerManager.EnableSound reads "settings_sound".
		Assert.Equal("Mute Sound", Text("soundSetting/_titleLabel"));
		Tap("send \"Panel Navigation Bar/More\" OnClick");
		Tap("send \"Panel More/Settings\" OnClick");
		UISlider slider = Harness.Find<UISlider>("soundSetting/_sliderObject");
		Assert.Equal(0f, slider.sliderValue);
		Assert.Equal(1f, AudioListener.volume);

		Tap("send soundSetting/Switch OnClick");
		Assert.Equal(1, PlayerPrefs.GetInt("settings_sound"));
		Assert.Equal(0f, AudioListener.volume);

		AudioListener.volume = 1f; // a new process starts at full volume
		Restart();
		Assert.Equal(0f, AudioListener.volume);
		Tap("send \"Panel Navigation Bar/More\" OnClick");
		Tap("send \"Panel More/Settings\" OnClick");
		slider = Harness.Find<UISlider>("soundSetting/_sliderObject");
		Assert.Equal(1f, slider.sliderValue);

		Tap("send soundSetting/Switch OnClick");
		Assert.Equal(1f, AudioListener.volume);
		Restart();
		Assert.Equal(0, PlayerPrefs.GetInt("settings_sound"));
		Assert.Equal(1f, AudioListener.volume);
		Tap("send \"Panel Navigation Bar/More\" OnClick");
		Tap("send \"Panel More/Settings\" OnClick");
		Assert.Equal(0f, Harness.Find<UISlider>("soundSetting/_sliderObject").sliderValue);
	}

	[Fact]
	public void HelpAndLeaderboardButtonsOpenTheirPagesInTheWebView()
	{
		Harness.SignIn();
		Tap("send \"Panel Navigation Bar/More\" OnClick");
		Tap("send \"Panel More/Help\" OnClick");
		// The FAQ and support buttons are hidden whenever help opens.
		Assert.Null(Commands.Find("Panel Help/faqButton"));
		Tap("send \"Panel Help/guideButton\" OnClick");
		Assert.True(Showing("Web View Panel"));
		WebViewObject view = WebView();
		Assert.Equal("https://app.game.example/content/guide.html", view.Url);
		Assert.True(view.Visible);
		Tap("send \"Web View Panel/Close\" OnClick");
		Assert.False(Showing("Web View Panel"));
		Assert.False(view.Visible);
		Assert.True(Showing("Panel Help"));

		Tap("key escape"); // closes help
		Tap("send \"Panel More/Leaderboard\" OnClick");
		Assert.True(Showing("Web View Panel"));
		WebViewObject board = WebView();
		Assert.Equal("https://app.game.example/content/leaderboards/?username=Rowan Vale", board.Url);
		Assert.True(board.Visible);
		Tap("key escape");
		Assert.False(board.Visible);
		Assert.True(Showing("Panel More"));
	}

	[Fact]
	public void HavenButtonIsGreyedBelowTheMinimumLevel()
	{
		Harness.SignIn();
		Harness.Server.SetReply("Player", "RefreshStats", 200, "{\"success\": true, \"player\": {\"user_id\": 10001, \"level\": 2}}");
		Players.RefreshStats();
		Harness.RunUntil(() => Players.CurrentPlayer.Level == 2);

		Tap("send \"Panel Navigation Bar/More\" OnClick");
		Assert.Equal("Req. Level 3", Text("Panel More/requirementLabel"));
		Assert.False(Harness.Find<BoxCollider>("Panel More/havenButton").enabled);
		Assert.True(Harness.Find<UILabel>("havenButton/label").alpha < 1f);
	}

	[Fact]
	public void PausingSchedulesTheRemindersAndResumingChecksTheTablesAndStats()
	{
		Harness.SignIn();
		int threeDays = PlayerPrefs.GetInt("Notification_ThreeDayIdle");

		Tap("pause");
		EtceteraAndroid.Notification three = Scheduled(PlayerPrefs.GetInt("Notification_ThreeDayIdle"));
		EtceteraAndroid.Notification seven = Scheduled(PlayerPrefs.GetInt("Notification_SevenDayIdle"));
		Assert.Equal(3L * 24 * 3600, three.secondsFromNow);
		Assert.Equal("The rifts are spreading. Come back and hunt!", three.subtitle);
		Assert.Equal(7L * 24 * 3600, seven.secondsFromNow);
		Assert.Equal("Your city needs you, hunter.", seven.subtitle);
		// The one scheduled before is cancelled.
		Assert.Null(Scheduled(threeDays));
		// Energy is not full (20/25): a reminder in 5 × ENERGY_REGEN_RATE (180) seconds.
		Assert.Equal(900L, Scheduled(PlayerPrefs.GetInt("Notification_FullEnergy")).secondsFromNow);
		Assert.Contains("Etcetera: notification " + threeDays + " cancelled", Harness.Log);

		// Back in the game, the tables are checked and the stats synced again.
		int calls = Harness.Calls().Count;
		Func<List<string>> resumed = () => Harness.Calls().GetRange(calls, Harness.Calls().Count - calls);
		Tap("resume");
		Harness.RunUntil(() => resumed().Contains("Gameplay/CheckTableVersion") && resumed().Contains("Player/RefreshStats"));
	}

	static EtceteraAndroid.Notification Scheduled(int id)
	{
		return EtceteraAndroid.ScheduledNotifications.Find(n => n.id == id);
	}

	[Fact]
	public void LabelsUnderTheAnchorAreLocalizedWhenMainSceneLoads()
	{
		Harness.SignIn();
		Assert.Equal("Level Up!", Text("Panel Level Up/header"));
		Assert.Equal("Settings", Text("Panel Settings/title"));
	}

	[Fact]
	public void OverlayStaysWhileAnyCallerHoldsItAndTheValuePropositionWaitsBeforeItsTap()
	{
		Harness.SignIn();
		GameObject overlay = GameObject.Find("DDOverlay").transform.Find("overlay").gameObject;
		DDOverlay.DisplayOverlay();
		DDOverlay.DisplayOverlay();
		DDOverlay.HideOverlay();
		Assert.True(overlay.activeSelf);
		DDOverlay.HideOverlay();
		Assert.False(overlay.activeSelf);

		int taps = 0;
		DDValueProposition.Show().ClickCallback += () => taps++;
		Harness.RunFor(1f);
		Assert.Null(Commands.Find("ValueProposition/label"));
		Harness.RunFor(2.5f);
		Tap("send ValueProposition/label OnClick");
		Assert.Equal(1, taps);
	}
}
