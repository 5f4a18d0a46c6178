using UnityEngine;
using System.Collections;

/// <summary>
/// Floating text for a hit in a hunt: a line of text and the damage, which rises from where the
/// hunt places it and fades away. Made in code, like the rift's floating damage labels, as a new
/// object with a UILabel and tweens.
/// </summary>
public class DDHuntCombatText : MonoBehaviour
{
	private const float RISE = 100.0f;
	private const float DURATION = 1.0f;
	private const float SHAKE_ANGLE = 15.0f;

	private UILabel mLabel;

	/// <summary>
	/// The damage follows the text on a new line unless the text already ends with a line break or
	/// a space ("Ouch!" and 12 give "Ouch!\n12"); a warning, when given, goes on a line below.
	/// The caller then places the text under its parent.
	/// </summary>
	public static DDHuntCombatText CreateCombatText(int damage, string text, Color color, string warning)
	{
		GameObject go = new GameObject("DDHuntCombatText");
		DDHuntCombatText combatText = go.AddComponent<DDHuntCombatText>();
		combatText.mLabel = go.AddComponent<UILabel>();

		string separator = (text.EndsWith("\n") || text.EndsWith(" ")) ? string.Empty : "\n";
		combatText.mLabel.text = text + separator + damage.ToString();
		if (!string.IsNullOrEmpty(warning))
		{
			combatText.mLabel.text += "\n" + warning;
		}
		combatText.mLabel.color = color;

		return combatText;
	}

	/// <summary>
	/// Rises RISE units over DURATION seconds. With fadeOut it fades as it rises and is destroyed at
	/// the top; without, it stays there.
	/// </summary>
	public void Animate(bool fadeOut)
	{
		UseParentFont();

		TweenPosition tween = gameObject.AddComponent<TweenPosition>();
		tween.from = transform.localPosition;
		tween.to = transform.localPosition + new Vector3(0.0f, RISE, 0.0f);
		tween.duration = DURATION;
		tween.method = UITweener.Method.EaseOut;

		if (fadeOut)
		{
			TweenAlpha.Begin(gameObject, DURATION, 0);
			StartCoroutine(DestroyAfter(DURATION));
		}
	}

	/// <summary>
	/// Rocks the text from side to side for the given seconds; it does not move it, so it can run
	/// with Animate.
	/// </summary>
	public void Shake(float duration)
	{
		StartCoroutine(ShakeFor(duration));
	}

	/// <summary>
	/// The text takes the font of the other labels under its parent, and the size the font gives.
	/// </summary>
	private void UseParentFont()
	{
		if (mLabel.font != null || transform.parent == null)
		{
			return;
		}

		UILabel[] labels = transform.parent.GetComponentsInChildren<UILabel>(true);
		for (int i = 0; i < labels.Length; ++i)
		{
			if (labels[i] != mLabel && labels[i].font != null)
			{
				mLabel.font = labels[i].font;
				mLabel.MakePixelPerfect();
				return;
			}
		}
	}

	private IEnumerator ShakeFor(float duration)
	{
		float timer = 0.0f;
		while (timer < duration)
		{
			transform.localRotation = Quaternion.AngleAxis(Random.Range(-SHAKE_ANGLE, SHAKE_ANGLE), Vector3.forward);
			timer += Time.deltaTime;
			yield return null;
		}
		transform.localRotation = Quaternion.AngleAxis(0.0f, Vector3.forward);
	}

	private IEnumerator DestroyAfter(float delay)
	{
		yield return new WaitForSeconds(delay);
		Destroy(gameObject);
	}
}
