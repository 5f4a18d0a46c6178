// Stand-in for the NGUI UI library (TweenScale): a small working replacement of the members the game calls.
using UnityEngine;

/// <summary>
/// Tweens the local scale from from to to.
/// </summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}

	/// <summary>
	/// Tweens go's scale from where it is to scale over duration seconds.
	/// </summary>
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		tween.FinishBegin();
		return tween;
	}
}
