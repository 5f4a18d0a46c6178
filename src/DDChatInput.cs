using UnityEngine;

/// <summary>
/// Makes sure a UIInput exists for GetComponent in Start.
/// </summary>
[RequireComponent(typeof(UIInput))]
public class DDChatInput : MonoBehaviour
{
	// reference to the chat manager
	public DDChatList chatGrid;
	
	// reference to the UIInput for the EditBox
	private UIInput mInput;
	
	// Use this for initialization
	void Start ()
	{
		mInput = GetComponent<UIInput>();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// Subscriber that handles the submitting of the string in the edit box
	/// </summary>
	void OnSubmit()
	{
		// Nothing happens without chatGrid. Input that is empty after StripSymbols is left in the
		// field.
		if(chatGrid != null)
		{
			// Strips the invalid characters out
			string strippedText = NGUITools.StripSymbols(mInput.text);
			
			// Checks to see if there is anything of value here
			if(!string.IsNullOrEmpty(strippedText))
			{
				// Clear out the string so it is ready for formatting
				mInput.text = string.Empty;
				// Toggle off selection of the input to help hide the key pad
				mInput.selected = false;
			}
		}
	}
}
