// The host's stand-in for the player's finger: typed commands that show the screen and tap on it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// show | send OBJECT MESSAGE [ARG] | tap OBJECT | doubletap OBJECT | twofingertap OBJECT | drag OBJECT DX DY |
/// type OBJECT TEXT | key escape | pause | resume | wait SECONDS | quit.
/// A name with spaces is written in double quotes; a name may be a path of names joined by '/'.
/// </summary>
public static class Commands
{
	/// <summary>A drag moves the finger over this many frames, then lifts it.</summary>
	const int DRAG_FRAMES = 10;

	/// <summary>Runs one command line; answers false for quit. wait hands its seconds to runFor.</summary>
	public static bool Execute(string line, Action<float> runFor)
	{
		List<string> words = Split(line);
		if (words.Count == 0)
		{
			return true;
		}
		GameObject target = null;
		if (words.Count > 1 && words[0] != "wait" && words[0] != "key")
		{
			target = Find(words[1]);
			if (target == null)
			{
				Console.WriteLine("No active object named " + words[1]);
				return true;
			}
		}
		switch (words[0])
		{
		case "quit":
			return false;
		case "show":
			Console.Write(Show());
			break;
		case "wait":
			runFor(float.Parse(words[1], CultureInfo.InvariantCulture));
			break;
		case "send":
			Send(target, words[2], words.Count > 3 ? words[3] : null);
			break;
		case "tap":
			FingerGestures.Tap(ScreenPoint(target));
			break;
		case "doubletap":
			FingerGestures.DoubleTap(ScreenPoint(target));
			break;
		case "twofingertap":
			FingerGestures.TwoFingerTap(ScreenPoint(target));
			break;
		case "drag":
			Vector2 from = ScreenPoint(target);
			Vector2 by = new Vector2(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
			FingerGestures.Drag(from, from + by, DRAG_FRAMES);
			break;
		case "type":
			target.GetComponent<UIInput>().Submit(words.Count > 2 ? words[2] : string.Empty);
			break;
		case "key":
			Input.PressKey(KeyCode.Escape);
			break;
		case "pause":
		case "resume":
			// The player leaves the app and comes back: OnApplicationPause(true), then (false).
			Engine.QueuePause(words[0] == "pause");
			break;
		default:
			Console.WriteLine("Commands: show, send OBJECT MESSAGE [ARG], tap OBJECT, doubletap OBJECT, twofingertap OBJECT, drag OBJECT DX DY, type OBJECT TEXT, key escape, pause, resume, wait SECONDS, quit");
			break;
		}
		return true;
	}

	/// <summary>
	/// An NGUI event (OnClick, OnPress...) reaches the object as a tap does (OnPress true or false: only the press
	/// or only the release); any other message is a button's function, sent with the tapped object as its argument,
	/// or with ARG.
	/// </summary>
	static void Send(GameObject target, string message, string argument)
	{
		object value = argument;
		if (argument == null)
		{
			value = message == "OnPress" ? (object)true : (message == "OnClick" || message == "OnDoubleClick" ? null : target);
		}
		else if (message == "OnPress")
		{
			value = bool.Parse(argument);
		}
		UICamera.Notify(target, message, value);
		if (message == "OnPress" && argument == null)
		{
			UICamera.Notify(target, message, false);
		}
	}

	/// <summary>Where the object stands on the screen, as a finger touches it.</summary>
	static Vector2 ScreenPoint(GameObject target)
	{
		Vector3 point = Camera.main.WorldToScreenPoint(target.transform.position);
		return new Vector2(point.x, point.y);
	}

	static List<string> Split(string line)
	{
		// The last word of type (TEXT) and of send (ARG) runs to the end of the line.
		int lastWord = line.TrimStart().StartsWith("type") ? 2 : 3;
		List<string> words = new List<string>();
		StringBuilder word = null;
		bool quoted = false;
		foreach (char c in line.Trim())
		{
			if (c == '"')
			{
				quoted = !quoted;
				word = word ?? new StringBuilder();
			}
			else if (char.IsWhiteSpace(c) && !quoted && words.Count < lastWord)
			{
				if (word != null)
				{
					words.Add(word.ToString());
					word = null;
				}
			}
			else
			{
				word = (word ?? new StringBuilder()).Append(c);
			}
		}
		if (word != null)
		{
			words.Add(word.ToString());
		}
		return words;
	}

	/// <summary>
	/// The first active object, parents before children, whose name (or copy's name) ends the path, one on the
	/// screen before one on a hidden panel; "path#N" is the Nth such object (copies of one view share a name).
	/// </summary>
	public static GameObject Find(string path)
	{
		int wanted = 1;
		int hash = path.LastIndexOf('#');
		int n;
		if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n))
		{
			wanted = n;
			path = path.Substring(0, hash);
		}
		string[] parts = path.Split('/');
		List<GameObject> seen = new List<GameObject>();
		List<GameObject> hidden = new List<GameObject>();
		foreach (GameObject root in Engine.Roots())
		{
			foreach (Transform t in root.GetComponentsInChildren<Transform>())
			{
				if (Matches(t, parts))
				{
					(Seen(t) ? seen : hidden).Add(t.gameObject);
				}
			}
		}
		seen.AddRange(hidden);
		return wanted <= seen.Count ? seen[wanted - 1] : null;
	}

	static bool Seen(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			if (!OnScreen(t))
			{
				return false;
			}
		}
		return true;
	}

	static bool Matches(Transform t, string[] parts)
	{
		for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
		{
			if (t == null || (t.name != parts[i] && t.name != parts[i] + "(Clone)"))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>The active objects that hold widgets, indented by depth, with what each widget shows.</summary>
	public static string Show()
	{
		StringBuilder text = new StringBuilder();
		text.AppendLine("[" + Application.loadedLevelName + "]");
		foreach (GameObject root in Engine.Roots())
		{
			if (root.activeInHierarchy)
			{
				Show(root.transform, 0, text);
			}
		}
		return text.ToString();
	}

	static void Show(Transform t, int depth, StringBuilder text)
	{
		if (t.GetComponentsInChildren<UIWidget>().Length == 0 && t.GetComponentsInChildren<UIInput>().Length == 0 && t.GetComponentsInChildren<UICheckbox>().Length == 0 && t.GetComponentsInChildren<UISlider>().Length == 0)
		{
			return;
		}
		text.Append(new string(' ', depth * 2)).Append(t.name);
		UILabel label = t.GetComponent<UILabel>();
		if (label != null && label.enabled)
		{
			text.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
		}
		UISprite sprite = t.GetComponent<UISprite>();
		if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
		{
			text.Append(" sprite=").Append(sprite.spriteName);
		}
		UITexture texture = t.GetComponent<UITexture>();
		if (texture != null && texture.mainTexture != null)
		{
			text.Append(" texture=").Append(texture.mainTexture.name);
		}
		UICheckbox checkbox = t.GetComponent<UICheckbox>();
		if (checkbox != null)
		{
			text.Append(checkbox.isChecked ? " [x]" : " [ ]");
		}
		UIInput input = t.GetComponent<UIInput>();
		if (input != null)
		{
			text.Append(" input=\"").Append(input.text).Append('"');
		}
		UISlider slider = t.GetComponent<UISlider>();
		if (slider != null)
		{
			text.Append(" slider=").Append(slider.sliderValue.ToString("0.##", CultureInfo.InvariantCulture));
		}
		if (t.GetComponent<DDMapInput>() != null)
		{
			Vector3 p = t.localPosition;
			text.Append(string.Format(CultureInfo.InvariantCulture, " position=({0:0.#}, {1:0.#}) scale={2:0.###}", p.x, p.y, t.localScale.x));
		}
		text.AppendLine();
		foreach (Transform child in t)
		{
			if (child.gameObject.activeInHierarchy && OnScreen(child))
			{
				Show(child, depth + 1, text);
			}
		}
	}

	/// <summary>A panel moved beyond the edge of its UI camera's screen (where hidden panels wait) is not seen.</summary>
	static bool OnScreen(Transform t)
	{
		Transform camera = t;
		while (camera != null && camera.GetComponent<UICamera>() == null)
		{
			camera = camera.parent;
		}
		if (camera == null)
		{
			return true;
		}
		Vector3 p = camera.InverseTransformPoint(t.position);
		return Mathf.Abs(p.x) <= Screen.width && Mathf.Abs(p.y) <= Screen.height;
	}
}
