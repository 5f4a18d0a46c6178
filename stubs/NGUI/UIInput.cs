// Stand-in for the NGUI UI library (UIInput): a small working replacement of the members the game calls.
using UnityEngine;

/// <summary>
/// A text field. The host types into it with Submit; the host reads text to show it.
/// </summary>
public class UIInput : MonoBehaviour
{
	/// <summary>
	/// Receives functionName with the text on submit; its own object when null.
	/// </summary>
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";

	[SerializeField] string mText = string.Empty;
	bool mSelected = false;

	public string text
	{
		get { return mText; }
		set { mText = value; }
	}

	/// <summary>
	/// Whether the field has the keyboard focus.
	/// </summary>
	public bool selected
	{
		get { return mSelected; }
		set { mSelected = value; }
	}

	/// <summary>
	/// The player types value and presses Return: the text is set and functionName is sent with
	/// the text to the event receiver.
	/// </summary>
	public void Submit(string value)
	{
		mText = value;
		GameObject receiver = (eventReceiver != null) ? eventReceiver : gameObject;
		receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
	}
}
