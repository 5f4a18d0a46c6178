/*
 * Sequences a transition. Play resets mWaiting and starts AnimateChain and Blackout together.
 * AnimateChain raises OnBlur after half a second, waits until Rezoom clears mWaiting, and raises
 * OnRezoom 1.5 seconds later. Blackout fades the board's vignette and then its overlay in, holds,
 * and fades them out in reverse order.
 */
using UnityEngine;
using System.Collections;

public class MapBoardAnimation : MonoBehaviour
{
	public DDMapBoard board;
	
	public delegate void OnBlurDelegate();

	public delegate void OnRezoomDelegate();

	public event OnBlurDelegate OnBlur;

	public event OnRezoomDelegate OnRezoom;

	/// <summary>
	/// Length in seconds of the blackout hold and of the blur ramp.
	/// </summary>
	private float bluration = 2f;

	private bool mWaiting = true;

	IEnumerator AnimateChain ()
	{
		yield return new WaitForSeconds (0.5f);

		if (OnBlur != null)
		{
			OnBlur();
		}

		// Blocks until Rezoom sets mWaiting to false.
		while (mWaiting)
		{
			yield return null;
		}

		yield return new WaitForSeconds (1.5f);

		if (OnRezoom != null)
		{
			OnRezoom();
		}
	}

	IEnumerator BlurCamera ()
	{
		BlurEffect blur = GameObject.Find ("Camera").GetComponent<BlurEffect> ();
		
		if (!SystemInfo.supportsImageEffects)
		{
			blur.enabled = false;
			yield break;
		}
		
		if (!blur.blurShader || !blur.blurShader.isSupported)
		{
			blur.enabled = false;
			yield break;
		}
		
		blur.enabled = true;

		float timer = 0f;
		while (timer < bluration)
		{
			// The iteration count rises from 0 to 10 at the midpoint and falls back to 0.
			blur.iterations = (int)QuadraticInterpolation (0f, 10f, timer / bluration);
			timer += Time.deltaTime;

			while (timer > bluration / 2f && mWaiting) yield return null;
			
			yield return null;
		}

		blur.enabled = false;
	}

	IEnumerator Blackout ()
	{
		if (board == null) yield break;
		
		yield return StartCoroutine (board.ToggleVignette (true, 0.5f));
		yield return new WaitForSeconds (0.25f);
		yield return StartCoroutine (board.ToggleOverlay (true, 0.5f));
		
		float timer = 0f;
		// Ends early once Rezoom is called, or after bluration seconds even if it never is.
		while (timer < bluration && mWaiting)
		{
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}
		
		yield return StartCoroutine (board.ToggleOverlay (false, 0.5f));
		yield return new WaitForSeconds (0.25f);
		yield return StartCoroutine (board.ToggleVignette (false, 0.5f));
	}

	public void Play ()
	{
		mWaiting = true;

		StartCoroutine (AnimateChain ());
		StartCoroutine (Blackout ());
	}

	public void Rezoom ()
	{
		mWaiting = false;
	}

	/// <summary>
	/// Maps t along a parabola: 0 gives 0, 0.5 gives 1 and 1 gives 0. For example, t = 0.25 gives
	/// 0.75, which lerps to 7.5 and is cut to 7 iterations by the int cast.
	/// </summary>
	float QuadraticInterpolation (float min, float max, float t)
	{
		t *= 2f;
		t--;
		t *= t;
		t *= -1f;
		t += 1f;
		
		return Mathf.Lerp (min, max, t);
	}
}
