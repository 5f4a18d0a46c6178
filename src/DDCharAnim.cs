/*
 * Slides the GameObject between two positions with a TweenPosition. It plays forward to show and
 * in reverse over half the duration to hide, and it can restore its starting position.
 */
using UnityEngine;

public class DDCharAnim : MonoBehaviour {

	public float animDuration = 0.5f;  
	public Vector3 startPosition ;    
	public Vector3 endPosition;       
	public TweenPosition tp;     
	
	private Vector3 _originalPosition; 
	private Vector3 _offsetPosition; 
	
	private bool isShowing;         
	
	// Use this for initialization
	void Start () {
		_originalPosition = gameObject.transform.position;
		
		tp.duration = animDuration;
		// The offset is added only here, so AdjustSize affects these endpoints only when it runs
		// before Start.
		tp.from = startPosition+_offsetPosition;
		tp.to = endPosition+_offsetPosition;
		tp.style = UITweener.Style.Once ;
		tp.method = UITweener.Method.EaseIn;
		
	}
	
	public void OnShow ()
	{
		tp.duration = animDuration;
		tp.Play(true);
	}
	
	public void OnHide ()
	{
		// With the default 0.5, hiding takes 0.25 seconds.
		tp.duration = animDuration/2f;
		tp.Play(false);
	}
	
	public void ResetPosition ()
	{
		gameObject.transform.position = _originalPosition;
		AdjustSize(false);
		isShowing = false;
	}
	
	public void AdjustSize (bool needsAdjustment)
	{
		if (needsAdjustment) {
			_offsetPosition = new Vector3(50, -100, 0);
			GetComponent<UIStretch>().enabled = true;
		} else {
			_offsetPosition = new Vector3(0, 0, 0);
			GetComponent<UIStretch>().enabled = false;
		}
	}
}
