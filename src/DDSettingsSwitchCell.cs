/*
 * An on/off switch held as a slider value of 0 or 1. Setup and SetState load a state, OnSwitchHit
 * flips it with a click sound, and OnSliderChange forwards changes upward as ValueChanged.
 */
using UnityEngine;

public class DDSettingsSwitchCell : MonoBehaviour {

	public UILabel _titleLabel;
	public UILabel _switchOnLabel;
	public UILabel _switchOffLabel;
	public UISlider _sliderObject;
	
	string _key;
	bool mSwitchState = false;
	public AudioSource clickSound;
	
	public void Setup(string key)
	{
		bool state = (PlayerPrefs.GetInt(key) == 0) ? false : true;
		SetState(state);
	}
	
	public string Title{
		set { _titleLabel.text = value; }
	}
	
	public string SwitchOn {
		set { _switchOnLabel.text = value; }
	}
	
	public string SwitchOff {
		set { _switchOffLabel.text = value; }
	}
	
	public string Key {
		get { return _key; }
		set { _key = value; }
	}
	
	protected virtual void OnSliderChange(){
		Debug.Log("DDSettingsSwitchCell - OnSliderChange : Switch Cell Slider Changed to " + _sliderObject.sliderValue);
		// Reaches a ValueChanged method on this object or its ancestors, such as the settings
		// root, which stores the value under Key. A missing receiver raises no error.
		SendMessageUpwards("ValueChanged", this, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnSwitchHit(){
		if (_sliderObject.sliderValue == 0f) {
			_sliderObject.sliderValue = 1f;
		} else {
			_sliderObject.sliderValue = 0f;
		}
		clickSound.Play();
	}
	
	public void SetState(bool state)
	{
		if (state)
		{
			_sliderObject.sliderValue = 1f;
		} else {
			_sliderObject.sliderValue = 0f;
		}
	}
}
