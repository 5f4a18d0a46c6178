/*
 * Sets the sound switch key, and after each slider change logs the stored value and passes it to
 * PlayerManager.EnableSound.
 */
using UnityEngine;

public class SettingsSoundCell : DDSettingsSwitchCell
{
	// Events & Handlers =============
	private void Start() 
	{ 
		Key = "settings_sound";
	}
		
	protected override void OnSliderChange()
	{ 
		// The base handler runs first, and the stored int is read only after it.
		base.OnSliderChange();
		Debug.Log("Sound Settings: " + PlayerPrefs.GetInt( Key ) );
		SingletonMonoBehaviour<PlayerManager>.Instance.EnableSound( PlayerPrefs.GetInt( "settings_sound" ) );
	}
}
