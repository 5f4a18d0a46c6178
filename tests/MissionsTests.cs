/*
 * Checks the missions list, a mission's details and the dialogue scripts that server replies
 * carry, all through the UI command runner. OpenMissions and TapCell bring up the list and a
 * mission, OnScreen searches the text dump from Commands.Show, and Line reads the dialogue label.
 * Replies set with SetReply are used in the order they were set, as the clearing bonus test's four
 * RefreshStats replies show, each matched to one RefreshStats call. Missions.IsReady is awaited
 * where a script must finish before the next step.
 */
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// Missions and the server's mission scripts in MainScene: the list and its badge, a mission's details, claiming
/// its reward and replaying its story; the script's dialogue, mission update, board zoom and advice; the clearing
/// bonus; and the gates that hold a script back while another screen is up.
/// </summary>
[Collection("Engine")]
public class MissionsTests
{
	const string LANTERN = "The Lantern's Light";

	/// <summary>A script of one dialogue line, as any reply may carry it.</summary>
	const string ONE_LINE_SCRIPT = "\"script\": [{\"op\": \"dialogue\", \"data\": [{\"character\": \"narrator\", \"text\": \"The mill is quiet.\"}]}]";

	static MissionManager Missions
	{
		get { return SingletonMonoBehaviour<MissionManager>.Instance; }
	}

	/// <summary>Opens the missions tab and waits for its cells.</summary>
	static void OpenMissions()
	{
		Commands.Execute("send Missions OnClick", Harness.RunFor);
		// Waits for the dump to list the lantern mission by name, which is taken as the list's
		// cells being drawn.
		Harness.RunUntil(() => Commands.Show().Contains("Name \"" + LANTERN + "\""));
	}

	/// <summary>A tap on the mission's cell in the list.</summary>
	static void TapCell(string title)
	{
		// GetComponentsInChildren without true skips inactive cells, so only cells on screen are
		// matched.
		foreach (DDMissionCell cell in Commands.Find("Panel Missions/ScrollGrid").GetComponentsInChildren<DDMissionCell>())
		{
			if (cell.Name.text == title)
			{
				// Every cell whose Name label equals the title gets the click; with no match
				// nothing is tapped.
				UICamera.Notify(cell.gameObject, "OnClick", null);
			}
		}
	}

	static bool OnScreen(string name)
	{
		// A substring search over the whole dump, so any label holding the text counts.
		return Commands.Show().Contains(name);
	}

	static string Line()
	{
		return Harness.Find<DDDialogRoot>("Panel Dialogue").DialogLabel.text;
	}

	[Fact]
	public void MissionListShowsTheMissionsAndHidesTheCompletedOnesOnTheToggle()
	{
		Harness.SignIn();

		OpenMissions();
		string screen = Commands.Show();
		Assert.Equal("1", Harness.Find<UINotificationBadge>("missionBadge").numberIcon.text);
		Assert.Contains("Reward \"+150 XP, +200 Cash\"", screen);
		Assert.Contains("Name \"First Blood\"", screen);
		DDMissionCell[] cells = Commands.Find("Panel Missions/ScrollGrid").GetComponentsInChildren<DDMissionCell>();
		Assert.Equal(2, cells.Length);
		foreach (DDMissionCell cell in cells)
		{
			// Exactly the completed mission carries a "Completed Stamp" child.
			Assert.Equal(cell.Name.text == "First Blood", cell.transform.Find("Completed Stamp") != null);
		}

		Commands.Execute("send \"Panel Missions/ShowHide\" OnClick", Harness.RunFor);
		Harness.RunUntil(() => !OnScreen("First Blood"));
		Assert.Contains("Name \"" + LANTERN + "\"", Commands.Show());
		// With completed missions hidden, the toggle's label reads "Show"; a second click brings
		// back both cells.
		Assert.Contains("ShowHideCompleted \"Show\"", Commands.Show());

		Commands.Execute("send \"Panel Missions/ShowHide\" OnClick", Harness.RunFor);
		Harness.RunUntil(() => OnScreen("First Blood"));
		Assert.Equal(2, Commands.Find("Panel Missions/ScrollGrid").GetComponentsInChildren<DDMissionCell>().Length);
	}

