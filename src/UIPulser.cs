/*
 * Plays a scale tween out and back as one pulse.
 */
using UnityEngine;

public class UIPulser : MonoBehaviour 
{
	public TweenScale tweenScale;
	private bool hasPulsed = false;
	
	public void Pulse()
	{
		tweenScale.enabled = true;
		tweenScale.Play(true);
	}
	
	/// <summary>
	/// The first call reverses the tween back; the second disables it and clears the flag for the
	/// next pulse.
	/// </summary>
	private void OnPulse()
	{
		if(!hasPulsed)
		{
			tweenScale.Play(false);
			hasPulsed = true;
		}
		else
		{
			tweenScale.enabled = false;
			hasPulsed = false;
		}
	}
	
	public void Reset()
	{
		tweenScale.enabled = false;
		hasPulsed = false;
	}
}
