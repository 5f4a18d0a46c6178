// Stand-in for the NGUI UI library (UISlider): a small working replacement of the members the game calls.
using UnityEngine;

/// <summary>
/// A horizontal bar: foreground's width is fullSize.x times sliderValue. A change of value sends
/// functionName(value) to eventReceiver when one is set.
/// </summary>
public class UISlider : MonoBehaviour
{
	public Transform foreground;

	/// <summary>
	/// The foreground's size at value 1; taken from the foreground's scale when left at zero.
	/// A field, as in the game's NGUI: callers write fullSize.x.
	/// </summary>
	public Vector2 fullSize = Vector2.zero;

	/// <summary>
	/// More than 1: the value snaps to that many evenly spaced steps from 0 to 1.
	/// </summary>
	public int numberOfSteps = 0;

	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	[SerializeField] float mValue = 1f;

	/// <summary>
	/// Clamped to 0..1 and snapped to the steps.
	/// </summary>
	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (numberOfSteps > 1)
			{
				v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			}
			if (v == mValue)
			{
				return;
			}
			mValue = v;
			UpdateForeground();
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			{
				eventReceiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void Awake()
	{
		if (foreground != null && fullSize == Vector2.zero)
		{
			fullSize = new Vector2(foreground.localScale.x, foreground.localScale.y);
		}
	}

	void Start()
	{
		UpdateForeground();
	}

	void UpdateForeground()
	{
		if (foreground != null)
		{
			foreground.localScale = new Vector3(fullSize.x * mValue, fullSize.y, foreground.localScale.z);
		}
	}
}
