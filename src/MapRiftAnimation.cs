/*
 * Shows a rift-closing effect. Play loads the prefab from Resources, adds it as a child and plays
 * the optional sound. TurnOff hides the effect after 0.5 seconds and then raises OnFinish.
 */
using UnityEngine;
using System.Collections;

public class MapRiftAnimation : MonoBehaviour
{
	public delegate void OnFinishDelegate(MapRiftAnimation sender);
	
	public event OnFinishDelegate OnFinish;

	AudioSource mSound;

	public void Play()
	{
		// The prefab is loaded on every call, and each call adds a new child object.
		GameObject riftPrefab = (GameObject)Resources.Load ("Prefabs/Map/MapRiftClose");
		
		GameObject rift = NGUITools.AddChild(gameObject, riftPrefab);
		
		// play sound
		if (mSound != null) mSound.Play ();
		
		NGUITools.SetActive (rift, true);
		
		StartCoroutine (TurnOff (rift, 0.5f));
	}

	IEnumerator TurnOff (GameObject go, float delay)
	{
		yield return new WaitForSeconds (delay);
		
		NGUITools.SetActive (go, false);
		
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
