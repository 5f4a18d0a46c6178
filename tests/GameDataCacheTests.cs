using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The tables cached in the settings against the bundled ones: the cache is used only when its epoch is newer
/// than the bundle's (2026-01-01), and is deleted otherwise.
/// </summary>
[Collection("Engine")]
public class GameDataCacheTests
{
	const string CACHED_TABLE = "{\"ui_AppQuit_title\":\"Leave\"}";

	static GameDataManager StartWithCache(DateTime epoch)
	{
		Harness.Start();
		// Written as GameDataManager writes it: the epoch in the current culture.
		PlayerPrefs.SetString("GameDataEpoch", epoch.ToString());
		PlayerPrefs.SetString("GameDataDict_LocalizationDict", CACHED_TABLE);
		GameDataManager manager = SingletonMonoBehaviour<GameDataManager>.Instance;
		Harness.Frames(1);
		return manager;
	}

	[Fact]
	public void NewerCachedTablesReplaceTheBundledOnes()
	{
		GameDataManager manager = StartWithCache(new DateTime(2030, 1, 1));

		Assert.Equal("Leave", manager.LocalizationDict["ui_AppQuit_title"]);
		Assert.True(PlayerPrefs.HasKey("GameDataDict_LocalizationDict"));
	}

	[Fact]
	public void OlderCachedTablesAreDeletedAndTheBundledOnesStand()
	{
		GameDataManager manager = StartWithCache(new DateTime(2020, 1, 1));

		Assert.Equal("Quit", manager.LocalizationDict["ui_AppQuit_title"]);
		Assert.False(PlayerPrefs.HasKey("GameDataDict_LocalizationDict"));
	}
}
