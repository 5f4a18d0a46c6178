/*
 * Counts a label up to a score over a duration, frame by frame.
 */
using UnityEngine;
using System.Collections;

public class UIScoreTumbler : MonoBehaviour 
{
	public UILabel label;
	
	private bool mSkipAnimation = false;
	
	public void Tumble(int endScore, float duration)
	{
		StartCoroutine(StartTumble(endScore, duration));
	}
	
	private IEnumerator StartTumble(int endScore, float duration)
	{
		float timer = 0;
		while(timer < duration)
		{
			if(mSkipAnimation)
			{
				label.text = "+ " + endScore;
				yield break;
			}
			// With endScore 200, duration 2 s and timer 0.5 s this gives 50 and "+ 50". A duration
			// of 0 or less skips the loop and shows the final value directly.
			float score = endScore * (timer/duration);
			label.text = "+ " + (int) score;
			timer += Time.deltaTime;
			yield return null;
		}
		label.text = "+ " + endScore;
	}
	
	private void SkipAnimationBroadcast()
	{
		// The flag stays set, so any tumble running now or started later shows the final value at
		// once.
		mSkipAnimation = true;
	}
}
