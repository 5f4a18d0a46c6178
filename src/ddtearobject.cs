/*
 * Runs a rift drawn by four particle emitters whose sizes show how open it is, draining its aethyr
 * to the game root while held. OnRiftActive, for a matching sender, hides the children and waits
 * mTouchDelay. If the rift is still active after that wait it becomes committed, and from then on
 * each Update shrinks the emitters at mRiftCloseRate per second. Aethyr drains in proportion to
 * the shrink, with a floating-text total shown every mTickDuration. Once emitter A's maxSize
 * reaches mMaxClose, the rift notifies gameRootScript, caps the drained total, and deactivates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DDTearObject : MonoBehaviour {
	
	// Necessary local vars	
	public DDRiftGameRoot gameRootScript;
	
	// Necessary child objects
	public ParticleEmitter _emitterA;
	public ParticleEmitter _emitterB;
	public ParticleEmitter _emitterC;
	public ParticleEmitter _emitterD;
	public GameObject _particleShrinking;
	public GameObject _particlePreShrink;
	Vector3 mParticleStartPos;		// These two work together, where on particlePreShrink is enabled instead of actual particles so that the shrinking animation will appear to originate from the center of the rift.
	
	// Rift printing UI
	public int 	 _tearID = -1;

	bool				_RiftActive = false;
	bool				mCommitted = false;	
	double 				mMinOpen	= 0.2f;		// These are the range of possible sizes at which the rift can start.
	double 				mMaxOpen	= 0.5f;
	double 				mMinClose	= 0.01f;		// These are the range of sizes at which the rift can close.
	double 				mMaxClose	= 0.0225f;
	/// <summary>
	/// Assigned from outside through RiftCloseRate; units are size per second.
	/// </summary>
	double 				mRiftCloseRate;					// Rifts shrink at a constant rate, though it can change from rift to rift.
	float  				mTouchDelay = 0.45f;
	public float 		_aethyrStart;
	double				mRiftSize;
	float 				mAethyrDrained;
	float  				_currentAethyr;
	
	Vector2 			mVectorA;
	Vector2 			mVectorB;
	Vector2 			mVectorC;
	Vector2 			mVectorD;
	
	float mTickTimer;
	/// <summary>
	/// About three floating-text reports per second while draining.
	/// </summary>
	float mTickDuration = 0.333f;
	float mTickAethyr;
	float mTotalTime;
	
	private void Start () {
		_currentAethyr = _aethyrStart;
		mParticleStartPos = _particlePreShrink.GetComponent<Transform>().localPosition;
	}
	
	private void Update () {
		// Checked every frame whether or not the rift is held, so an emitter starting at or below
		// mMaxClose closes the rift on its first Update.
		if (_emitterA.maxSize <= mMaxClose){
			_RiftActive = false;
			OnRiftClose();
		}

		if (_RiftActive && mCommitted){
			float deltaSize = (float)(mRiftCloseRate * Time.deltaTime);
			ShrinkSize(deltaSize);

            // maxSize drops by 2·deltaSize per step, so once it has fallen by mRiftSize −
            // mMaxClose the drain sums to _aethyrStart. Example: size 0.5, close 0.0225, start
            // 100, deltaSize 0.01 gives 2·0.01·100/0.4775 ≈ 4.19.
            float deltaAethyr = (float)((2 * deltaSize * _aethyrStart) / (mRiftSize - mMaxClose));
			// If it should be trying to drain more than the rift has left, then limit it to drain only what is left.
			float aethyrToDrain = Mathf.Min(deltaAethyr, _currentAethyr);

			mAethyrDrained += aethyrToDrain;
			_currentAethyr -= aethyrToDrain;

			gameRootScript.UpdateAethyr(aethyrToDrain);

			mTotalTime += Time.deltaTime;

			mTickAethyr += aethyrToDrain;
			mTickTimer += Time.deltaTime;

			if (mTickTimer >= mTickDuration){
				mTickTimer = 0;
				gameRootScript.AddFloatingText(gameObject, "[45f8ff]", mTickAethyr.ToString("0.0"));
				mTickAethyr = 0;
			}
		} else {
			// Releasing clears the commit, so the next hold waits mTouchDelay again; leftover tick
			// aethyr is shown at once.
			mCommitted = false;
			if (mTickAethyr > 0){
				mTickTimer = 0;
				gameRootScript.AddFloatingText(gameObject, "[45f8ff]", mTickAethyr.ToString("0.0"));
				mTickAethyr = 0;
			}
		}
	}
	
	/// <summary>
	/// maxSize shrinks twice as fast as minSize.
	/// </summary>
	void ShrinkSize(float shrink){
		_emitterA.minSize -= shrink;
		_emitterA.maxSize -= shrink*2;
		_emitterB.minSize -= shrink;
		_emitterB.maxSize -= shrink*2;
		_emitterC.minSize -= shrink;
		_emitterC.maxSize -= shrink*2;
		_emitterD.minSize -= shrink;
		_emitterD.maxSize -= shrink*2;
	}
	
	/// <summary>
	/// Scales the current sizes, so calls compound: 0.5 twice leaves 0.25 of the original.
	/// </summary>
	public void SetSize(float percent){
		mVectorA = new Vector2(_emitterA.minSize, _emitterA.maxSize);
		mVectorB = new Vector2(_emitterB.minSize, _emitterB.maxSize);
		mVectorC = new Vector2(_emitterC.minSize, _emitterC.maxSize);
		mVectorD = new Vector2(_emitterD.minSize, _emitterD.maxSize);
		
		_emitterA.minSize = mVectorA.x * percent;
		_emitterA.maxSize = mVectorA.y * percent;
		_emitterB.minSize = mVectorB.x * percent;
		_emitterB.maxSize = mVectorB.y * percent;
		_emitterC.minSize = mVectorC.x * percent;
		_emitterC.maxSize = mVectorC.y * percent;
		_emitterD.minSize = mVectorD.x * percent;
		_emitterD.maxSize = mVectorD.y * percent;
	}
	
	public float AethyrDrained{
		get			{ return mAethyrDrained; }
	}
	
	public float CurrentAethyr{
		get			{ return _currentAethyr; }
	}
	
	public double RiftSize{
		get			{ return mRiftSize; }
		set			{ mRiftSize = value; }
	}
	
	public double RiftCloseRate{
		get			{ return mRiftCloseRate; }
		set			{ mRiftCloseRate = value; }
	}
	
	public double MinOpen{
		get			{ return mMinOpen; }
	}
	
	public double MaxOpen{
		get			{ return mMaxOpen; }
	}
	
	public double MinClose{
		get			{ return mMinClose; }
	}
	
	public double MaxClose{
		get			{ return mMaxClose; }
	}

	public void OnRiftHit(DDSpiritAI spirit){
	}
	
	void OnRiftActive(GameObject sender){
		if (sender == gameObject){
			// Moves the pre-shrink particles to the rift's position so the shrink appears to start
			// from its centre.
			_particlePreShrink.transform.localPosition = gameObject.transform.localPosition;
			NGUITools.SetActiveChildren(gameObject, false);
			
			_emitterA.transform.localPosition = mParticleStartPos;
			
			_RiftActive = true;
			StartCoroutine(Committed());
		}
		
	}
	
	IEnumerator Committed(){
		// A release within the delay leaves _RiftActive false, so the rift never commits.
		yield return new WaitForSeconds (mTouchDelay);
		if (_RiftActive){
			mCommitted = true;
			_particleShrinking.transform.localPosition = transform.localPosition;
		}
	}
	
	void OnRiftDeactive(){
		_particlePreShrink.transform.localPosition = mParticleStartPos;
		_emitterA.transform.localPosition = new Vector3(0,0,_emitterA.transform.localPosition.z);
		
		NGUITools.SetActiveChildren(gameObject, true);
		_RiftActive = false;
	}
	
	void OnRiftClose(){
		gameRootScript.RiftReleased(gameObject);
		
		// Caps the reported total at the rift's starting aethyr.
		if (mAethyrDrained > _aethyrStart){
			mAethyrDrained = _aethyrStart;
		}
		
		gameRootScript.RiftClosed(this);

		KillRift();
	}
	
	/// <summary>
	/// Stops all four emitters, then deactivates the whole object.
	/// </summary>
	public void KillRift() { 
		PlayRift(false);
		gameObject.SetActiveRecursively(false);
	}
	
	public void PlayRift(bool doPlay){
		_emitterA.enabled = doPlay;
		_emitterB.enabled = doPlay;
		_emitterC.enabled = doPlay;
		_emitterD.enabled = doPlay;
	}
}
