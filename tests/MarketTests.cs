using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class MarketTests
{
	[Fact]
	public void Explore()
	{
		Harness.SignIn();
		string text = "";
		foreach (string c in File.ReadAllLines("/tmp/mk/cmds.txt"))
		{
			if (c == "show") { text += Commands.Show(); continue; }
			if (c.StartsWith("until ")) { Harness.RunUntil(() => Commands.Find(c.Substring(6)) != null, 20f); continue; }
			if (c.StartsWith("real ")) { for (int i = 0; i < int.Parse(c.Substring(5)); i++) { Harness.Frames(1); System.Threading.Thread.Sleep(20); } continue; }
			Commands.Execute(c, Harness.RunFor);
			text += "== " + c + "\n";
		}
		text += "\n--- log\n" + string.Join("\n", Harness.Log.Split('\n').Where(l => l.Contains("Exception") || l.Contains("rror") || l.Contains("   at ") || l.Contains("WS REQUEST") || l.Contains("Mobage")));
		File.WriteAllText("/tmp/mk/explore.txt", text);
	}
}