	[Fact]
	public void AMissionWithItsRewardWaitingIsClaimedBeforeItsDetailsClose()
	{
		Harness.SignIn();
		// With claim_reward true the details offer only the reward button: no close and no story
		// button.
		Harness.Server.SetReply("Player", "GetMissionDetails", 200, "{\"success\": true, \"content\": {\"mission_id\": \"{mission_id}\", \"title\": \"First Blood\", \"progress\": \"3/3\", \"status\": \"complete.\", \"tasks\": [\"Hunt a ghoul\"], \"rewards\": [\"+100 XP\"], \"claim_reward\": true}}");
		OpenMissions();

		TapCell("First Blood");
		Harness.RunUntil(() => OnScreen("titleLabel \"First Blood\""));
		// The id sent comes from the tapped cell, m_first_blood.
		Assert.Equal("m_first_blood", Last("Player", "GetMissionDetails").Form["mission_id"]);
		Assert.NotNull(Commands.Find("Panel Mission Info/_RewardButton"));
		Assert.Null(Commands.Find("Panel Mission Info/_CloseButton"));
		Assert.Null(Commands.Find("Panel Mission Info/_StoryButton"));

		// The back key doesn't close it while the reward waits.
		Commands.Execute("key escape", Harness.RunFor);
		Harness.RunFor(0.5f);
		Assert.True(OnScreen("titleLabel \"First Blood\""));

		Commands.Execute("send \"Panel Mission Info/_RewardButton\" OnClick", Harness.RunFor);
		Harness.RunUntil(() => !OnScreen("titleLabel \"First Blood\""));
		Assert.Equal("m_first_blood", Last("Player", "ClaimReward").Form["mission_id"]);
		// Claiming closes the details, and the cash label shows the new total shortened to 2.7K.
		Assert.Contains("cashLabel \"2.7K\"", Commands.Show());
	}

	[Fact]
	public void TheStoryReplaysItsDialogueMissionUpdateZoomAndAdviceInTurnOnTheTaps()
	{
		Harness.SignIn();
		OpenMissions();
		TapCell(LANTERN);
		Harness.RunUntil(() => OnScreen("titleLabel \"" + LANTERN + "\""));
		// Tasks are joined one per line, each with a bullet.
		Assert.Contains("tasksLabel \"• Visit the Lantern Cafe\\n• Close the rift at Old Mill Library\\n• Hunt the ghoul in Juniper Park\"", Commands.Show());
		Assert.Null(Commands.Find("Panel Mission Info/_RewardButton"));

		Commands.Execute("send \"Panel Mission Info/_StoryButton\" OnClick", Harness.RunFor);
		Harness.RunUntil(() => Line() == "Night falls over Alder Bay.");
		Assert.Equal("m_lantern_light", Last("Player", "ReplayScript").Form["mission_id"]);
		string screen = Commands.Show();
		// Starting the story sends ReplayScript and takes both mission panels off screen.
		Assert.DoesNotContain("Panel Missions", screen);
		Assert.DoesNotContain("Panel Mission Info", screen);
		DDDialogRoot dialogue = Harness.Find<DDDialogRoot>("Panel Dialogue");
		Assert.Equal("", dialogue.NameLabel.text);
		// A line without a character has an empty name and the italic font; a character's line
		// switches to the regular font and a portrait.
		Assert.Same(dialogue.italicFont, dialogue.DialogLabel.font);

		Commands.Execute("send \"Panel Dialogue/Next\" OnClick", Harness.RunFor);
		Harness.RunFor(0.5f);
		Assert.Equal("The Archivist", dialogue.NameLabel.text);
		Assert.Same(dialogue.regularFont, dialogue.DialogLabel.font);
		Assert.Contains("rightCharTexture texture=archivist-worried.png", Commands.Show());

		Commands.Execute("send \"Panel Dialogue/Back\" OnClick", Harness.RunFor);
		// Back returns to the previous line at once, with no wait.
		Assert.Equal("Night falls over Alder Bay.", Line());
		Commands.Execute("send \"Panel Dialogue/Next\" OnClick", Harness.RunFor);
		Commands.Execute("send \"Panel Dialogue/Next\" OnClick", Harness.RunFor);
		// The two Nexts reach a line with a left portrait, whose texture is awaited before the
		// name and text are read.
		Harness.RunUntil(() => dialogue.leftCharTexture.mainTexture != null);
		Assert.Equal("Rowan Vale", dialogue.NameLabel.text);
		Assert.Equal("I'll take a look.", Line());

		// The next step waits for the tap on the last line.
		Harness.RunFor(2f);
		Assert.False(OnScreen("Panel Mission Info"));
		Commands.Execute("send \"Panel Dialogue/Next\" OnClick", Harness.RunFor);
		Harness.RunUntil(() => OnScreen("Panel Mission Info"));
		Assert.False(OnScreen("Panel Dialogue"));
		// The mission update is shown as the details with an Okay button in place of the story
		// button.
		Assert.NotNull(Commands.Find("Panel Mission Info/_OkayButton"));
		Assert.Null(Commands.Find("Panel Mission Info/_StoryButton"));

		Harness.RunFor(2f);
		// The advice popup waits for Okay rather than a timer, as the two idle seconds show.
		Assert.Null(Commands.Find("MessagePopup"));
		Commands.Execute("send \"Panel Mission Info/_OkayButton\" OnClick", Harness.RunFor);
		Harness.RunUntil(() => Commands.Find("MessagePopup") != null);
		Assert.Contains("titleLabel \"Hunter's Advice\"", Commands.Show());
		// The board has moved so that slot 103, Old Mill Library, is at the middle of the view.
		Transform board = Commands.Find("Map/Map Board").transform;
		Transform slot = Commands.Find("Map Board/Layer 1/Old Mill Library").transform;
		// Centring means the board's position is the negative of the slot's times the board's
		// scale, x from the slot and y from its parent, each within one decimal place.
		Assert.Equal(-slot.localPosition.x * board.localScale.x, board.localPosition.x, 1);
		Assert.Equal(-slot.parent.localPosition.y * board.localScale.y, board.localPosition.y, 1);

		Commands.Execute("send MessagePopup OnDismissClick", Harness.RunFor);
		Harness.RunUntil(() => Missions.IsReady());
	}

