using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs the game's scripts on the engine stand-in as the host does: a fresh run in its own folder, frames of game
/// time, with a pause each frame so that replies from the servers' stand-ins can arrive.
/// </summary>
public static class Harness
{
	public const float FRAME = 0.05f;

	static readonly StringWriter sLog = new StringWriter();

	static Harness()
	{
		Scenes.Register();
		Console.SetOut(new Tee(Console.Out, sLog));
	}

	/// <summary>What the run has logged (Debug.Log and the stand-ins' lines) since its start.</summary>
	public static string Log
	{
		get { lock (sLog) { return sLog.ToString(); } }
	}

	/// <summary>Writes to the console and keeps a copy for the test.</summary>
	class Tee : TextWriter
	{
		readonly TextWriter mConsole;
		readonly StringWriter mCopy;

		public Tee(TextWriter console, StringWriter copy)
		{
			mConsole = console;
			mCopy = copy;
		}

		public override System.Text.Encoding Encoding
		{
			get { return mConsole.Encoding; }
		}

		public override void Write(char value)
		{
			Write(value.ToString());
		}

		public override void Write(string value)
		{
			mConsole.Write(value);
			lock (mCopy)
			{
				mCopy.Write(value);
			}
		}
	}

	/// <summary>The servers' stand-in of this run, or null when the game's hosts can't be reached.</summary>
	public static GameServer Server { get; private set; }

	/// <summary>
	/// A new start of the app, with no saved settings unless keepPrefs; with server, the game's hosts reach a
	/// fresh stand-in of the servers.
	/// </summary>
	public static void Start(bool keepPrefs = false, bool server = false)
	{
		Engine.Reset();
		lock (sLog)
		{
			sLog.GetStringBuilder().Clear();
		}
		if (Server != null)
		{
			Server.Stop();
			Server = null;
		}
		if (server)
		{
			Server = GameServer.Start(0);
		}
		// A new start knows no players, items or other models yet: their caches are statics of the models' types.
		foreach (Type type in typeof(PlayerModel).Assembly.GetTypes())
		{
			Type base_ = type.BaseType;
			if (base_ != null && base_.IsGenericType && base_.GetGenericTypeDefinition() == typeof(BaseModelResponse<>))
			{
				((System.Collections.IDictionary)base_.GetField("mObjects", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			}
		}
		// A new start has no downloads under way; the combiners' shared count of them is a static, which outlives
		// Engine.Reset and still counts the downloads that an earlier test's reset cut off.
		typeof(DynamicTextureCombiner.TextureCombiner).GetField("mSimultaneousDownloadCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
		Environment.SetEnvironmentVariable("GAME_STANDIN_URL", server ? Server.BaseUrl : null);
		Environment.SetEnvironmentVariable("GAME_LOCATION", null);
		Environment.SetEnvironmentVariable("GAME_NETWORK", null);
		if (!keepPrefs)
		{
			string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", folder);
			PlayerPrefs.Reload();
		}
	}

	/// <summary>A new start of the app at its first scene, as the host starts it.</summary>
	public static void Launch(bool keepPrefs = false, bool server = false)
	{
		Start(keepPrefs, server);
		Engine.LoadSceneNow("LoadingScene", false);
	}

	/// <summary>
	/// A returning player's start (user_id 10001 saved) with the servers' stand-in, through the sign-in, up to
	/// MainScene with the transition gone.
	/// </summary>
	public static void SignIn()
	{
		Start(server: true);
		PlayerPrefs.SetInt("user_id", 10001);
		Environment.SetEnvironmentVariable("GAME_LOCATION", "45.52,-122.68");
		Engine.LoadSceneNow("LoadingScene", false);
		RunUntil(() => Application.loadedLevelName == "MainScene" && !SingletonMonoBehaviour<SceneManager>.Instance.IsLoadingLevel && Count<TransitionLoader>() == 0, 60f);
	}

	/// <summary>The live objects that carry a script of the type.</summary>
	public static int Count<T>() where T : Component
	{
		int count = 0;
		foreach (GameObject root in Engine.Roots())
		{
			count += root.GetComponentsInChildren<T>(true).Length;
		}
		return count;
	}

	/// <summary>The calls that reached the stand-in of the game service, as "Service/Method".</summary>
	public static List<string> Calls()
	{
		List<string> calls = new List<string>();
		foreach (GameServerRequest request in Server.Requests)
		{
			calls.Add(request.Service + "/" + request.Method);
		}
		return calls;
	}

	/// <summary>A tap on the button at the path, as the host's send OnClick.</summary>
	public static void Tap(string path)
	{
		Commands.Execute("send \"" + path + "\" OnClick", RunFor);
	}

	/// <summary>The text of the label at the path, or null when there is none.</summary>
	public static string Text(string path)
	{
		GameObject go = Commands.Find(path);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	/// <summary>A panel on the screen: active and not parked at y = 2000, where hidden panels wait.</summary>
	public static bool Showing(string panel)
	{
		GameObject go = Commands.Find(panel);
		return go != null && go.transform.localPosition.y == 0f;
	}

	/// <summary>Each call of the service's method that reached the stand-in, in order.</summary>
	public static List<GameServerRequest> Requests(string service, string method)
	{
		List<GameServerRequest> found = new List<GameServerRequest>();
		foreach (GameServerRequest request in Server.Requests)
		{
			if (request.Service == service && request.Method == method)
			{
				found.Add(request);
			}
		}
		return found;
	}

	/// <summary>The last call of the service's method that reached the stand-in, or null.</summary>
	public static GameServerRequest Last(string service, string method)
	{
		List<GameServerRequest> found = Requests(service, method);
		return found.Count > 0 ? found[found.Count - 1] : null;
	}

	public static T Find<T>(string name) where T : Component
	{
		return Commands.Find(name).GetComponent<T>();
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame(FRAME);
		}
	}

	/// <summary>Runs frames until the condition holds; fails after the given game seconds.</summary>
	public static void RunUntil(Func<bool> condition, float seconds = 30f)
	{
		for (float t = 0f; t < seconds; t += FRAME)
		{
			if (condition())
			{
				return;
			}
			Engine.Frame(FRAME);
			Thread.Sleep(1);
		}
		if (!condition())
		{
			throw new TimeoutException("The condition did not hold within " + seconds + " s of game time.");
		}
	}

	public static void RunFor(float seconds)
	{
		for (float t = 0f; t < seconds; t += FRAME)
		{
			Engine.Frame(FRAME);
			Thread.Sleep(1);
		}
	}
}
