// The start: does the engine's part for the game. It registers the scenes, loads the first one and runs frames.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Views.RegisterScenes(Path.Combine(AppContext.BaseDirectory, "Scenes.json"));
		Engine.LoadSceneNow("LoadingScene", false);
		Engine.Frame(0.05f);
	}
}
