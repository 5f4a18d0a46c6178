/*
 * Plays sound effects by name. Each effect is a child object of this manager that carries an
 * AudioSource. Start indexes every direct child by its name, and PlaySound looks that name up and
 * plays the source.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
	private Dictionary<string, GameObject> mSoundObjects = new Dictionary<string, GameObject>();
	
	protected override void Init ()
	{
	
	}
	
	public void Start ()
	{
		Debug.Log("DDMenuSounds::Start");
		int childCount = transform.GetChildCount();
		
		for(int i = 0; i < childCount; i++)
		{
			Transform child = transform.GetChild(i);
			// Dictionary.Add throws on a repeated key, so two children sharing a name stop
			// indexing at the second one.
			mSoundObjects.Add(child.name, child.gameObject);
			
			Debug.Log("DDMenuSounds Adding sfx " + child.name );
		}
	}

	public void PlaySound( string name )
	{
		// An unknown name, or a call made before Start, throws KeyNotFoundException.
		AudioSource source = mSoundObjects[ name ].GetComponent<AudioSource>();
		source.Play();
	}
	
	private IEnumerator StopSound( string name )
	{
		yield return new WaitForSeconds( 1 );
	}
}
