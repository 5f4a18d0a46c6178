using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("Engine")]
public class HuntProbe
{
	readonly ITestOutputHelper mOut;
	public HuntProbe(ITestOutputHelper o) { mOut = o; }

	[Fact]
	public void Probe()
	{
		Harness.SignIn();
		Commands.Execute("send Map OnClick", Harness.RunFor);
		Harness.RunUntil(() => Commands.Find("Juniper Park") != null);
		Commands.Execute("tap \"Juniper Park\"", Harness.RunFor);
		Harness.RunFor(1f);
		mOut.WriteLine(Commands.Show());
		Commands.Execute("send huntButton OnClick", Harness.RunFor);
		Harness.RunUntil(() => Application.loadedLevelName == "HuntScene" && !SingletonMonoBehaviour<SceneManager>.Instance.IsLoadingLevel && Harness.Count<DDHuntMonster>() > 0);
		mOut.WriteLine(Commands.Show());
	}
}
