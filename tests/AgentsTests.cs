using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Harness;

[Collection("Engine")]
public class AgentsTests
{
	static void Tap(string path)
	{
		Commands.Execute("send \"" + path + "\" OnClick", Harness.RunFor);
	}

	/// <summary>Waits for the screen, and a little more: its buttons listen from their Start, a frame after they appear.</summary>
	static void WaitFor(Func<bool> shown)
	{
		Harness.RunUntil(shown);
		Harness.RunFor(0.5f);
	}

	/// <summary>Sends the tap and waits for the reply of the call that it makes, and for the Agent/List that follows it.</summary>
	static void TapAndWaitForList(string path, string service, string method)
	{
		int calls = Requests(service, method).Count;
		int lists = Requests("Agent", "List").Count;
		Tap(path);
		Harness.RunUntil(() => Requests(service, method).Count > calls && Requests("Agent", "List").Count > lists);
		Harness.RunFor(0.5f);
	}

	/// <summary>The menu's agent screen: the assigned agents, listed once it opens.</summary>
	static void OpenAgentsFromMenu()
	{
		Harness.SignIn();
		Tap("Panel Navigation Bar/More");
		Tap("Panel More/Agents");
		WaitFor(() => Text("Panel Agents/grid/gridCell/nameLbl") != null);
	}

	/// <summary>An Agent/List reply with one agent, at a location (id and name) or free (locationId 0).</summary>
	static string AgentList(int agentId, string name, string type, int locationId, string locationName, DateTime lastCollected, DateTime fullTime, int fullAmount)
	{
		string location = locationId == 0 ? string.Empty : "\"location\": {\"location_id\": " + locationId + ", \"name\": \"" + locationName + "\"}, ";
		return "{\"success\": true, \"content\": {\"agents\": [{\"agent_user_id\": " + agentId + ", \"user_id\": " + agentId + ", \"name\": \"" + name + "\", \"type\": \"" + type + "\", " + location +
			"\"agent_skills\": {\"cash\": {\"level\": 2, \"xp\": 140}, \"aethyr\": {\"level\": 2, \"xp\": 120}}, \"full_time\": \"" + fullTime.ToString("yyyy-MM-dd HH:mm:ss") +
			"\", \"last_collected\": \"" + lastCollected.ToString("yyyy-MM-dd HH:mm:ss") + "\", \"full_amount\": " + fullAmount + "}]}}";
	}

	[Fact]
	public void HiringAtALocationWithoutAnAgentAssignsAFreeAgentThereAndItsAgentButtonThenManagesIt()
	{
		MapTests.OpenMap();
		LocationPanelTests.OpenLocation("Lantern Cafe");
		Tap("Panel Location/agentButton");
		WaitFor(() => Text("Panel Agent Hire/grid/gridCell/nameLbl") != null);

		// Only the free agent is offered, with its skill levels; Juno Hask works at Juniper Park.
		string screen = Commands.Show();
		Assert.Contains("nameLbl \"Pell Dunmore\"", screen);
		Assert.DoesNotContain("Juno Hask", screen);
		Assert.Equal("[2]", Text("gridCell/levelDemonStalker"));
		Assert.Equal("[2]", Text("gridCell/levelStreetMage"));
		Assert.Equal("Level: 2", Text("Panel Agent Hire/levelLabel"));

		Tap("gridCell/assignButton");
		WaitFor(() => Text("Panel Agent Manage/agentName") == "Pell Dunmore");
		Assert.Equal("Lantern Cafe", Text("Panel Agent Manage/locationName"));
		// Not yet a Demon Stalker or a Street Mage: the player picks one.
		Assert.Equal(string.Empty, Text("Panel Agent Manage/agentType"));

		// The server's list after the hire has the agent working there, two hours from full.
		DateTime now = DateTime.UtcNow;
		Harness.Server.SetReply("Agent", "List", 200, AgentList(10005, "Pell Dunmore", "cash", 201, "Lantern Cafe", now.AddHours(-1), now.AddHours(2), 90));
		TapAndWaitForList("Panel Agent Manage/hireCashAgent", "Agent", "Assign");

		GameServerRequest assign = Requests("Agent", "Assign")[0];
		Assert.Equal("10005", assign.Form["agent_id"]);
		Assert.Equal("201", assign.Form["location_id"]);
		Assert.Equal("cash", assign.Form["type"]);
		Assert.Null(Commands.Find("Panel Agent Hire/grid/gridCell"));

		Tap("Panel Agent Manage/Close");
		Tap("Panel Agent Hire/Close");
		LocationPanelTests.OpenLocation("Lantern Cafe");
		Tap("Panel Location/agentButton");
		WaitFor(() => Showing("Panel Agent Manage"));

		Assert.False(Showing("Panel Agent Hire"));
		Assert.Equal("Pell Dunmore", Text("Panel Agent Manage/agentName"));
		Assert.Equal("Lantern Cafe", Text("Panel Agent Manage/locationName"));
		Assert.Equal("Demon Stalker", Text("Panel Agent Manage/agentType"));
		Assert.StartsWith("1:59:", Text("Panel Agent Manage/collectionCountdown"));
		Assert.Equal("30/90", Text("Panel Agent Manage/agentCollectionPercentage"));
	}

