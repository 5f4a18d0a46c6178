/*
 * Opens the map after signing in and checks the board drawn from the GetGameboard reply, the
 * request that fetches it, the rescan that replaces it and the gestures that move and zoom it.
 * Rescan tests let the first board settle for two seconds, set the server's next GetGameboard
 * reply to one of the JSON boards declared here, confirm the rescan popup and check the redrawn
 * board: other places, a cleared board whose hunt and rift play their end, or another world with
 * its own texture. Board looks up the board's transform each time it is read, so each check sees
 * the values after the last gesture.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Harness;

[Collection("Engine")]
public class MapTests
{
	/// <summary>A board of two other places, as a rescan finds it.</summary>
	const string OTHER_BOARD = "{\"success\": true, \"gameboard\": {\"gameboard_id\": 9002, \"world\": \"real\", \"slots\": [" +
		"{\"gameboard_slot_id\": 111, \"slot_type_id\": \"Locn\", \"reference_id\": 211, \"description\": \"Riverside Commons\", \"building_set_id\": \"real\", \"building_id\": \"park\", \"position\": 1}," +
		"{\"gameboard_slot_id\": 112, \"slot_type_id\": \"Locn\", \"reference_id\": 212, \"description\": \"Dockside Pub\", \"building_set_id\": \"real\", \"building_id\": \"tavern\", \"position\": 6}" +
		"], \"activities_by_slot\": {}, \"folk\": [], \"decor\": []}}";

	/// <summary>The same board, its world turned to the other one.</summary>
	const string OTHER_WORLD = "{\"success\": true, \"gameboard\": {\"gameboard_id\": 9001, \"world\": \"other\", \"slots\": [" +
		"{\"gameboard_slot_id\": 103, \"slot_type_id\": \"Locn\", \"reference_id\": 203, \"description\": \"Old Mill Library\", \"building_set_id\": \"real\", \"building_id\": \"library\", \"position\": 2}" +
		"], \"activities_by_slot\": {}, \"folk\": [], \"decor\": []}}";

	/// <summary>The same board after its hunt was won and its rift closed: the park and the library, nothing on them.</summary>
	const string CLEARED_BOARD = "{\"success\": true, \"gameboard\": {\"gameboard_id\": 9001, \"world\": \"real\", \"slots\": [" +
		"{\"gameboard_slot_id\": 102, \"slot_type_id\": \"Locn\", \"reference_id\": 202, \"description\": \"Juniper Park\", \"building_set_id\": \"real\", \"building_id\": \"park\", \"position\": 1}," +
		"{\"gameboard_slot_id\": 103, \"slot_type_id\": \"Locn\", \"reference_id\": 203, \"description\": \"Old Mill Library\", \"building_set_id\": \"real\", \"building_id\": \"library\", \"position\": 2}" +
		"], \"activities_by_slot\": {}, \"folk\": [], \"decor\": []}}";

	/// <summary>Signs in and shows the map (the news may come first), with the stand-in's board drawn.</summary>
	internal static void OpenMap()
	{
		Harness.SignIn();
		Commands.Execute("send Map OnClick", Harness.RunFor);
		// A place's object appearing means the board has been drawn, not just the map panel
		// opened.
		Harness.RunUntil(() => Commands.Find("Juniper Park") != null);
	}

	static Transform Board
	{
		get { return Commands.Find("Map/Map Board").transform; }
	}

	[Fact]
	public void BoardIsDrawnFromTheGameboardOfTheDevicesPlaceAndTheVenuesNearIt()
	{
		OpenMap();

		// The first board request sends the device's latitude and longitude as strings and no
		// force_new, unlike a rescan.
		GameServerRequest request = Requests("Gameboard", "GetGameboard")[0];
		Assert.Equal("45.52", request.Form["latitude"]);
		Assert.Equal("-122.68", request.Form["longitude"]);
		Assert.False(request.Form.ContainsKey("force_new"));
		// The foursquare_data field holds a JSON venue search reply; its venues list has 15
		// entries, the nearest first, each with its categories.
		JSONObject venues = new JSONObject(request.Form["foursquare_data"])["response"]["venues"];
		Assert.Equal(15, venues.list.Count);
		JSONObject nearest = (JSONObject)venues.list[0];
		Assert.Equal("Lantern Cafe", nearest["name"].str);
		Assert.Equal("cafe", ((JSONObject)nearest["categories"].list[0])["id"].str);

		string screen = Commands.Show();
		Assert.Contains("Lantern Cafe sprite=bld_cafe", screen);
		Assert.Contains("Juniper Park sprite=bld_park", screen);
		Assert.Contains("Old Mill Library sprite=bld_library", screen);
		Assert.Contains("Ferryman's Tavern sprite=bld_tavern", screen);
		Assert.Contains("Copperleaf Museum sprite=bld_museum", screen);
		// The counters reflect this board: one hunt and one open rift, the hunt shown by its
		// monster's thumbnail.
		Assert.Contains("Hunt Count \"1 Hunts Remaining\"", screen);
		Assert.Contains("Rift Count \"1 Rifts Open\"", screen);
		Assert.Contains("monster texture=mon_ghoul_thumb.png", screen);
		Assert.Equal(3, Harness.Count<MapCloud>());
		Assert.Contains("Ilsa Marr", screen);
		Assert.Contains("Mara Quill", screen);
		// The name label of the place nearest the view's centre, and the mission place's marker.
		Assert.Contains("nameLabel \"Copperleaf Museum\"", screen);
		// Only the mission place carries an indicator.
		Assert.True(Commands.Find("4Copperleaf Museum_indicator") != null);
		Assert.Null(Commands.Find("0Lantern Cafe_indicator"));
	}

	[Fact]
	public void TapOnASlotFocusesItAndOpensItsLocationPanel()
	{
		OpenMap();

		Commands.Execute("tap \"Juniper Park\"", Harness.RunFor);
		// The extra second lets the board's move and zoom to the tapped place finish before
		// positions are read.
		Harness.RunFor(1f);

		// Juniper Park stands at (450, 500) on the board: zoomed to 1.5, 200 above it at the centre.
		Assert.Equal(new Vector3(1.5f, 1.5f, 1f), Board.localScale);
		// The x is -450 × 1.5 = -675 and the y is -(500 + 200) × 1.5 = -1050; z stays at 50.
		Assert.Equal(new Vector3(-675f, -1050f, 50f), Board.localPosition);
		// The position LocationManager keeps follows the board, so the map can come back to it.
		Assert.Equal(Board.localPosition, LocationManager.Instance.CurrentMapPosition);
		// The avatar stands 100 to the right of the place, at the same height.
		Assert.Equal(new Vector3(550f, 500f, 3.5f), Commands.Find("Map Board/Avatar").transform.localPosition);
		Assert.Equal("Juniper Park", Harness.Find<UILabel>("Panel Location/locationName").text);
		// The Rescan button is not shown while the location panel is open.
		Assert.Null(Commands.Find("Panel Map/Rescan"));
	}

	[Fact]
	public void RescanAsksFirstThenFetchesANewBoardAndRedrawsIt()
	{
		OpenMap();
		// The first board is left to settle before the next reply is set, so the new reply serves
		// only the rescan.
		Harness.RunFor(2f);
		Harness.Server.SetReply("Gameboard", "GetGameboard", 200, OTHER_BOARD);

		Commands.Execute("send Rescan OnClick", Harness.RunFor);
		Harness.RunFor(0.5f);
		Assert.Contains("Are you sure you want to scan for a new map?", Commands.Show());
		// Rescan asks first: before the confirmation there is still only the one board request.
		Assert.Single(Requests("Gameboard", "GetGameboard"));

		Commands.Execute("send ConfirmPopup OnConfirmClick", Harness.RunFor);
		Harness.RunUntil(() => Commands.Find("Riverside Commons") != null);
		Harness.RunFor(2f);

		GameServerRequest rescan = Requests("Gameboard", "GetGameboard")[1];
		// A rescan sends force_new as "1", with the same latitude and the venue data again.
		Assert.Equal("1", rescan.Form["force_new"]);
		Assert.Equal("45.52", rescan.Form["latitude"]);
		Assert.Contains("Juniper Park", rescan.Form["foursquare_data"]);
		string screen = Commands.Show();
		Assert.Contains("Riverside Commons sprite=bld_park", screen);
		Assert.Contains("Dockside Pub sprite=bld_tavern", screen);
		Assert.DoesNotContain("Lantern Cafe", screen);
		// The new board has no hunt, so the hunt activity is gone, the count reads 0, and the
		// refresh overlay is lifted.
		Assert.DoesNotContain("Hunt Activity", screen);
		Assert.Contains("Hunt Count \"0 Hunts Remaining\"", screen);
		Assert.Null(Commands.Find("Refresh Overlay"));
	}

	[Fact]
	public void FailedRescanLiftsTheOverlayAndLetsThePlayerRescanAgain()
	{
		OpenMap();
		Harness.RunFor(2f);
		Harness.Server.SetReply("Gameboard", "GetGameboard", 200, "{\"success\": false, \"messages\": [\"No board here.\"]}");

		Commands.Execute("send Rescan OnClick", Harness.RunFor);
		Commands.Execute("send ConfirmPopup OnConfirmClick", Harness.RunFor);
		Harness.RunUntil(() => Commands.Show().Contains("No board here."));
		Harness.RunFor(2f);

		// The overlay is lifted even when the board request fails, so after the message is
		// dismissed Rescan asks again.
		Assert.Null(Commands.Find("Refresh Overlay"));
		Commands.Execute("send MessagePopup OnDismissClick", Harness.RunFor);
		Commands.Execute("send Rescan OnClick", Harness.RunFor);
		Assert.Contains("Are you sure you want to scan for a new map?", Commands.Show());
	}

	[Fact]
	public void AHuntAndARiftGoneFromTheSameBoardPlayTheirEndAndLeaveIt()
	{
		OpenMap();
		Harness.RunFor(2f);
		Harness.Server.SetReply("Gameboard", "GetGameboard", 200, CLEARED_BOARD);

		Commands.Execute("send Rescan OnClick", Harness.RunFor);
		Commands.Execute("send ConfirmPopup OnConfirmClick", Harness.RunFor);
		// The nearest place vanishing marks that the cleared board has been drawn.
		Harness.RunUntil(() => Commands.Find("Lantern Cafe") == null);

		// Drawn once more for their end, then gone: the hunt shakes and fades, the rift shows its closing.
		Assert.Contains("Hunt Count \"0 Hunts Remaining\"", Commands.Show());
		Assert.NotNull(Commands.Find("Hunts/Hunt Activity"));
		Assert.Equal(1, Harness.Count<MapHuntAnimation>());
		Assert.Equal(1, Harness.Count<MapRiftAnimation>());
		// The rift's closing effect shows within five seconds; then both animations remove
		// themselves along with the hunt activity.
		Harness.RunUntil(() => Commands.Find("Rift Effect/Rift Close") != null, 5f);
		Harness.RunUntil(() => Harness.Count<MapHuntAnimation>() == 0 && Harness.Count<MapRiftAnimation>() == 0, 5f);
		Assert.Null(Commands.Find("Hunts/Hunt Activity"));
	}

	[Fact]
	public void RescanIntoTheOtherWorldBlursThenDrawsItsTexture()
	{
		OpenMap();
		Harness.RunFor(2f);
		// The board's texture follows the board's world: the first board's world is real, and
		// OTHER_WORLD's is other, shown with the second texture.
		Assert.Contains("Board texture=worldTextures0", Commands.Show());
		Harness.Server.SetReply("Gameboard", "GetGameboard", 200, OTHER_WORLD);

		Commands.Execute("send Rescan OnClick", Harness.RunFor);
		Commands.Execute("send ConfirmPopup OnConfirmClick", Harness.RunFor);
		Harness.RunUntil(() => Commands.Find("Juniper Park") == null);
		// Right after the redraw starts the mission manager is not ready; the blur lasts until
		// IsReady(true), within ten seconds.
		Assert.False(SingletonMonoBehaviour<MissionManager>.Instance.IsReady(true));
		Harness.RunUntil(() => SingletonMonoBehaviour<MissionManager>.Instance.IsReady(true), 10f);

		string screen = Commands.Show();
		Assert.Contains("Board texture=worldTextures1", screen);
		Assert.Contains("Old Mill Library sprite=bld_library", screen);
		Assert.Null(Commands.Find("Refresh Overlay"));
	}

	[Fact]
	public void WithoutTheDevicesLocationTheBoardIsAskedAtZeroWithoutVenuesAndThePlayerIsToldToTurnItOn()
	{
		// The game starts from LoadingScene with a saved user id instead of Harness.SignIn; the
		// request checked below carries no device location.
		Harness.Start(server: true);
		PlayerPrefs.SetInt("user_id", 10001);
		Engine.LoadSceneNow("LoadingScene", false);
		Harness.RunUntil(() => Requests("Gameboard", "GetGameboard").Count == 1, 60f);
		Harness.RunUntil(() => Commands.Show().Contains("turn Location Services ON"));

		GameServerRequest request = Requests("Gameboard", "GetGameboard")[0];
		// With no location, latitude and longitude are sent as "0" and no venue data is sent at
		// all.
		Assert.Equal("0", request.Form["latitude"]);
		Assert.Equal("0", request.Form["longitude"]);
		Assert.False(request.Form.ContainsKey("foursquare_data"));
	}

	/// <summary>A gesture typed as the host takes it, on the board's place on the screen, and the time it takes.</summary>
	static void Gesture(string gesture, string move = "")
	{
		// The command reads, for example, drag "Map Board" 40 30; a gesture with no move ends in a
		// space. The second that follows lets the board settle.
		Commands.Execute(gesture + " \"Map Board\" " + move, Harness.RunFor);
		Harness.RunFor(1f);
	}

	[Fact]
	public void DragPansAndDoubleAndTwoFingerTapsZoomTheBoardWithinItsLimits()
	{
		OpenMap();

		// At scale 0.5 the 3200x2400 board is 1600x1200 on a 640x960 view: x within ±480, y within -240..300.
		Gesture("drag", "40 30");
		Assert.Equal(new Vector3(40f, 30f, 50f), Board.localPosition);
		Assert.Contains("Map Board position=(40, 30) scale=0.5", Commands.Show());
		// A further 1000, 700 from (40, 30) would reach (1040, 730); both are held at the limits,
		// 480 and 300.
		Gesture("drag", "1000 700");
		Assert.Equal(new Vector3(480f, 300f, 50f), Board.localPosition);
		// -2000, -1600 from there passes both lower limits and stops at -480, -240.
		Gesture("drag", "-2000 -1600");
		Assert.Equal(new Vector3(-480f, -240f, 50f), Board.localPosition);
		Assert.Equal(Board.localPosition, LocationManager.Instance.CurrentMapPosition);

		// A double tap zooms in by half up to 1.5, a two-finger tap out down to 0.25.
		Gesture("doubletap");
		// 0.5 × 1.5 = 0.75. Three more taps go to 1.125, then 1.6875 held at 1.5, then 1.5 again.
		Assert.Equal(0.75f, Board.localScale.x, 3);
		for (int i = 0; i < 3; i++)
		{
			Gesture("doubletap");
		}
		Assert.Equal(1.5f, Board.localScale.x, 3);
		for (int i = 0; i < 5; i++)
		{
			Gesture("twofingertap");
		}
		// Five two-finger taps from 1.5 are enough to reach the 0.25 floor, where the scale stops;
		// the checks compare to three decimals.
		Assert.Equal(0.25f, Board.localScale.x, 3);
	}
}
