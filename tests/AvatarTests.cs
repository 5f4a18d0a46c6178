using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class AvatarTests
{
	static void Dump(string file)
	{
		System.IO.File.WriteAllText("/tmp/avatar18/" + file, Commands.Show() + "\n----\n" + string.Join("\n", Harness.Calls()) + "\n----\n" + Harness.Log);
	}

	[Fact]
	public void Explore()
	{
		Harness.SignIn();
		Commands.Execute("send More OnClick", Harness.RunFor);
		Harness.RunFor(1f);
		Commands.Execute("send Profile OnClick", Harness.RunFor);
		Harness.RunFor(3f);
		Dump("profile.txt");
		Commands.Execute("send TitlesButton OnClick", Harness.RunFor);
		Harness.RunFor(3f);
		Dump("titles.txt");
		Commands.Execute("send Hunt OnClick", Harness.RunFor);
		Harness.RunFor(1f);
		Dump("titles2.txt");
		Commands.Execute("send titleCell OnClick", Harness.RunFor);
		Harness.RunFor(2f);
		Dump("titles3.txt");
		GameObject back = Commands.Find("Panel Titles/Back");
		string path = ""; for (Transform t = back.transform; t != null; t = t.parent) path = t.name + "/" + path;
		Console.WriteLine("BACK PATH " + path + " node=" + (back.GetComponent<NavigationButton>() == null ? "nobutton" : (back.GetComponent<NavigationButton>().node == null ? "null" : "set")));
		Commands.Execute("send \"Panel Titles/Back\" OnClick", Harness.RunFor);
		Harness.RunFor(2f);
		Dump("titles4.txt");
		Commands.Execute("send AvatarButton OnClick", Harness.RunFor);
		Harness.RunFor(5f);
		Dump("avatar.txt");
		Commands.Execute("send 000001 OnClick", Harness.RunFor);
		Harness.RunFor(1f);
		Dump("avatar1.txt");
		Commands.Execute("send itemOnBtn OnClick", Harness.RunFor);
		Harness.RunFor(2f);
		Dump("avatar2.txt");
		Commands.Execute("send itemBuyBtn OnClick", Harness.RunFor);
		Harness.RunFor(2f);
		Dump("avatar3.txt");
		Commands.Execute("send Closet OnClick", Harness.RunFor);
		Harness.RunFor(1f);
		Commands.Execute("send Accessories OnClick", Harness.RunFor);
		Harness.RunFor(1f);
		Dump("avatar4.txt");
		Commands.Execute("send 000001 OnClick", Harness.RunFor);
		Harness.RunFor(1f);
		Commands.Execute("send itemOnBtn OnClick", Harness.RunFor);
		Harness.RunFor(2f);
		Dump("avatar5.txt");
		Commands.Execute("send Save OnClick", Harness.RunFor);
		Harness.RunFor(6f);
		Dump("avatar6.txt");
	}
}
