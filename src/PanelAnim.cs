/*
 * Slides a panel in from off screen and back out, using a TweenPosition component added on demand.
 * OnShow picks a start position from the tween direction, tweens to the x and y offsets, and then
 * broadcasts HasArrived to the children. OnHide tweens back to the start position from the last
 * OnShow at half the duration, and then restores the position recorded in Start. The _isShowing
 * flag turns a repeated show or hide into a no-op.
 */
using UnityEngine;

public class PanelAnim : MonoBehaviour {
	
	public enum TweenDirection {None,Left,Right,Down,Up};
	public TweenDirection tweenDirection = TweenDirection.None;
	
	private Transform _originalTransform;
	private Vector3 _origPos;
	private Vector3 _startPos;
	public float animDuration = 0.5f;
	public float xOffset = 0;
	public float yOffset = 0;
	private float _zDepth;
	private bool _isShowing = false;
	
	// Use this for initialization
	void Start () 
	{
		_originalTransform = this.gameObject.transform;
		_origPos = _originalTransform.position;
		_zDepth = this.transform.localPosition.z;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	/// <summary>
	/// Sets _startPos from the direction and keeps the panel's z depth. For Left the panel starts
	/// at x 641 and so moves leftwards onto its target. None places it at the origin with z -100.
	/// </summary>
	void CheckDirection()
	{
		const int DISTANCE_OFF_SCREEN = 641;
		const int DISTANCE_OFF_SCREEN_VERT = 961;
		const int NOT_OFF_SCREEN_OFFSET = -100;
		const int NOT_MOVING = 0;
		
		switch(tweenDirection)
		{
		case TweenDirection.Left:
			_startPos = new Vector3(DISTANCE_OFF_SCREEN,NOT_MOVING,_zDepth);
			break;
		case TweenDirection.Right:
			_startPos = new Vector3(-DISTANCE_OFF_SCREEN,NOT_MOVING,_zDepth);
			break;
		case TweenDirection.Down:
			_startPos = new Vector3(NOT_MOVING,DISTANCE_OFF_SCREEN_VERT,_zDepth);
			break;
		case TweenDirection.Up:
			_startPos = new Vector3(NOT_MOVING,-DISTANCE_OFF_SCREEN_VERT,_zDepth);
			break;
		case TweenDirection.None:
			_startPos = new Vector3(NOT_MOVING,NOT_MOVING,NOT_OFF_SCREEN_OFFSET);
			break;
		default:
			_startPos = new Vector3(NOT_MOVING,NOT_MOVING,NOT_OFF_SCREEN_OFFSET);
			break;
		}
	}
	
	public void OnShow()
	{
		if(! _isShowing)
		{
			_isShowing = true;
			
			CheckDirection();
			
			TweenPosition tp = this.gameObject.AddComponent<TweenPosition>();
			tp.duration = animDuration;
			tp.from = _startPos;
			tp.to = new Vector3(xOffset,yOffset,_zDepth);
			tp.style = UITweener.Style.Once;
			tp.method = UITweener.Method.EaseIn;
			tp.Play(true);
			tp.eventReceiver = this.gameObject;
			tp.callWhenFinished = "NowShown";
			
			// The temporary tween component is removed one second after it is added.
			Destroy(tp, 1);
		}
	}
	
	private void NowShown()
	{
		//this will ping the children to look for HasArrived methods if they use them to animate them selves.
		BroadcastMessage("HasArrived", this.gameObject, SendMessageOptions.DontRequireReceiver);
	}
	
	public void OnHide()
	{
		if(_isShowing)
		{
			_isShowing = false;
			
			TweenPosition tp = this.gameObject.AddComponent<TweenPosition>();
			// With the default 0.5 second duration, the hide tween runs for 0.25 seconds.
			tp.duration = animDuration/2;
			tp.to = _startPos;
			tp.from = new Vector3(xOffset,yOffset,_zDepth);
			tp.style = UITweener.Style.Once;
			tp.method = UITweener.Method.EaseIn;
			tp.eventReceiver = this.gameObject;
			tp.callWhenFinished = "ResetPosition";
			
			Destroy(tp, 1);
		}
	}
	
	public void ResetPosition()
	{
		this.gameObject.transform.position = _origPos;
		_isShowing = false;
	}
}
