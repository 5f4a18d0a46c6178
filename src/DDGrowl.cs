/*
 * Takes growl requests and keeps a progress total for a slider, running timed phases: a 2.5-second
 * wait, one progress step per growl received, then a slide-out. Flags shared by the coroutines
 * decide whether a growl starts a cycle, adds a step, or restarts after the slide-out.
 */
using UnityEngine;
using System.Collections;

public class DDGrowl: MonoBehaviour {
	private bool 	_growling;
	private bool 	_animatingGrowlOut;
	private bool 	_animatingProgress;
	private bool	_addMoreProgress;
	private float	_waitTime;
	private float	_growlAnimDuration = 0.5f;
	private float 	_animationDuration = 1.0f;

	public float 	_yDropDistance;
	public UISlider _progressBar;
	private float 	_maxWidth;

	public float 	_incPercentage;
	private float 	_incAmount;
	private float	_newTotal;
	
	void Awake() {
		if (_progressBar == null)
		{
			Debug.Log ("DDGrowl : Missing link to UISlider");
			return;
		}
		_maxWidth = _progressBar.fullSize.x;
		// Example: a full width of 200 and _incPercentage of 10 give a step of 20.
		_incAmount = _maxWidth * (_incPercentage / 100);
		_newTotal = _progressBar.foreground.localScale.x;
	}

	public void OnGrowl()
	{
		addPercentage ();
		
		if (!_growling) {
			StartCoroutine (DoGrowl ());
		}

		// At full width no step is flagged, so a growl during the slide-out restarts a cycle after
		// it.
		if (_animatingGrowlOut && !_addMoreProgress) {
			StartCoroutine (WaitForAnim ());
		}
	}
	
	IEnumerator WaitForAnim() {
		yield return new WaitForSeconds (_growlAnimDuration);
		StartCoroutine (DoGrowl ());
	}

	IEnumerator DoGrowl()
	{
		Debug.Log ("DDGrowl : DoGrowl.");
		
		_growling = true;
		_waitTime = 0f;
		
		yield return new WaitForSeconds(2.5f);
		// updateGrowl runs to its first wait before CheckGrowl starts, so _animatingProgress is
		// already set when checked.
		StartCoroutine(updateGrowl ());
															
		StartCoroutine(CheckGrowl ());
	}

	private void addPercentage()
	{
		Debug.Log ("DDGrowl : AddPercentage : MaxWidth = " + _maxWidth + "  NewTotal = " + _newTotal + "  IncAmount = " + _incAmount);

		if(_newTotal < _maxWidth)
			_addMoreProgress = true;

		// The total is capped at full width: 190 plus a step of 20 becomes 200, and growls at full
		// width flag no step.
		if(_newTotal + _incAmount < _maxWidth)
			_newTotal += _incAmount;
		else _newTotal = _maxWidth;
	}
	
	private IEnumerator updateGrowl()
	{
		Debug.Log ("DDGrowl : UpdateGrowl.");
		
		// A growl during a step sets the flag again and adds one more step.
		while(_addMoreProgress) {
			Debug.Log ("DDGrowl : updateGrowl : Adding more progress from: " + _progressBar.sliderValue + " to " + _newTotal);
			_addMoreProgress = false;
			_animatingProgress = true;
			_waitTime += _animationDuration;
			yield return new WaitForSeconds(_animationDuration);
		}
		_animatingProgress = false;
	}

	IEnumerator CheckGrowl() {
		
		Debug.Log ("DDGrowl : CheckGrowl.");
		
		while (_animatingProgress) {
			Debug.Log ("DDGrowl : Waiting for progressBar animation...");
			// Waits out the step time gathered so far, then checks again for steps added
			// meanwhile.
			float thisTime = _waitTime;
			_waitTime = 0;
			yield return new WaitForSeconds(thisTime);
		}

		StartCoroutine (EndGrowl ());
	}

	IEnumerator EndGrowl() {
		Debug.Log ("DDGrowl : EndGrowl.");
		
		// Wait for the growl to move off screen and then set _growling = false;
		
		_animatingGrowlOut = true;

		yield return new WaitForSeconds (_growlAnimDuration);

		_growling = false;
		_animatingGrowlOut = false;
				
		// A growl flagged during the slide-out starts a new cycle.
		if(_addMoreProgress) {
			StartCoroutine (DoGrowl ());
		}
	}
}
