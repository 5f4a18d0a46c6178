using UnityEngine;
using Xunit;

[Collection("Engine")]
public class MapScratch
{
	static void Dump(string name)
	{
		System.IO.File.WriteAllText("/tmp/mapdev/" + name + ".txt", Commands.Show());
	}

	[Fact]
	public void MapScratchHaven()
	{
		MapTests.OpenMap();
		LocationManager.Instance.HavenLeave(PlayerManager.Instance.CurrentPlayer.Haven);
		Harness.RunUntil(() => PlayerManager.Instance.CurrentPlayer.Haven == null);
		Commands.Execute("tap \"Juniper Park\"", Harness.RunFor);
		Harness.RunFor(1f);
		Dump("h1");
		var hb = Commands.Find("havenButton");
		System.IO.File.WriteAllText("/tmp/mapdev/hb.txt", hb.transform.parent.name + "/" + hb.transform.parent.parent.name + " active=" + hb.activeInHierarchy);
		Commands.Execute("send havenSection/havenButton OnClick", Harness.RunFor);
		Harness.RunFor(1f);
		Dump("h2");
		Commands.Execute("send \"Panel Haven Action/actionButton\" OnClick", Harness.RunFor);
		Harness.RunFor(1f);
		Harness.RunFor(3f);
		Dump("h3");
		System.IO.File.WriteAllText("/tmp/mapdev/log3.txt", Harness.Log);
	}

	[Fact]
	public void MapScratchFaction()
	{
		MapTests.OpenMap();
		Commands.Execute("send More OnClick", Harness.RunFor);
		Commands.Execute("send Faction OnClick", Harness.RunFor);
		Harness.RunFor(1f);
		Dump("f1");
		Commands.Execute("send umberWulfFactionBtn OnClick", Harness.RunFor);
		Harness.RunFor(1f);
		Dump("f2");
		Commands.Execute("send changeBtn OnClick", Harness.RunFor);
		Harness.RunFor(2f);
		Dump("f3");
		Commands.Execute("send umberWulfFactionBtn OnClick", Harness.RunFor);
		Harness.RunFor(1f);
		Commands.Execute("send leaveBtn OnClick", Harness.RunFor);
		Harness.RunFor(2f);
		Dump("f4");
		Commands.Execute("send \"Panel Faction/Close\" OnClick", Harness.RunFor);
		Harness.RunFor(1f);
		Dump("f5");
		System.IO.File.WriteAllText("/tmp/mapdev/log4.txt", Harness.Log);
	}
}
