/*
 * Takes its panel references from its own GameObject at wake-up, finds a GUI camera for its layer
 * if none is set, and only logs a message when clicked.
 */
using UnityEngine;

public class ChatLaunch : MonoBehaviour
{
	public UIPanel _mainPanel;
	public UIPanel _chatPanel;
	public Camera guiCamera;
	
	private void Awake ()
	{
		// Grab the panel component to help with the view functioning
		_mainPanel = GetComponent<UIPanel>();
		// Both fields get the same UIPanel, and any inspector assignment is replaced.
		_chatPanel = GetComponent<UIPanel>();

		if (_mainPanel == null || _chatPanel == null)
		{
			Debug.LogError("Could not find the UIPanel reference.");
		}
	}
		
	private void Start ()
	{
		if (guiCamera == null) guiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
	}

	private void OnChatLaunchClicked ()
	{
		Debug.Log("ChatButton : Launcher clicked!");
	}
}
