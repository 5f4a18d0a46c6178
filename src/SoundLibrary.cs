/*
 * Plays sound clips by name through one AudioSource. Start indexes soundClips by clip name.
 * PlayClip cuts the name at its last dot ("roar.wav" becomes "roar") and logs when no clip is
 * found.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundLibrary : MonoBehaviour {
	
	public AudioClip[] soundClips;
	public AudioSource source;
	
	private Dictionary<string, AudioClip> mClipDict = new Dictionary<string, AudioClip>();
	
	// Use this for initialization
	void Start () 
	{
		foreach(AudioClip clip in soundClips)
		{
			// Dictionary.Add throws on a repeated key, so clip names must be unique; PlayClip
			// finds nothing before Start has run.
			mClipDict.Add(clip.name, clip);
		}
	}
	
	public void PlayClip (string clipName) 
	{
		int idx = clipName.LastIndexOf(".");
		if(idx >= 0)
		{
			clipName = clipName.Substring(0, idx);
		}
		
		AudioClip clip;
		if(mClipDict.TryGetValue(clipName, out clip) && clip != null)
		    source.PlayOneShot(clip);
		else
			Debug.Log("SoundLibrary::PlayClip - Could not find " + clipName);
	}
}
