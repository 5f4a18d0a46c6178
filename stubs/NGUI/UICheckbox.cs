// Stand-in for the NGUI UI library (UICheckbox): a small working replacement of the members the game calls.
using UnityEngine;

/// <summary>
/// A checkbox. A tap (OnClick) toggles it. A change sends OnActivate(state) to its own object,
/// and functionName(state) to eventReceiver when one is set. current is the checkbox whose change
/// is being sent (in a radio group, after the others were unchecked), and stays so after. The host reads
/// isChecked to show it.
/// With a radioButtonRoot (set by the view), the boxes below that root form a group: checking one unchecks the
/// others, and a tap on the checked one leaves it checked.
/// </summary>
public class UICheckbox : MonoBehaviour
{
	public static UICheckbox current;

	public GameObject eventReceiver;
	public Transform radioButtonRoot;
	public string functionName = "OnActivate";

	[SerializeField] bool mChecked = false;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (mChecked == value)
			{
				return;
			}
			mChecked = value;
			if (value && radioButtonRoot != null)
			{
				foreach (UICheckbox other in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				{
					if (other != this && other.radioButtonRoot == radioButtonRoot)
					{
						other.isChecked = false;
					}
				}
			}
			current = this;
			gameObject.SendMessage("OnActivate", mChecked, SendMessageOptions.DontRequireReceiver);
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName) &&
				!(eventReceiver == gameObject && functionName == "OnActivate"))
			{
				eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void OnClick()
	{
		if (enabled && (radioButtonRoot == null || !isChecked))
		{
			isChecked = !isChecked;
		}
	}
}
