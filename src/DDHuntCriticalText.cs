using UnityEngine;
using System.Collections;

/// <summary>
/// The banner for a critical hit in a hunt: the weapon's critical name and the damage in the given
/// colour, at the given scale, which pops out, settles, and fades away. Made in code, like the
/// rift's floating damage labels, as a new object with a UILabel and tweens.
/// </summary>
public class DDHuntCriticalText : MonoBehaviour
{
	private const float PULSE_SCALE = 1.5f;
	private const float PULSE_TIME = 0.15f;
	private const float HOLD_TIME = 0.7f;
	private const float FADE_TIME = 0.5f;

	private UILabel mLabel;
	private Vector3 mScale;

	/// <summary>
	/// colorTag is an NGUI colour tag such as "[ff7545]" put in front of the text; scale is the
	/// label's size in UI units. The caller then places the text under its parent.
	/// </summary>
	public static DDHuntCriticalText CreateCriticalText(int damage, string name, string colorTag, Vector3 scale)
	{
		GameObject go = new GameObject("DDHuntCriticalText");
		DDHuntCriticalText criticalText = go.AddComponent<DDHuntCriticalText>();
		criticalText.mLabel = go.AddComponent<UILabel>();
		criticalText.mLabel.text = colorTag + name + "\n" + damage.ToString();
		criticalText.mScale = scale;
		go.transform.localScale = scale;

		return criticalText;
	}

	/// <summary>
	/// Grows to PULSE_SCALE times its size and back, holds, then fades and is destroyed.
	/// </summary>
	public void Pulse()
	{
		UseHuntFont();
		// Setting the parent may have changed the scale, so it is set again.
		transform.localScale = mScale;
		StartCoroutine(PulseAndFade());
	}

	/// <summary>
	/// The hunt holds a font for critical hits; the label takes it when its parent is the hunt.
	/// </summary>
	private void UseHuntFont()
	{
		if (mLabel.font != null || transform.parent == null)
		{
			return;
		}

		DDHuntGame huntGame = transform.parent.GetComponent<DDHuntGame>();
		if (huntGame != null)
		{
			mLabel.font = huntGame.criticalFont;
		}
	}

	private IEnumerator PulseAndFade()
	{
		TweenScale.Begin(gameObject, PULSE_TIME, mScale * PULSE_SCALE).method = UITweener.Method.EaseOut;
		yield return new WaitForSeconds(PULSE_TIME);
		TweenScale.Begin(gameObject, PULSE_TIME, mScale).method = UITweener.Method.EaseIn;
		yield return new WaitForSeconds(PULSE_TIME + HOLD_TIME);
		TweenAlpha.Begin(gameObject, FADE_TIME, 0);
		yield return new WaitForSeconds(FADE_TIME);
		Destroy(gameObject);
	}
}
