// Stand-in for the NGUI UI library (TweenAlpha): a small working replacement of the members the game calls.
using UnityEngine;

/// <summary>
/// Tweens the alpha of the widget on its object from from to to.
/// </summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.alpha = from * (1f - factor) + to * factor;
		}
	}

	/// <summary>
	/// Tweens the alpha of go's widget from what it is to alpha over duration seconds.
	/// </summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		UIWidget widget = go.GetComponent<UIWidget>();
		tween.from = (widget != null) ? widget.alpha : 1f;
		tween.to = alpha;
		tween.FinishBegin();
		return tween;
	}
}