	[Fact]
	public void ClearingBonusShowsTheCashAndAethyrAndTheBonusAndLevelUpPanelsHoldTheScript()
	{
		Harness.SignIn();
		Commands.Execute("send \"Panel Navigation Bar/Map\" OnClick", Harness.RunFor);
		Harness.RunUntil(() => Missions.IsReady());
		PlayerManager player = SingletonMonoBehaviour<PlayerManager>.Instance;
		// Four replies for the next four RefreshStats calls: the bonus, a script, a level up, and
		// another script.
		Harness.Server.SetReply("Player", "RefreshStats", 200, "{\"success\": true, \"clearing_bonus\": {\"cash_bonus\": 250, \"aethyr_bonus\": 20}}");
		Harness.Server.SetReply("Player", "RefreshStats", 200, "{\"success\": true, " + ONE_LINE_SCRIPT + "}");
		Harness.Server.SetReply("Player", "RefreshStats", 200, "{\"success\": true, \"player\": {\"user_id\": 10001, \"level\": 6, \"exp\": 600, \"exp_max\": 800}}");
		Harness.Server.SetReply("Player", "RefreshStats", 200, "{\"success\": true, " + ONE_LINE_SCRIPT + "}");

		player.RefreshStats();
		Harness.RunUntil(() => OnScreen("Panel Clear Bonus"));
		string screen = Commands.Show();
		Assert.Contains("_cashLabel \"+ 250\"", screen);
		Assert.Contains("_aethyrLabel \"+ 20\"", screen);

		player.RefreshStats();
		Harness.RunFor(2f);
		// The script from the second reply is held while the bonus panel is up.
		Assert.False(OnScreen("Panel Dialogue"));
		int boards = Harness.Calls().FindAll(c => c == "Gameboard/GetGameboard").Count;
		// Rescan closes the panel and scans the board again, with no confirmation; the script waits for the new board.
		Commands.Execute("send \"Panel Clear Bonus/Rescan\" OnClick", Harness.RunFor);
		Harness.RunUntil(() => OnScreen("Panel Dialogue"));
		// Exactly one more GetGameboard call shows the rescan ran, and the held script then opens
		// its dialogue.
		Assert.Equal(boards + 1, Harness.Calls().FindAll(c => c == "Gameboard/GetGameboard").Count);
		Assert.Null(Commands.Find("ConfirmPopup"));
		Assert.Equal("The mill is quiet.", Line());
		Assert.False(OnScreen("Panel Clear Bonus"));
		Commands.Execute("send \"Panel Dialogue/Next\" OnClick", Harness.RunFor);
		Harness.RunUntil(() => Missions.IsReady());

		player.RefreshStats();
		Harness.RunUntil(() => OnScreen("Panel Level Up"));
		player.RefreshStats();
		Harness.RunFor(2f);
		// The level up panel holds the second script the same way until its OnOkay.
		Assert.False(OnScreen("Panel Dialogue"));
		Commands.Execute("send \"Panel Level Up\" OnOkay", Harness.RunFor);
		Harness.RunUntil(() => OnScreen("Panel Dialogue"));
	}
}
