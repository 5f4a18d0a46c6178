/*
 * Turns finger gestures into panning, pinch zoom and tap zoom of the map transform, and turns taps
 * into slot or interactive events. Start subscribes to the FingerGestures events. A finger-down
 * that hits the board, a slot or an interactive collider is tracked. Update averages the tracked
 * fingers' movement into a clamped pan and, with two fingers, scales relative to the distance at
 * the start of the pinch. Double tap zooms in and two-finger tap zooms out by 1.5 through tweens.
 * ClampPosition bounds positions by the board size at the current or target scale, and the
 * resulting position is written to LocationManager.Instance.CurrentMapPosition.
 */
using UnityEngine;

public partial class DDMapInput : MonoBehaviour
{
	public delegate void OnTapSlotDelegate(GameObject slot);
	
	public delegate void OnTapInteractiveDelegate(GameObject interactive);
	
	public event OnTapSlotDelegate OnTapSlot;
	
	public event OnTapInteractiveDelegate OnTapInteractive;
	
	public float tapDuration = 0.25f;
	
	public float minimumScale = 0.25f;
	
	public float maximumScale = 1.5f;
	
	/// <summary>
	/// Extra pan margins in reference units. leftLimit raises the maximum x in ClampPosition and
	/// rightLimit lowers the minimum.
	/// </summary>
	public float leftLimit;
	
	public float rightLimit;
	
	/// <summary>
	/// Vertical pan margins. topLimit lowers the minimum y in ClampPosition and bottomLimit raises
	/// the maximum.
	/// </summary>
	public float topLimit = 120f;
	
	public float bottomLimit = 180f;

	/// <summary>
	/// A hit on this collider counts as touching the map, and its localScale times the map scale
	/// gives the board size used for clamping.
	/// </summary>
	public Collider boardCollider;
	
	public Collider[] slotColliders;
	
	public Collider[] interactiveColliders;

	/// <summary>
	/// Fingers that went down on the map. All of them drive the pan, and the first two drive the
	/// pinch.
	/// </summary>
	BetterList<FingerGestures.Finger> mFingerList;
	
	/// <summary>
	/// Set on the first frame with two tracked fingers. It is cleared when either of the first two
	/// lifts, so the next pinch takes a fresh baseline.
	/// </summary>
	bool mIsPinching;
	
	float mInitialScale;
	
	float mInitialPinchDistance;
	
	/// <summary>
	/// Converts screen pixels to a virtual screen 960 units tall; for example, a 480 pixel high
	/// screen gives 2.
	/// </summary>
	float mScreenHeightFactor;
	
	/// <summary>
	/// Screen width in the same 960-high units; for example, 1280x720 gives about 1706.7.
	/// </summary>
	float mAdjustedScreenWidth;
	
	TweenPosition positionTweener;
	
	TweenScale scaleTweener;
	
	/// <summary>
	/// Whether the most recent finger-down hit the map. Tap handlers do nothing when it is false.
	/// </summary>
	bool mTouchingMap;

	void Start()
	{
		mFingerList = new BetterList<FingerGestures.Finger>();
		UpdateScreenFactors ();

		// Both tweeners start disabled and run only when TweenTranslation or TweenScale resets and
		// enables them.
		positionTweener = gameObject.AddComponent<TweenPosition>();
		positionTweener.enabled = false;
		positionTweener.duration = 0.25f;
		positionTweener.method = UITweener.Method.EaseInOut;

		scaleTweener = gameObject.AddComponent<TweenScale>();
		scaleTweener.enabled = false;
		scaleTweener.duration = 0.25f;
		scaleTweener.method = UITweener.Method.EaseInOut;

		// The events are static, so OnDestroy must remove these handlers to stop callbacks
		// reaching a destroyed map.
		FingerGestures.OnFingerDown += HandleFingerGesturesOnFingerDown;
		FingerGestures.OnFingerUp += HandleFingerGesturesOnFingerUp;
		FingerGestures.OnDoubleTap += HandleFingerGesturesOnDoubleTap;
		FingerGestures.OnTwoFingerTap += HandleFingerGesturesOnTwoFingerTap;
		FingerGestures.OnTap += HandleFingerGesturesOnTap;
	}

	void OnDestroy()
	{
		FingerGestures.OnFingerDown -= HandleFingerGesturesOnFingerDown;
		FingerGestures.OnFingerUp -= HandleFingerGesturesOnFingerUp;
		FingerGestures.OnDoubleTap -= HandleFingerGesturesOnDoubleTap;
		FingerGestures.OnTwoFingerTap -= HandleFingerGesturesOnTwoFingerTap;
		FingerGestures.OnTap -= HandleFingerGesturesOnTap;
	}
	
