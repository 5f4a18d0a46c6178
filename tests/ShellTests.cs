using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("Engine")]
public class ShellTests
{
	readonly ITestOutputHelper mOut;
	public ShellTests(ITestOutputHelper o) { mOut = o; }

	void Run(string c)
	{
		Commands.Execute(c, Harness.RunFor);
		Harness.RunFor(1f);
		mOut.WriteLine("== " + c);
		mOut.WriteLine(Commands.Show());
	}

	[Fact]
	public void Explore()
	{
		Harness.SignIn();
		foreach (string c in new[] { "send More OnClick", "send Settings OnClick", "send Switch OnClick", "key escape", "send Help OnClick", "send guideButton OnClick", "key escape", "key escape", "send Leaderboard OnClick", "send \"Web View Panel/Close\" OnClick", "key escape", "key escape" })
		{
			Run(c);
		}
		mOut.WriteLine("sound " + PlayerPrefs.GetInt("settings_sound") + " vol " + AudioListener.volume);
		Harness.Server.SetReply("Player", "RefreshStats", 200, "{\"success\": true, \"player\": {\"user_id\": 10001, \"level\": 6, \"exp\": 610, \"exp_max\": 810, \"health\": 110, \"health_max\": 110}}");
		SingletonMonoBehaviour<PlayerManager>.Instance.RefreshStats();
		Harness.RunFor(2f);
		Run("show");
		Run("send \"Panel Level Up/Okay\" OnClick");
		mOut.WriteLine("AFTER OKAY");
		mOut.WriteLine("PAUSE");Engine.SendPause(true);
		Engine.SendPause(false);
		Harness.RunFor(1f);
		mOut.WriteLine(Harness.Log);
	}
}
