/*
 * Starts a fresh run with no server and lets one frame pass, then checks that the bundled tables
 * are ready and that an unknown localization key reads back as itself.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class GameDataTests
{
	[Fact]
	public void BundledTablesAreReadAtStart()
	{
		Harness.Start();
		GameDataManager manager = SingletonMonoBehaviour<GameDataManager>.Instance;
		Harness.Frames(1);

		Assert.True(manager.GameDataReady);
		Assert.Equal("No Connection", manager.LocalizationDict["UI_InternetRequired_title"]);
		Assert.Equal("ui_no_such_key", manager.LocalizationDict["ui_no_such_key"]);
	}
}
