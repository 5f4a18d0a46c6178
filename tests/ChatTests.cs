/*
 * Each test drives MainScene's chat the way a player would: it taps through Commands, runs frames
 * until the UI shows what it waits for, then checks the labels against the Chat calls that
 * Harness.Server recorded. Sent rereads those recorded calls on every use, so counts and indexes
 * follow the order of calls within one run. OpenChat is the common start: it signs in afresh,
 * which resets the engine, the settings and the server's record, so no test sees another's calls.
 * The Engine collection makes these tests run one at a time on the shared static runtime.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// Chat from MainScene's chat tab: the preview of the newest global line, the chat panel's list, posting, the channel
/// switch, the sender's popup and the way to the token packages.
/// </summary>
[Collection("Engine")]
public class ChatTests
{
	/// <summary>
	/// Looked up by name on each read rather than kept, since each test starts a new run whose
	/// objects differ from the last.
	/// </summary>
	static DDChatPanRoot Chat
	{
		get { return Harness.Find<DDChatPanRoot>("Panel Chat"); }
	}

	static void Tap(string name)
	{
		// The quotes keep names with spaces, such as Chat Tab or Panel Chat/Hide, as one argument
		// of the send command.
		Commands.Execute("send \"" + name + "\" OnClick", Harness.RunFor);
	}

	static List<IReadOnlyDictionary<string, string>> Sent(string method)
	{
		// Builds a new list on each call from Harness.Server.Requests, so a RunUntil condition
		// that calls Sent sees calls that arrived since its last check; index 0 is the first call
		// of the method in this run.
		List<IReadOnlyDictionary<string, string>> forms = new List<IReadOnlyDictionary<string, string>>();
		foreach (GameServerRequest request in Harness.Server.Requests)
		{
			if (request.Service == "Chat" && request.Method == method)
			{
				forms.Add(request.Form);
			}
		}
		return forms;
	}

	/// <summary>Signs in, taps the chat tab and waits for the channel's messages to be listed.</summary>
	static void OpenChat()
	{
		Harness.SignIn();
		Tap("Chat Tab");
		// The panel can be on screen before the list is filled; waiting for a third row, Grid/002,
		// means the GetPosts reply has been listed.
		Harness.RunUntil(() => Showing("Panel Chat") && Commands.Find("Grid/002") != null);
	}

	/// <summary>Taps the channel popover's row that reads the label.</summary>
	static void TapChannelRow(string label)
	{
		// Every label under the popover's grid is compared, and a match sends OnClick to the
		// label's parent, the row itself, so two rows with the same text would both be clicked.
		foreach (UILabel row in Harness.Find<Transform>("Popover/_popGrid").GetComponentsInChildren<UILabel>())
		{
			if (row.text == label)
			{
				UICamera.Notify(row.transform.parent.gameObject, "OnClick", null);
			}
		}
	}

	[Fact]
	public void ThePreviewShowsTheNewestGlobalLineAndItsCount()
	{
		Harness.SignIn();
		// The count label is filled from the preview reply, so once it reads 2 the name and
		// message labels checked next come from the same reply.
		Harness.RunUntil(() => Text("Chat Tab/NewMessages") == "2 NEW MESSAGES");
		Assert.Equal("[FF6A4D]Mara Quill", Text("Chat Tab/PlayerName"));
		Assert.Equal("Looking for a duel. Any takers?", Text("Chat Tab/Message"));
		// In a fresh run no chat has been viewed yet, so the first preview asks from zero in both
		// parts of the time.
		IReadOnlyDictionary<string, string> asked = Sent("PreviewChannel")[0];
		Assert.Equal("global_chat", asked["channel"]);
		Assert.Equal("0", asked["since_s"]);
		Assert.Equal("0", asked["since_u"]);
		// The avatar texture arrives after the labels, so it gets a wait of its own.
		Harness.RunUntil(() => Harness.Find<UITexture>("Chat Tab/Avatar").mainTexture != null);
	}

	[Fact]
	public void ThePreviewAsksForWhatCameAfterTheNewestLineViewedAndPollsEvery120Seconds()
	{
		OpenChat();
		// Hiding the panel after the list has been seen sends a second preview that starts after
		// the newest line viewed.
		Tap("Panel Chat/Hide");
		Harness.RunUntil(() => Sent("PreviewChannel").Count == 2);
		Assert.Equal("1767225580", Sent("PreviewChannel")[1]["since_s"]);
		Assert.Equal("250000", Sent("PreviewChannel")[1]["since_u"]);
		// The seconds part of that time is also kept in PlayerPrefs under ChatSeconds, the same
		// value as since_s.
		Assert.Equal(1767225580, PlayerPrefs.GetInt("ChatSeconds"));

		// 110 s after the second preview no third one has gone out, and the next 15 s must bring
		// it, which brackets the 120 s poll.
		Harness.RunFor(110f);
		Assert.Equal(2, Sent("PreviewChannel").Count);
		Harness.RunUntil(() => Sent("PreviewChannel").Count == 3, 15f);
	}

	[Fact]
	public void TheChatListsTheChannelsMessagesWithNamesHavensTimesAndTitles()
	{
		OpenChat();
		Assert.Equal("global_chat", Sent("GetPosts")[0]["channel"]);
		Assert.Equal("[FF6A4D]Mara Quill", Text("Grid/000/PlayerName"));
		Assert.Equal("Duelist", Text("Grid/000/PlayerTitle"));
		// A sender with no haven still has a Guild label, set to empty text.
		Assert.Equal("", Text("Grid/000/Guild"));
		Assert.Equal("[F8F6A2]Ilsa Marr", Text("Grid/001/PlayerName"));
		Assert.Equal("Lantern Cafe", Text("Grid/001/Guild"));
		Assert.Equal("Rift opening by the old mill, anyone near?", Text("Grid/001/Message"));
		Assert.Equal("12-31   11:58:10P", Text("Grid/001/Timestamp"));
		Harness.RunUntil(() => Harness.Find<UITexture>("Grid/001/titleIcon").mainTexture != null);
		Assert.Equal("title_survivor.png", Harness.Find<UITexture>("Grid/001/titleIcon").mainTexture.name);
		Assert.Equal("Global Chat", Text("Panel Chat/_channelTitle"));
		// The balance is read through its label's path, while the cost label is read through the
		// panel's _tokenCost field.
		Assert.Equal("12", Text("Panel Chat/_tokenCount"));
		Assert.Equal("1 Token", Chat._tokenCost.text);
		Harness.RunUntil(() => Harness.Find<UITexture>("Grid/002/Avatar").mainTexture != null);
	}

	[Fact]
	public void APostGoesToTheChannelAndComesBackFirstWhileAnEmptySubmitOnlyRefreshes()
	{
		OpenChat();
		Commands.Execute("type \"Chat Input\" Anyone near the mill?", Harness.RunFor);
		// Submitted again before the reply: still one post, charged once.
		Commands.Execute("type \"Chat Input\" Anyone near the mill?", Harness.RunFor);
		// The new post is listed first at row 000; it only shows once the Post reply is in, so the
		// checks below see its effects.
		Harness.RunUntil(() => Text("Grid/000/Message") == "Anyone near the mill?");
		Assert.Equal("global_chat", Sent("Post")[0]["channel"]);
		Assert.Equal("Anyone near the mill?", Sent("Post")[0]["message"]);
		// The count going from 12 to 11 shows a single token charged for the two submits.
		Assert.Equal("11", Text("Panel Chat/_tokenCount"));
		Assert.Equal("", Harness.Find<UIInput>("Chat Input").text);
		Assert.Equal("[F8F6A2]Rowan Vale", Text("Grid/000/PlayerName"));
		// A fourth row exists: the three rows from opening plus the new post.
		Assert.NotNull(Commands.Find("Grid/003"));

		int refreshes = Sent("GetPosts").Count;
		// Submitting an empty input still asks the channel for its posts again, one more GetPosts,
		// but sends no Post.
		Commands.Execute("type \"Chat Input\" ", Harness.RunFor);
		Harness.RunUntil(() => Sent("GetPosts").Count == refreshes + 1);
		Harness.RunFor(1f);
		Assert.Single(Sent("Post"));
	}

	[Fact]
	public void SwitchingChannelListsThatChannelsMessagesAndCost()
	{
		OpenChat();
		// The server's tables set the haven channel's cost apart from the global one.
		JsonNode parameters = JsonNode.Parse(File.ReadAllText(Path.Combine(Resources.Folder, "GameData.json")))["response"]["content"]["GameParameterDict"];
		// Only a copy of the bundled GameParameterDict is changed, with the haven cost set to 2,
		// and the CheckTableVersion reply carries the whole copy.
		parameters["CHAT_TOKEN_COST_HAVEN"] = "2";
		Harness.Server.SetReply("Gameplay", "CheckTableVersion", 200, "{\"success\": true, \"system_epoch\": \"2026-01-01 00:00:00\", \"content\": {\"GameParameterDict\": " + parameters.ToJsonString() + "}}");
		// This flag makes GameDataManager check the tables again; the wait below makes sure the
		// cost of 2 is in before the channel is switched.
		SingletonMonoBehaviour<GameDataManager>.Instance.ReadyForCheckTableVersion = true;
		Harness.RunUntil(() => SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["CHAT_TOKEN_COST_HAVEN"].IntValue == 2);

		Tap("Panel Chat/Channel");
		// Two frames let the popover build its rows before TapChannelRow searches them.
		Harness.Frames(2);
		TapChannelRow("Haven Chat");
		// The second GetPosts is the haven channel's; the popover closing is awaited too, so the
		// title and cost checks see the switch done.
		Harness.RunUntil(() => Sent("GetPosts").Count == 2 && !Chat._channelPopover.gameObject.activeSelf);
		Harness.RunFor(1f);
		Assert.Equal("haven_chat", Sent("GetPosts")[1]["channel"]);
		Assert.Equal("Haven Chat", Text("Panel Chat/_channelTitle"));
		Assert.Equal("Haven Chat", Text("Panel Chat/Channel/label"));
		// The cost label now shows the haven cost of 2 set above.
		Assert.Equal("2 Token", Chat._tokenCost.text);
		Assert.Equal("[FF6A4D]Mara Quill", Text("Grid/000/PlayerName"));

		Commands.Execute("type \"Chat Input\" Meet at the cafe", Harness.RunFor);
		Harness.RunUntil(() => Sent("Post").Count == 1);
		// A post made after the switch goes to the haven channel.
		Assert.Equal("haven_chat", Sent("Post")[0]["channel"]);
	}

	[Fact]
	public void TappingAnothersMessageOpensTheirPopupButOnesOwnOpensNothing()
	{
		OpenChat();
		// Row 002 is the player's own message, so a second of frames passes without the popup.
		Tap("Grid/002");
		Harness.RunFor(1f);
		Assert.False(Showing("Panel Player Commands"));

		Tap("Grid/001");
		Harness.RunUntil(() => Showing("Panel Player Commands") && Text("Panel Player Commands/nameLabel") == "Ilsa Marr");
		// The popup's details are asked for with OtherPlayerInfo by the sender's user_id.
		Assert.Contains(Harness.Server.Requests, r => r.Method == "OtherPlayerInfo" && r.Form["user_id"] == "10002");
		// Ilsa shares the player's haven, so no haven invite; whisper, heal, hire, profile and block are offered.
		Assert.Null(Commands.Find("commandGrid/havenButton"));
		Assert.NotNull(Commands.Find("commandGrid/whisperButton"));
		Assert.NotNull(Commands.Find("commandGrid/blockButton"));
		Assert.Null(Commands.Find("commandGrid/battleButton"));

		Tap("Panel Player Commands/Close");
		Harness.RunUntil(() => !Showing("Panel Player Commands"));
		// Mara at row 000 has no haven, so unlike Ilsa her popup offers the invite.
		Tap("Grid/000");
		Harness.RunUntil(() => Showing("Panel Player Commands") && Text("Panel Player Commands/nameLabel") == "Mara Quill");
		Assert.NotNull(Commands.Find("commandGrid/havenButton"));
	}

	[Fact]
	public void TheTokenPackagesOpenFromTheChatAndABuyShowsInItsCount()
	{
		OpenChat();
		Tap("Panel Chat/Purchase More");
		// The first package row, _tokensGrid/1, is only tapped once it exists.
		Harness.RunUntil(() => Showing("Panel Chat Tokens") && Commands.Find("_tokensGrid/1") != null);
		Tap("_tokensGrid/1");
		Harness.RunUntil(() => !Showing("Panel Chat Tokens"));
		Assert.True(Showing("Panel Chat"));
		// The buy closes the tokens panel and returns to chat with the count raised from 12 to 22.
		Assert.Equal("22", Text("Panel Chat/_tokenCount"));
	}
}
