using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("Engine")]
public class ShellScratch
{
	readonly ITestOutputHelper mOut;
	public ShellScratch(ITestOutputHelper o) { mOut = o; }

	[Fact]
	public void Scratch()
	{
		Harness.SignIn();
		Harness.Server.SetReply("Player", "RefreshStats", 200, "{\"success\": true, \"player\": {\"user_id\": 10001, \"energy\": 21, \"energy_max\": 25, \"energy_timer\": 180}}");
		Harness.RunUntil(() => Harness.Find<UILabel>("Status Bar/energyLabel").text == "21/25", 200f);
		mOut.WriteLine(Commands.Show());
	}
}
