// The start: does the engine's part for the game. It registers the scenes, loads the first one (LoadingScene) and
// runs the frames in real time, taking the player's taps as typed commands from standard input (see Commands).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	const float FRAME = 1f / 30f;

	public static void Main(string[] args)
	{
		Scenes.Register();
		Engine.LoadSceneNow("LoadingScene", false);

		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				lines.Add(line);
			}
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double last = 0.0;
		double waitUntil = 0.0;
		while (!Application.Quitting)
		{
			string line;
			if (clock.Elapsed.TotalSeconds >= waitUntil && lines.TryTake(out line))
			{
				if (!Commands.Execute(line, seconds => waitUntil = clock.Elapsed.TotalSeconds + seconds))
				{
					break;
				}
				continue;
			}
			if (lines.IsCompleted && clock.Elapsed.TotalSeconds >= waitUntil)
			{
				break;
			}
			double now = clock.Elapsed.TotalSeconds;
			Engine.Frame((float)Math.Min(now - last, 0.1));
			last = now;
			double sleep = FRAME - (clock.Elapsed.TotalSeconds - now);
			if (sleep > 0)
			{
				Thread.Sleep(TimeSpan.FromSeconds(sleep));
			}
		}
	}
}

/// <summary>The build's scene list: the scenes the game loads by name, described in the files of Scenes/.</summary>
public static class Scenes
{
	public static void Register()
	{
		// The game's assembly holds the scripts that the scenes name.
		typeof(DDLoadingScript).Assembly.GetTypes();
		Views.RegisterScenes(Path.Combine(AppContext.BaseDirectory, "Scenes"));
	}
}
