using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class FriendsTests
{
	[Fact]
	public void Scratch()
	{
		MapTests.OpenMap();
		Commands.Execute("tap \"Ilsa Marr\"", Harness.RunFor);
		Harness.RunUntil(() => Commands.Find("Panel Player Commands/nameLabel") != null && Commands.Find("Panel Player Commands/nameLabel").GetComponent<UILabel>().text == "Ilsa Marr");
		Harness.RunFor(1f);
		System.IO.File.WriteAllText("/tmp/scratch/show1.txt", Commands.Show() + "\n" + string.Join("\n", Harness.Calls()));
		Commands.Execute("send commandGrid/friendButton OnClick", Harness.RunFor);
		Harness.RunFor(2f);
		System.IO.File.WriteAllText("/tmp/scratch/show2.txt", Commands.Show() + "\n" + string.Join("\n", Harness.Calls()) + "\n" + Harness.Log);
	}
}
