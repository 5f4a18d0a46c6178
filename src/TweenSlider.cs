using UnityEngine;

/// <summary>
/// Tweens the sliderValue of the UISlider on its object from from to to (the market popups'
/// progress bars). The slider clamps the value to 0..1.
/// </summary>
public class TweenSlider : UITweener
{
	public float from = 0f;
	public float to = 1f;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UISlider slider = GetComponent<UISlider>();
		if (slider != null)
		{
			slider.sliderValue = from * (1f - factor) + to * factor;
		}
	}
}