	void Update()
	{
		// Recomputed every frame so that a change in screen size applies immediately.
		UpdateScreenFactors ();
		if (mFingerList.size > 0)
		{
			Vector2 deltaDistance = new Vector2(0f, 0f);
			for (int i = 0; i < mFingerList.size; ++i)
			{
				FingerGestures.Finger finger = mFingerList[i];

				// only account for fingers that have moved
				if (finger.StartPosition != finger.Position)
				{
					deltaDistance += finger.DeltaPosition;
				}
			}
			
			// Fingers that have not moved still count in the divisor, so one finger moving 10
			// pixels next to a resting finger pans by 5.
			deltaDistance /= mFingerList.size; // average the deltas of all fingers
			
			// Turns the pixel delta into reference units before it is applied to localPosition.
			deltaDistance *= mScreenHeightFactor;
			
			Vector3 newPosition = transform.localPosition + new Vector3(deltaDistance.x, deltaDistance.y, 0f);
			transform.localPosition = Translate (newPosition);

			if (mFingerList.size >= 2)
			{
				// Distance in screen pixels between the first two tracked fingers.
				float newPinchDistance = Vector2.Distance(mFingerList[0].Position, mFingerList[1].Position);
				if (mIsPinching)
				{
					Vector3 newScale;
					Vector3 scalePosition;
					// The requested scale is the starting scale times the change in distance; for
					// example, a scale of 1 with a pinch growing from 100 to 150 pixels requests
					// 1.5.
					Scale (mInitialScale * newPinchDistance / mInitialPinchDistance, out newScale, out scalePosition);
					transform.localScale = newScale;
					transform.localPosition = scalePosition;
				}
				else
				{
					// The first two-finger frame only records the baseline and does not scale.
					mIsPinching = true;
					mInitialScale = transform.localScale.x;
					mInitialPinchDistance = newPinchDistance;
				}
			}
			
			LocationManager.Instance.CurrentMapPosition = transform.localPosition;
		}
	}
	
	void UpdateScreenFactors ()
	{
		mScreenHeightFactor = 960f / Screen.height;
		mAdjustedScreenWidth = (float)Screen.width / (float)Screen.height * 960f;
	}

	void HandleFingerGesturesOnFingerDown (int fingerIndex, Vector2 fingerPos)
	{
		if (CheckTouch (fingerPos))
		{
			// Only fingers that land on the map are tracked, so touches elsewhere neither pan nor
			// pinch.
			mFingerList.Add (FingerGestures.GetFinger (fingerIndex));
			mTouchingMap = true;
		}
		else
		{
			mTouchingMap = false;
		}
	}
	
	void HandleFingerGesturesOnFingerUp (int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
		FingerGestures.Finger finger = FingerGestures.GetFinger (fingerIndex);
		// Only the first two entries define the pinch, so lifting either of them ends it.
		for (int i = 0; i < mFingerList.size && i < 2; ++i)
		{
			if (mFingerList[i] == finger)
			{
				mIsPinching = false;
			}
		}
		
		mFingerList.Remove (finger);
	}
	
	void HandleFingerGesturesOnDoubleTap (Vector2 fingerPos)
	{
		if (mTouchingMap && CheckTouch (fingerPos))
		{
			// zoom-in
			Vector2 screenCenter = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
			Vector2 delta = fingerPos - screenCenter;
			// Shifting the map by the tap's offset from the screen centre moves the tapped point
			// toward the middle.
			Vector3 recentre = transform.localPosition - (Vector3)delta;
			
			Vector3 newScale;
			Vector3 scalePosition;
			// TweenScale also starts a position tween to scalePosition. The TweenTranslation call
			// below resets the same tweener, so the recentred target is the one that plays.
			Scale (transform.localScale.x * 1.5f, out newScale, out scalePosition);
			TweenScale(newScale, scalePosition);
			// Because the scale tween is now enabled, ClampPosition clamps against the target
			// scale rather than the current one.
			TweenTranslation (Translate (recentre));
		}
	}
	
	void HandleFingerGesturesOnTwoFingerTap (Vector2 fingerPos)
	{
		if (mTouchingMap && CheckTouch (fingerPos))
		{
			// zoom out
			Vector3 newScale;
			Vector3 scalePosition;
			// Zooming out divides the current x scale by 1.5; for example, 0.9 becomes 0.6.
			Scale (transform.localScale.x / 1.5f, out newScale, out scalePosition);
			TweenScale (newScale, scalePosition);
			
			Vector2 screenCenter = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
			Vector2 delta = fingerPos - screenCenter;
			// This recentre starts from the current localPosition, not from scalePosition, and it
			// replaces the position tween that TweenScale just started.
			TweenTranslation (Translate (transform.localPosition - (Vector3)delta));
		}
	}
	
