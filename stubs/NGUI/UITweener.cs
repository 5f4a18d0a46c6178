// Stand-in for the NGUI UI library (UITweener): a small working replacement of the members the game calls.
using UnityEngine;

/// <summary>
/// Base of the tweens. While enabled, each Update moves the factor by Time.deltaTime / duration
/// (up when playing forward, down in reverse), eases it by method and hands it to OnUpdate.
/// Once: stops at the end, disables itself and sends callWhenFinished(this tween) to
/// eventReceiver. Loop: starts over. PingPong: turns round at each end.
/// A new tween is enabled, so it plays forward as soon as it is added.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	float mFactor = 0f;
	int mSign = 1;

	public AnimationOrTween.Direction direction
	{
		get { return (mSign < 0) ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; }
	}

	/// <summary>
	/// Plays forward (towards to) or in reverse (towards from) from where the tween is now.
	/// </summary>
	public void Play(bool forward)
	{
		mSign = forward ? 1 : -1;
		enabled = true;
	}

	/// <summary>
	/// Goes back to the start of the current direction and shows that value.
	/// </summary>
	public void Reset()
	{
		mFactor = (mSign < 0) ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>
	/// Applies the eased factor (0 = from, 1 = to) to the tweened value.
	/// </summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	void Update()
	{
		mFactor += ((duration > 0f) ? Time.deltaTime / duration : 1f) * mSign;

		if (style == Style.Loop)
		{
			mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = Mathf.Clamp01(2f - mFactor);
				mSign = -1;
			}
			else if (mFactor < 0f)
			{
				mFactor = Mathf.Clamp01(-mFactor);
				mSign = 1;
			}
		}
		else if (mFactor > 1f || mFactor < 0f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}
			return;
		}
		Sample(mFactor, false);
	}

	void Sample(float factor, bool isFinished)
	{
		float f = factor;
		switch (method)
		{
			case Method.EaseIn:
				f = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - f));
				break;
			case Method.EaseOut:
				f = Mathf.Sin(0.5f * Mathf.PI * f);
				break;
			case Method.EaseInOut:
				f = f - Mathf.Sin(2f * Mathf.PI * f) / (2f * Mathf.PI);
				break;
			case Method.BounceIn:
				f = 1f - Bounce(1f - f);
				break;
			case Method.BounceOut:
				f = Bounce(f);
				break;
		}
		OnUpdate(f, isFinished);
	}

	/// <summary>
	/// Falls to 1 and bounces three times, each bounce smaller.
	/// </summary>
	static float Bounce(float t)
	{
		if (t < 1f / 2.75f)
		{
			return 7.5625f * t * t;
		}
		if (t < 2f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return 7.5625f * t * t + 0.75f;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return 7.5625f * t * t + 0.9375f;
		}
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}

	/// <summary>
	/// The tween T on go (added if missing), set to play forward from its start over duration
	/// seconds, once. A duration of 0 or less jumps to the end at once.
	/// </summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
		{
			tween = go.AddComponent<T>();
		}
		tween.duration = duration;
		tween.style = Style.Once;
		tween.mSign = 1;
		tween.mFactor = 0f;
		tween.enabled = true;
		return tween;
	}

	/// <summary>
	/// Called by Begin after from and to are set.
	/// </summary>
	protected void FinishBegin()
	{
		if (duration <= 0f)
		{
			mFactor = 1f;
			Sample(1f, true);
			enabled = false;
		}
	}
}
