/*
 * Moves a spirit sprite around the play area and, when told to swarm a rift, chases and strikes
 * it. Update picks a target, steers toward it with a speed-clamped velocity, and, while swarming,
 * checks for overlap with the rift. Normally the target is a random point chosen by chance; while
 * swarming it is the rift's position. On overlap, HittingRift grows the angry texture for
 * mGrowTime. If the spirit is still swarming the same rift and the game is not over, it then
 * notifies gameRootScript and the rift's DDTearObject and deactivates itself. OnSwarmRift and
 * OffSwarmRift toggle swarming and crossfade the textures through SetAnger.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DDSpiritAI : MonoBehaviour {
	
	// Gameobjects added by the script.
	public DDRiftGameRoot gameRootScript;
	/// <summary>
	/// Half-extents of the area random targets are drawn from; set in Start.
	/// </summary>
	Vector2 mNativeResolution;
	GameObject _rift = null;
	public GameObject _vignette;

	// Gameplay variables
	bool 				mGameOver 		= false;
	bool				mPaused			= false;
	bool				mHitRift		= false;
	bool				mHitTarget		= false;
	public 	bool 		_swarmTheRift 	= false;
	bool				mAngry			= false;

	/// <summary>
	/// Rolled once per unpaused Update in ChangeTarget, so 0.025 means roughly one frame in forty
	/// picks a new point.
	/// </summary>
	public float _spiritADDQuotient 	= 0.025f;	// Percentage chance every turn the spirit will choose a random target
	public GameObject 	_explosion;
	public float 		_spiritAgility 	= 1;
	public float 		_maxSpeed 		= 2.5f;
	public int			_spiritAethyr	= 5;		// Aethyr damage to the player
	Vector3 mVelocity		= new Vector3(0f,0f,0f);
	Vector3 mAcceleration	= new Vector3(0f,0f,0f);
	Vector3 mNewTarget		= new Vector3(0f,0f,-0.5f);
	/// <summary>
	/// Half-width of a square box around the rift, not a circle radius.
	/// </summary>
	float mCollisionRadius 	= 25f;
	
	// Angry, victory, and effect visuals
	public ParticleSystem _trailEmitter;
	public UITexture mTextureNormal;
	public UITexture mTextureAngry;
	Vector3 mScaleNormal;
	Vector3 mScaleAngry;
	bool 	mGrowing = false;
	float 	mGrowTime;
	int		mDeltaMultiplier;

	// Spirit ID #
	public int _spiritID = -1;
	
	float mUnityWidth  = 720f;
	float mUnityHeight = 960f;
	
	private void Start () {
		if (SystemInfo.deviceType == DeviceType.Handheld){
			float currentWidth  = Screen.width;
			float currentHeight = Screen.height;
			float currentRatio  = currentWidth / currentHeight;
			// Keeps height at 960 and scales width by screen aspect: a 1080×1920 screen gives
			// ratio 0.5625 and width 540.
			mUnityWidth	 = mUnityHeight * currentRatio;
			mNativeResolution = new Vector2(mUnityWidth, mUnityHeight);
		} else{
			mNativeResolution = new Vector2(mUnityWidth, mUnityHeight);
		}

		mTextureAngry.MakePixelPerfect();
		mTextureNormal.MakePixelPerfect();
		mTextureNormal.transform.localScale *= 0.8f;
		// The normal scale is taken from the angry texture after MakePixelPerfect; mScaleAngry,
		// ten times that, is the size HittingRift tweens toward.
		mScaleNormal = mTextureAngry.transform.localScale;
		mScaleAngry = mScaleNormal * 10;

		_explosion.SetActiveRecursively(false);
		_trailEmitter.enableEmission = false;

		SetAnger();

		// The parameter is in milliseconds: a value of 1500 gives a 1.5 second grow.
		mGrowTime = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["RIFT_SPIRIT_COLLIDE_TIME"].IntValue / 1000.0f;
		// Multiplies each frame's displacement, so actual movement is this factor times the
		// clamped velocity.
		mDeltaMultiplier = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["RIFT_SPIRIT_TIME_FACTOR"].IntValue;
	}
	
	private void Update () {
		if (!mPaused) {
			ChangeTarget();
			
			if (!mHitTarget) {
				mAcceleration = GetNewAcceleration();

				// Velocity is the rate of change of position.
				mVelocity += mAcceleration * _spiritAgility * _maxSpeed * Time.deltaTime;

				// Make sure the object doesn't exceed max speed.
				float currentVelocity = mVelocity.magnitude;

				// Rescales to exactly _maxSpeed: velocity (3,4,0) with magnitude 5 and max 2.5
				// becomes (1.5,2,0).
				if (currentVelocity > _maxSpeed){
					mVelocity = (_maxSpeed/currentVelocity) * mVelocity;
				}
				// Targets sit at z -0.5, so z is zeroed to keep motion in the plane.
				mVelocity.z = 0f;

				transform.localPosition = transform.localPosition + (mVelocity*Time.deltaTime*mDeltaMultiplier);
			}

			if (_swarmTheRift){
				CollisionCheck();
			}
		}
	}

	void SetAnger(){
		if (_swarmTheRift){
			mAngry	= true;
			_trailEmitter.enableEmission = false;
			// 0.2 second eased crossfade to the angry texture; the else branch fades back.
			TweenAlpha.Begin(mTextureAngry.gameObject, 0.2f, 1).method = UITweener.Method.EaseInOut;
			TweenAlpha.Begin(mTextureNormal.gameObject, 0.2f, 0).method = UITweener.Method.EaseInOut;
		} else {
			mAngry	= false;
			TweenAlpha.Begin(mTextureAngry.gameObject, 0.2f, 0).method = UITweener.Method.EaseInOut;
			TweenAlpha.Begin(mTextureNormal.gameObject, 0.2f, 1).method = UITweener.Method.EaseInOut;
		}
	}

	void ChangeTarget() {
		//Chance of getting a new target.
		if (_swarmTheRift){
			// _rift must already be assigned by OnSwarmRift before swarming begins.
			mNewTarget = _rift.transform.localPosition;									// Constantly update the target if it is swarming.
			mTextureAngry.transform.localScale = mScaleNormal;
		} else if (Random.Range(0f, 1f) < _spiritADDQuotient){
			mHitTarget = false;
			// Random point in [-width, width] × [-height, height].
			float randomX = Random.Range(-mNativeResolution.x, mNativeResolution.x);	// Choose a random target
			float randomY = Random.Range(-mNativeResolution.y, mNativeResolution.y);
			mNewTarget = new Vector3(randomX,randomY,-0.5f);

		} else {																		// If I haven't changed the target, do nothing.
		}
	}
	
	Vector3 GetNewAcceleration() {
		// Acceleration is the direction.
		Vector3 newAcceleration = new Vector3(0f,0f,0f);
		
		Vector3 currentPosition = transform.localPosition;
		newAcceleration = mNewTarget - currentPosition;
		newAcceleration.Normalize();
		
		return newAcceleration;
	}

	public bool GameOver{
		set							{ mGameOver = value; }
	}
	
	public bool Paused{
		set							{ mPaused = value; }
	}
	
	public bool Angry{
		get							{ return mAngry; }
	}
	
	void CollisionCheck() {
		bool inXBounds = false;
		bool inYBounds = false;

		// Strict comparisons: a spirit exactly 25 units from the rift on either axis counts as
		// outside.
		if (gameObject.transform.localPosition.x > _rift.transform.localPosition.x - mCollisionRadius){
			if (gameObject.transform.localPosition.x < _rift.transform.localPosition.x + mCollisionRadius){
				inXBounds = true;
			}
		}
		if (gameObject.transform.localPosition.y > _rift.transform.localPosition.y - mCollisionRadius){
			if (gameObject.transform.localPosition.y < _rift.transform.localPosition.y + mCollisionRadius){
				inYBounds = true;
			}
		}

		if (inXBounds && inYBounds){
			mHitRift = true;
		} else {
			mHitRift = false;
		}

		CheckStatus();
	}
	
	void CheckStatus() {
		// Game over is only noticed here, which runs only while swarming.
		if (mGameOver){
			gameObject.SetActiveRecursively(false);
		} else if (mHitRift){
			// mGrowing stops a second HittingRift from starting while one is already growing.
			if (!mGrowing){
				StartCoroutine(HittingRift());
			}
		} else {
		}
	}

	IEnumerator HittingRift(){
		_vignette.active = true;
		mGrowing = true;

		TweenScale.Begin(mTextureAngry.gameObject, mGrowTime, mScaleAngry);
		gameRootScript.Shake();
		// Remembers the rift so that a switch to another rift during the grow cancels the hit.
		GameObject targetRift = _rift;

		yield return new WaitForSeconds (mGrowTime);
		yield return new WaitForEndOfFrame();
		
		// The hit lands only if the game is still running, swarming continued, and the rift is the
		// same one.
		if (!mGameOver && _swarmTheRift && targetRift == _rift){
			gameRootScript.RiftHit(gameObject);
			DDTearObject riftHit = _rift.GetComponent<DDTearObject>();
			riftHit.OnRiftHit(this);
			_explosion.SetActiveRecursively(true);
			
			StartCoroutine(Kill());
			
		} else {
			// A cancelled hit restores scale; the vignette stays on if the game ended.
			mTextureAngry.transform.localScale = mScaleNormal;
			if (!mGameOver){
				_vignette.active = false;
			}
		}
		mGrowing = false;
	}
	
	void OnSwarmRift(GameObject sender){
		_swarmTheRift = true;
		_rift = sender;
		SetAnger ();
	}
	
	void OffSwarmRift(){
		_swarmTheRift = false;
		SetAnger();
	}
	
	
	/// <summary>
	/// The 0.5 second delay lets the explosion show before the spirit is deactivated.
	/// </summary>
	IEnumerator Kill() {
		yield return new WaitForSeconds (0.5f);
		gameObject.SetActiveRecursively(false);
	}
}
