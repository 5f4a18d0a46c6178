using UnityEngine;

public partial class DDMapInput
{
	/// <summary>
	/// Works out a zoom of the board about the centre of the screen. The scale is kept between
	/// minimumScale and maximumScale, and the position is scaled with it so that the board point
	/// at the centre stays there: at position (100, 40) and scale 0.5, asking for 1.0 gives
	/// (200, 80). While a tween runs its target counts as the current value, as ClampPosition does
	/// for the scale, so a zoom that follows a tweened move starts from where that move ends. The
	/// position is not clamped here; TweenScale clamps it, and a pinch is clamped on the next drag
	/// frame.
	/// </summary>
	void Scale(float scale, out Vector3 newScale, out Vector3 newPosition)
	{
		float clampedScale = Mathf.Clamp(scale, minimumScale, maximumScale);

		float currentScale = scaleTweener.enabled ? scaleTweener.to.x : transform.localScale.x;
		Vector3 currentPosition = positionTweener.enabled ? positionTweener.to : transform.localPosition;

		float factor = clampedScale / currentScale;

		newScale = new Vector3(clampedScale, clampedScale, transform.localScale.z);
		newPosition = new Vector3(currentPosition.x * factor, currentPosition.y * factor, currentPosition.z);
	}
}
