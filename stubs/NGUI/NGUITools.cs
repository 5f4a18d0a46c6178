// Stand-in for the NGUI UI library (NGUITools, NGUIDebug): a small working replacement of the members the game calls.
using System.Text;
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// Instantiates the view under parent, with a reset local position, rotation and scale, on the
	/// parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Attach(go, parent);
		}
		return go;
	}

	/// <summary>
	/// Adds a child object with a sprite drawn above every widget already under go.
	/// </summary>
	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
	{
		int depth = 0;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
		{
			depth = Mathf.Max(depth, w.depth + 1);
		}

		GameObject child = new GameObject("Sprite");
		Attach(child, go);
		UISprite sprite = child.AddComponent<UISprite>();
		sprite.depth = depth;
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	/// <summary>
	/// Detaches a GameObject from its parent at once (so a grid no longer lays it out) and destroys
	/// it at the end of the frame.
	/// </summary>
	public static void Destroy(Object obj)
	{
		if (obj == null)
		{
			return;
		}
		GameObject go = obj as GameObject;
		if (go != null)
		{
			go.transform.parent = null;
		}
		Object.Destroy(obj);
	}

	public static void DestroyImmediate(Object obj)
	{
		if (obj != null)
		{
			Object.DestroyImmediate(obj);
		}
	}

	/// <summary>
	/// Activates or deactivates go and all its children, like the NGUI 2.x of the Unity 3 era.
	/// </summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
		{
			go.SetActiveRecursively(state);
		}
	}

	public static void SetActiveChildren(GameObject go, bool state)
	{
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			SetActive(t.GetChild(i).gameObject, state);
		}
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>
	/// The camera whose culling mask draws the layer: the UI cameras first, then the main camera;
	/// null when none does.
	/// </summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Camera cam in UICamera.cameras)
		{
			if ((cam.cullingMask & mask) != 0)
			{
				return cam;
			}
		}
		Camera main = Camera.main;
		if (main != null && (main.cullingMask & mask) != 0)
		{
			return main;
		}
		return null;
	}

	/// <summary>
	/// Removes the colour codes [rrggbb] and [-].
	/// </summary>
	public static string StripSymbols(string text)
	{
		if (text == null)
		{
			return null;
		}
		StringBuilder sb = new StringBuilder(text.Length);
		int i = 0;
		while (i < text.Length)
		{
			if (text[i] == '[')
			{
				if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']')
				{
					i += 3;
					continue;
				}
				if (i + 7 < text.Length && text[i + 7] == ']' && IsHex(text, i + 1, 6))
				{
					i += 8;
					continue;
				}
			}
			sb.Append(text[i]);
			++i;
		}
		return sb.ToString();
	}

	static bool IsHex(string text, int start, int count)
	{
		for (int i = start; i < start + count; ++i)
		{
			if (!System.Uri.IsHexDigit(text[i]))
			{
				return false;
			}
		}
		return true;
	}

	static void Attach(GameObject go, GameObject parent)
	{
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}
}

public static class NGUIDebug
{
	public static void Log(string text)
	{
		Debug.Log(text);
	}
}