	[Fact]
	public void CollectingFromTheMenusAgentScreenPaysThePlayerAndAnUpgradeIsAnnounced()
	{
		OpenAgentsFromMenu();

		// Juno Hask's time is up: her cell shows the full amount and no countdown.
		Assert.Equal("Juno Hask", Text("gridCell/nameLbl"));
		Assert.Equal("Juniper Park", Text("gridCell/location"));
		Assert.Equal("Demon Stalker", Text("gridCell/type"));
		Assert.Equal("300/300", Text("gridCell/agentProgressLabel"));
		Assert.Null(Commands.Find("gridCell/timeRemaining"));
		Assert.Null(Commands.Find("Pell Dunmore"));
		Assert.Equal("2.5K", Text("Status Bar/cashLabel"));

		TapAndWaitForList("gridCell/collectButton", "Agent", "Collect");

		GameServerRequest collect = Requests("Agent", "Collect")[0];
		Assert.Equal("10006", collect.Form["agent_id"]);
		Assert.Equal("0", collect.Form["on_map"]);
		Assert.Equal(2800, PlayerManager.Instance.CurrentPlayer.Cash);
		Assert.Equal("2.8K", Text("Status Bar/cashLabel"));
		Assert.Null(Commands.Find("MessagePopup"));

		Harness.Server.SetReply("Agent", "Collect", 200, "{\"success\": true, \"content\": {\"agent_upgrade\": true}}");
		TapAndWaitForList("gridCell/collectButton", "Agent", "Collect");
		Assert.Equal("your agent has upgraded!", Text("MessagePopup/messageLabel"));
	}

	[Fact]
	public void RetiringAnAgentSendsTypeNoneAtItsLocationAndFreesIt()
	{
		OpenAgentsFromMenu();
		Tap("gridCell/manageButton");
		WaitFor(() => Text("Panel Agent Manage/agentName") == "Juno Hask");
		Assert.Equal("Juniper Park", Text("Panel Agent Manage/locationName"));

		DateTime now = DateTime.UtcNow;
		Harness.Server.SetReply("Agent", "List", 200, AgentList(10006, "Juno Hask", "NONE", 0, null, now, now, 0));
		TapAndWaitForList("Panel Agent Manage/retireButton", "Agent", "Assign");

		GameServerRequest retire = Requests("Agent", "Assign")[0];
		Assert.Equal("10006", retire.Form["agent_id"]);
		Assert.Equal("202", retire.Form["location_id"]);
		Assert.Equal("NONE", retire.Form["type"]);
		Assert.Null(Commands.Find("Panel Agents/grid/gridCell"));
		Assert.Equal("0/2", Text("Panel Agents/numAgents"));
		Assert.Null(AgentsManager.Instance.GetAgentByLocation(202));
	}
}
