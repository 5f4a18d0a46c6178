// Stand-in for the Unity engine (UnityEngine): the application, time, log, screen, input, device and saved settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		/// <summary>The folder a run keeps its files in: the setting GAME_DATA_DIR, else run/ under the current folder.</summary>
		internal static string DataFolder
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(folder))
				{
					folder = Path.Combine(Directory.GetCurrentDirectory(), "run");
				}
				Directory.CreateDirectory(folder);
				return folder;
			}
		}

		public static bool isEditor
		{
			// Always false, unlike Unity, which answers true while the game runs inside the
			// editor.
			get { return false; }
		}

		/// <summary>Reachable unless the setting GAME_NETWORK is "none", as a phone without a signal.</summary>
		public static NetworkReachability internetReachability
		{
			get
			{
				return Environment.GetEnvironmentVariable("GAME_NETWORK") == "none" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string path = Path.Combine(DataFolder, "cache");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static int loadedLevel
		{
			get { return Engine.sLoadedLevel; }
		}

		public static string loadedLevelName
		{
			get { return Engine.sLoadedLevelName; }
		}

		public static void LoadLevel(string name)
		{
			Engine.LoadScene(name, false);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return Engine.LoadScene(name, false);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			return Engine.LoadScene(name, true);
		}

		/// <summary>Nothing opens here: the address is logged.</summary>
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}

		public static bool Quitting { get; private set; }

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			// Only sets Quitting, and the program runs on, unlike Unity, where a built player
			// closes.
			Quitting = true;
		}
	}

	public static class Time
	{
		static float sTimeScale = 1f;

		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }

		public static float timeScale
		{
			get { return sTimeScale; }
			set { sTimeScale = value; }
		}

		internal static void Advance(float realDelta)
		{
			deltaTime = realDelta * sTimeScale;
			time += deltaTime;
			// Grows only by what Advance is given, not by the wall clock as in Unity; like
			// Unity's, it ignores timeScale.
			realtimeSinceStartup += realDelta;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}

		public static void LogException(Exception exception)
		{
			Console.WriteLine("Exception: " + exception);
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	/// <summary>The screen of a phone: the setting GAME_SCREEN ("640x960") gives its size.</summary>
	public static class Screen
	{
		/// <summary>
		/// A plain field: setting it changes nothing, unlike Unity, where it decides when the
		/// screen dims.
		/// </summary>
		public static int sleepTimeout;

		static int Size(int index, int fallback)
		{
			string setting = Environment.GetEnvironmentVariable("GAME_SCREEN");
			int value;
			if (!string.IsNullOrEmpty(setting) && setting.Split('x').Length == 2 && int.TryParse(setting.Split('x')[index], out value))
			{
				return value;
			}
			return fallback;
		}

		public static int width
		{
			get { return Size(0, 640); }
		}

		public static int height
		{
			get { return Size(1, 960); }
		}
	}

	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> sDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> sUp = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> sReleasing = new HashSet<KeyCode>();
		static readonly LocationService sLocation = new LocationService();

		public static LocationService location
		{
			get { return sLocation; }
		}

		/// <summary>A key pressed in the coming frame and released in the frame after (the host's back key).</summary>
		public static void PressKey(KeyCode key)
		{
			sDown.Add(key);
			sReleasing.Add(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return sDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return sUp.Contains(key);
		}

		internal static void EndFrame()
		{
			sUp.Clear();
			foreach (KeyCode key in sReleasing)
			{
				if (!sDown.Contains(key))
				{
					sUp.Add(key);
				}
			}
			sReleasing.ExceptWith(sUp);
			sDown.Clear();
		}
	}

	public enum LocationServiceStatus
	{
		Stopped = 0,
		Initializing = 1,
		Running = 2,
		Failed = 3
	}

	public struct LocationInfo
	{
		public float latitude;
		public float longitude;
	}

	/// <summary>The device's position from the setting GAME_LOCATION ("lat,lng"); without it the user has not allowed it.</summary>
	public class LocationService
	{
		LocationServiceStatus mStatus = LocationServiceStatus.Stopped;

		static string Setting
		{
			get { return Environment.GetEnvironmentVariable("GAME_LOCATION"); }
		}

		public bool isEnabledByUser
		{
			get { return !string.IsNullOrEmpty(Setting); }
		}

		public LocationServiceStatus status
		{
			get { return mStatus; }
		}

		public void Start()
		{
			// Goes straight to Running or Failed; Unity passes through Initializing first.
			mStatus = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
		}

		public void Stop()
		{
			mStatus = LocationServiceStatus.Stopped;
		}

		public LocationInfo lastData
		{
			get
			{
				LocationInfo info = new LocationInfo();
				if (mStatus == LocationServiceStatus.Running)
				{
					string[] parts = Setting.Split(',');
					info.latitude = float.Parse(parts[0], CultureInfo.InvariantCulture);
					info.longitude = float.Parse(parts[1], CultureInfo.InvariantCulture);
				}
				return info;
			}
		}
	}

	public enum FullScreenMovieControlMode
	{
		Full = 0,
		Minimal = 1,
		CancelOnInput = 2,
		Hidden = 3
	}

	public enum FullScreenMovieScalingMode
	{
		None = 0,
		AspectFit = 1,
		AspectFill = 2,
		Fill = 3
	}

	public static class Handheld
	{
		/// <summary>The movie takes over the screen: the player pauses, then resumes when it ends.</summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("PlayFullScreenMovie: " + path);
			Engine.QueuePause(true);
			Engine.QueuePause(false);
			return true;
		}

		public static void Vibrate()
		{
			// Only logged: unlike Unity, nothing vibrates.
			Debug.Log("Vibrate");
		}
	}

	public enum DeviceType
	{
		Handheld = 1
	}

	public static class SystemInfo
	{
		public static DeviceType deviceType
		{
			// Always Handheld here; Unity reports the real device.
			get { return DeviceType.Handheld; }
		}

		public static bool supportsImageEffects
		{
			// Always false here; Unity answers by the graphics hardware.
			get { return false; }
		}
	}

	/// <summary>Saved settings, kept in a file in the run's folder so that a second start sees the first one's keys.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> sValues;

		static string FilePath
		{
			get { return Path.Combine(Application.DataFolder, "playerprefs.json"); }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (sValues == null)
				{
					sValues = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
						{
							foreach (JsonProperty p in doc.RootElement.EnumerateObject())
							{
								sValues[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetInt32() : p.Value.GetString();
							}
						}
					}
				}
				return sValues;
			}
		}

		/// <summary>Forgets what was read, so the next call reads the file again (a new start of the app).</summary>
		public static void Reload()
		{
			sValues = null;
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
			Save();
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, string.Empty);
		}

		public static string GetString(string key, string defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			// Writes the file at once, as SetString and DeleteKey do; Unity keeps such changes in
			// memory until Save or a normal quit.
			Values[key] = value;
			Save();
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}

	public static class WWW
	{
		/// <summary>Escapes as a form value: spaces become '+'.</summary>
		public static string EscapeURL(string s)
		{
			return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
		}
	}
}
