using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class NewsTests
{
	static void Dump(string file)
	{
		File.WriteAllText("/tmp/n/" + file, Commands.Show() + "\n" + string.Join(",", Harness.Calls()) + "\n----LOG\n" + Harness.Log);
	}

	[Fact]
	public void Scratch()
	{
		Harness.SignIn();
		Harness.RunFor(2f);
		Dump("show.txt");
		Commands.Execute("send N006/revengeButton OnClick", Harness.RunFor);
		Harness.RunFor(5f);
		Dump("revenge.txt");
	}

	[Fact]
	public void Scratch2()
	{
		Harness.SignIn();
		Harness.RunFor(2f);
		Commands.Execute("send N010/joinButton OnClick", Harness.RunFor);
		Harness.RunFor(3f);
		Dump("invite.txt");
		Commands.Execute("send \"Panel Haven/leaveButton\" OnClick", Harness.RunFor);
		Harness.RunFor(3f);
		Dump("invite2.txt");
	}

	[Fact]
	public void Scratch3()
	{
		Harness.SignIn();
		Harness.RunFor(2f);
		Commands.Execute("send N011/playerButton OnClick", Harness.RunFor);
		Harness.RunFor(3f);
		Dump("friend.txt");
	}

	[Fact]
	public void Scratch4()
	{
		Harness.SignIn();
		Harness.RunFor(2f);
		Commands.Execute("send N003/linkButton OnClick", Harness.RunFor);
		Harness.RunFor(3f);
		Dump("announce.txt");
	}

	[Fact]
	public void Scratch5()
	{
		Harness.SignIn();
		Harness.RunFor(2f);
		Commands.Execute("send N001 OnClick", Harness.RunFor);
		Harness.RunFor(3f);
		Dump("banner.txt");
		Commands.Execute("send \"Panel News/mobageButton\" OnClick", Harness.RunFor);
		Harness.RunFor(1f);
		Dump("mobage.txt");
	}
}
