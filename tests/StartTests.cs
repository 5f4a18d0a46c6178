using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class StartTests
{
	[Fact]
	public void LoadingSceneReachesLoadGameAfterTheIntroMovie()
	{
		Harness.Launch();
		UILabel version = Harness.Find<UILabel>("Loading/versionLabel");

		// Start plays the intro movie and stops: LoadGame waits for the player to come back from it.
		Harness.Frames(1);
		Assert.Equal(string.Empty, version.text);

		Harness.Frames(2);
		Assert.Equal("1.0.5", version.text);
		Assert.Equal("You Find Yourself In A Dangerous And Unforgiving World...", Harness.Find<UILabel>("Loading/loadingLabel").text);

		// Coming back to the app while it loads does not start the load again.
		Commands.Execute("pause", Harness.RunFor);
		Commands.Execute("resume", Harness.RunFor);
		Harness.Frames(3);
		Assert.Single(Regex.Matches(Harness.Log, "No save file found"));
	}

	[Fact]
	public void ManagersExistOnceAcrossASceneChange()
	{
		Harness.Launch();
		Harness.Frames(3);

		SingletonMonoBehaviour<SceneManager>.Instance.LoadLevel("LoginScene", true, 0.1f);
		Harness.RunUntil(() => !SingletonMonoBehaviour<SceneManager>.Instance.IsLoadingLevel);
		// The transition's overlay fades out, then takes itself away.
		Harness.RunUntil(() => Harness.Count<TransitionLoader>() == 0);

		Assert.Equal("LoginScene", Application.loadedLevelName);
		Assert.Equal(1, Harness.Count<SessionManager>());
		Assert.Equal(1, Harness.Count<WebServiceManager>());
		Assert.Equal(1, Harness.Count<GameDataManager>());
		Assert.Equal(1, Harness.Count<DDLoadingScript>());
	}
}
