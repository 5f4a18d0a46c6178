/*
 * Plays a scale and an alpha tween together as a stamp effect; OnCrush and Reset both stop the two
 * tweens.
 */
using UnityEngine;

public class UIStampCrush : MonoBehaviour 
{
	public TweenScale tweenScale;
	public TweenAlpha tweenAlpha;
	
	public void Crush()
	{
		tweenScale.enabled = true;
		tweenScale.Play(true);
		
		tweenAlpha.enabled = true;
		tweenAlpha.Play(true);
	}
	
	private void OnCrush()
	{
		tweenScale.enabled = false;
		tweenAlpha.enabled = false;
	}
	
	public void Reset()
	{
		tweenScale.enabled = false;
		tweenAlpha.enabled = false;
	}
}
