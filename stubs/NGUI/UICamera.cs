// Stand-in for the NGUI UI library (UICamera): a small working replacement of the members the game calls.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks the camera that draws the UI. The host delivers the player's taps through Notify.
/// </summary>
public class UICamera : MonoBehaviour
{
	static List<UICamera> mList = new List<UICamera>();

	/// <summary>
	/// The Camera of the first UI camera still alive, or null while the scene has none.
	/// </summary>
	public static Camera mainCamera
	{
		get
		{
			foreach (Camera cam in cameras)
			{
				return cam;
			}
			return null;
		}
	}

	/// <summary>
	/// The Camera components of the live, enabled UI cameras, in the order they woke.
	/// </summary>
	internal static IEnumerable<Camera> cameras
	{
		get
		{
			for (int i = 0; i < mList.Count; ++i)
			{
				UICamera uiCamera = mList[i];
				if (uiCamera != null && uiCamera.enabled)
				{
					Camera cam = uiCamera.GetComponent<Camera>();
					if (cam != null)
					{
						yield return cam;
					}
				}
			}
		}
	}

	/// <summary>
	/// Sends an NGUI event (OnClick, OnPress with a bool, OnSubmit...) to every script on go, as a
	/// tap on it would. Nothing happens when go is missing or inactive.
	/// </summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy)
		{
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Awake()
	{
		mList.Add(this);
	}

	void OnDestroy()
	{
		mList.Remove(this);
	}
}
