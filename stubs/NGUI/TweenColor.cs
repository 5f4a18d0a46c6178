// Stand-in for the NGUI UI library (TweenColor): a small working replacement of the members the game calls.
using UnityEngine;

/// <summary>
/// Tweens the colour of the widget on its object from from to to.
/// </summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.color = Color.Lerp(from, to, factor);
		}
	}

	/// <summary>
	/// Tweens the colour of go's widget from what it is to color over duration seconds.
	/// </summary>
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = Begin<TweenColor>(go, duration);
		UIWidget widget = go.GetComponent<UIWidget>();
		tween.from = (widget != null) ? widget.color : Color.white;
		tween.to = color;
		tween.FinishBegin();
		return tween;
	}
}