	void HandleFingerGesturesOnTap (Vector2 fingerPos)
	{
		if (mTouchingMap)
		{
			// Slots are checked before interactives, so a collider listed in both arrays raises
			// only OnTapSlot.
			Ray ray = Camera.main.ScreenPointToRay (fingerPos);
			RaycastHit hit;
			if (Physics.Raycast (ray, out hit))
			{
				GameObject gameObject;
				if (CheckHitAgainstSlots (hit, out gameObject))
				{
					if (OnTapSlot != null)
					{
						OnTapSlot(gameObject);
					}
				}
				else if (CheckHitAgainstInteractives(hit, out gameObject))
				{
					if (OnTapInteractive != null)
					{
						OnTapInteractive(gameObject);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns true when the nearest raycast hit is the board, a slot or an interactive collider. A
	/// hit on any other collider, or no hit, returns false.
	/// </summary>
	bool CheckTouch (Vector2 fingerPos)
	{
		Ray ray = Camera.main.ScreenPointToRay (fingerPos);
		RaycastHit hit;
		if (Physics.Raycast (ray, out hit))
		{
			GameObject gameObject;
			if (CheckHitAgainstBoard (hit) ||
			    CheckHitAgainstSlots (hit, out gameObject) ||
			    CheckHitAgainstInteractives (hit, out gameObject)) return true;
		}
		return false;
	}

	bool CheckHitAgainstBoard (RaycastHit hit)
	{
		if (hit.collider == boardCollider)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// On a match, returns the collider's GameObject. When nothing matches, slot is set to null.
	/// </summary>
	bool CheckHitAgainstSlots (RaycastHit hit, out GameObject slot)
	{
		for (int i = 0 ; i < slotColliders.Length ; ++i)
		{
			if (hit.collider == slotColliders[i])
			{
				slot = slotColliders[i].gameObject;
				return true;
			}
		}
		
		slot = null;
		return false;
	}
	
	bool CheckHitAgainstInteractives (RaycastHit hit, out GameObject interactive)
	{
		for (int i = 0 ; i < interactiveColliders.Length ; ++i)
		{
			if (hit.collider == interactiveColliders[i])
			{
				interactive = interactiveColliders[i].gameObject;
				return true;
			}
		}
		
		interactive = null;
		return false;
	}
	
	Vector3 Translate (Vector3 position)
	{
		return ClampPosition (position);
	}
	
	Vector3 ClampPosition (Vector3 position)
	{
		Vector3 boardSize;
		// During a scale tween the bounds use the tween's target scale, so a position chosen now
		// is still valid when the zoom ends.
		if (scaleTweener.enabled)
		{
			boardSize = boardCollider.transform.localScale * scaleTweener.to.x;
		}
		else
		{
			boardSize = boardCollider.transform.localScale * transform.localScale.x;
		}
		
		// For example, a board 3000 wide at scale 1 on a screen 1707 units wide with zero limits
		// gives x bounds of about -646.5 to 646.5.
		float minX = -boardSize.x * 0.5f + mAdjustedScreenWidth * 0.5f - rightLimit;
		float maxX = boardSize.x * 0.5f - mAdjustedScreenWidth * 0.5f + leftLimit;
		
		// 480 is half the 960 reference height. For example, a board 2000 high with limits 120 and
		// 180 gives y bounds of -640 to 700.
		float topLimitFactor = -boardSize.y * 0.5f + 480f - topLimit;
		float bottomLimitFactor = boardSize.y * 0.5f - 480f + bottomLimit;

		position.x = Mathf.Clamp (position.x, minX, maxX);
		position.y = Mathf.Clamp (position.y, topLimitFactor, bottomLimitFactor);
		
		return position;
	}
	
	void TweenTranslation (Vector3 position, bool ignoreClamp = false)
	{
		if (!ignoreClamp)
		{
			position = ClampPosition (position);
		}

		// The tween starts from wherever the map is now, and Reset restarts it from the beginning.
		positionTweener.from = transform.localPosition;
		positionTweener.to = position;

		positionTweener.Reset ();
		positionTweener.enabled = true;
		
		// The destination is published at once, before the tween reaches it.
		LocationManager.Instance.CurrentMapPosition = position;
	}
	
	void TweenScale (Vector3 newScale, Vector3 newPosition)
	{
		scaleTweener.from = transform.localScale;
		scaleTweener.to = newScale;

		scaleTweener.Reset ();
		scaleTweener.enabled = true;

		// Both tweens last 0.25 seconds with EaseInOut, so the scale and position move in step.
		TweenTranslation (newPosition);
	}
	
	public void Focus (Vector3 position, bool ignoreClamp = false)
	{
		// Negating the point and multiplying it by the current scale brings that board-local point
		// to the map's origin. Clamping is skipped.
		Vector3 target = new Vector3(-position.x * transform.localScale.x, -position.y * transform.localScale.y, transform.localPosition.z);
		TweenTranslation (target, true);
	}
	
	public void ResetScale ()
	{
		Vector3 newScale;
		Vector3 scalePosition;
		// Sets an absolute scale of 0.5 rather than a relative one.
		Scale (0.5f, out newScale, out scalePosition);
		TweenScale (newScale, scalePosition);
	}

	public void ZoomLocation ()
	{
		Vector3 newScale;
		Vector3 scalePosition;
		// Sets an absolute scale of 1.5 rather than a relative one.
		Scale (1.5f, out newScale, out scalePosition);
		TweenScale (newScale, scalePosition);
	}
}
