/*
 * Plays a one-second hit effect on an object. It adds a fast side-to-side shake, a fade to
 * transparent, a red tint, and the same fade on any child texture named "Shadow". It then plays
 * the optional sound and raises OnFinish after one second.
 */
using UnityEngine;
using System.Collections;

public class MapHuntAnimation : MonoBehaviour
{
	public delegate void OnFinishDelegate(MapHuntAnimation sender);
	
	public event OnFinishDelegate OnFinish;

	AudioSource mSound;

	public void Play()
	{
		// shake
		TweenPosition tweenP = gameObject.AddComponent<TweenPosition> ();
		tweenP.method = UITweener.Method.EaseInOut;
		tweenP.style = UITweener.Style.PingPong;
		// Each half-cycle lasts 0.05 seconds, swinging 10 units either side on x.
		tweenP.duration = 0.05f;
		tweenP.from = new Vector3(-10f, 0f, 0f);
		tweenP.to = new Vector3(10f, 0f, 0f);
		tweenP.Play (true);

		// fade out
		TweenAlpha tweenA = gameObject.AddComponent<TweenAlpha> ();
		tweenA.duration = 1f;
		tweenA.from = 1f;
		tweenA.to = 0f;
		tweenA.Play (true);

		// tint red
		TweenColor tweenC = gameObject.AddComponent<TweenColor> ();
		tweenC.duration = 1f;
		tweenC.to = new Color(255f, 0f, 0f, 0f);
		tweenC.Play (true);

		// repeat fade on shadow
		foreach (UITexture texture in gameObject.GetComponentsInChildren<UITexture> ())
		{
			if (texture.gameObject.name == "Shadow")
			{
				TweenAlpha tweenAlpha = texture.gameObject.AddComponent<TweenAlpha>();
				tweenAlpha.duration = 1f;
				tweenAlpha.from = 1f;
				tweenAlpha.to = 0f;
				tweenAlpha.Play (true);
			}
		}

		if (mSound != null) mSound.Play ();

		// The one-second wait matches the one-second fade and tint, so OnFinish fires as they end.
		StartCoroutine (Finished ());
	}

	IEnumerator Finished ()
	{
		yield return new WaitForSeconds (1f);
		
		if (OnFinish != null)
		{
			OnFinish(this);
		}
	}
	
	public AudioSource SoundClip
	{
		set { mSound = value; }
	}
}
