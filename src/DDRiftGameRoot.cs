/*
 * Runs one rift round. Start reads settings and the current rift, and SetupRiftGame spawns the
 * tears and spirits as children, then leaves them paused until the help or pause panel resumes
 * play. While the player holds a tear (RiftClicked to RiftReleased or RiftClosed), the spirits
 * swarm it and Update drains the timer slider. The round ends through GetResults when the timer
 * empties, when the last tear closes, or when the fail panel is confirmed after a spirit hit.
 * GetResults adjusts the aethyr score and passes it to PlayerManager.FinishRift, and ShowResults
 * fills the results panel from the result that comes back.
 */
using UnityEngine;
using System.Collections;

public class DDRiftGameRoot : MonoBehaviour {
	public UIPanel Results;
	public UIPanel Abort;
	public UIPanel failPanel;
	bool mFailed;

	// timer
	[SerializeField]
	public UIPanel Tutorial;
	[SerializeField]
	GameObject TimerBarForeground;
	[SerializeField]
	GameObject TimerBarBackground;
	[SerializeField]
	UISlider mTimerSlider;
	bool mTimerTouching;

	// for timer duration, set by tear mass
	float mGameDuration;
	/// <summary>
	/// Seconds of play per unit of tear mass; SetupRiftGame sets mGameDuration = mTearMass *
	/// mTimerFactor.
	/// </summary>
	float mTimerFactor;

	//timer alerts
	[SerializeField]
	GameObject timerAlert;

	//our bonus label (used both for one touch)
	[SerializeField]
	UILabel BonusLabel;

	[SerializeField]
	GameObject BonusPrefab;

	// stats
	int _tearsClosed;
	int mSpiritCount;
	bool mSuccess = true;
	/// <summary>
	/// SpawnSpirit maps a spirit's SpeedPct and AgilityPct (0..100) linearly onto these ranges.
	/// </summary>
	float mSpiritSpeedMin = 8.0f;
	float mSpiritSpeedMax = 25.0f;
	float mSpiritAgilityMin = 5.0f;
	float mSpiritAgilityMax = 25.0f;

	// aethyr
	public UILabel _aethyrTotal;
	/// <summary>
	/// The running score shown on _aethyrTotal; it changes only through UpdateAethyr.
	/// </summary>
	float mAethyrTotal;
	// mMaxAethyr is the sum of all tear aethyr in this rift (this is the max possible point value)
	int mMaxAethyr;
	// mTotalAethyrAvailable is what this rift was rolled to include
	int mTotalAethyrAvailable;

	public UILabel _spiritCount;

	// prefabs
	public GameObject TearPrefabMax;
	public GameObject TearPrefabMin;
	public GameObject SpiritPrefab;
	public GameObject _overlay;
	public TweenPosition backgroundShakeTween;

	// game states
	bool mOneTouch = false;

	// swarm
	bool mShowArrows = true;

	/// <summary>
	/// The tear that is being held; RiftReleased acts only when its sender is this object.
	/// </summary>
	GameObject mActiveTear;

	#region Particles
	[SerializeField]
	GameObject _particleCloseExplosion;

	[SerializeField]
	GameObject _particleShrinking;

	[SerializeField]
	GameObject _particlePreShrink;

	Vector3 mParticleStartPos;
	#endregion

	public GameObject _damageLabel;
	private Vector3 mScoreScale;

	[SerializeField]
	private GameObject _vignetteBad;

	[SerializeField]
	private GameObject _vignetteGood;

	/// <summary>
	/// Sum of every tear's size, built up in SpawnRift; the round's duration is proportional to it.
	/// </summary>
	double mTearMass = 0;

	bool mTimerStarted;
	bool mGameOver;

	string mFailTitle = "[ff2f2f]Close call!";
	string mFailBody = "A spirit nearly got you!\n\nYou lost some of the aethyr in your escape.";

	/// <summary>
	/// Percentage of mMaxAethyr that GetResults requires for a successful round.
	/// </summary>
	float mSuccessPct;

	bool mFloatLeft = true;

	int _spiritsConsumed;
	/// <summary>
	/// Aethyr of the spirit that hit the player; GetResults uses it as a percentage penalty.
	/// </summary>
	int _spiritPower;

	bool mCanVibrate;

	Vector2 mNativeResolution;
	/// <summary>
	/// SpawnRift places a tear inside mMin..mMin+mMax percent of the native size, centred on zero.
	/// With a width of 640: XPct 0 gives -288, 50 gives 0 and 100 gives 288. With a height of 960,
	/// YPct runs from -432 to 336.
	/// </summary>
	float mMinScreenX = 5f;
	float mMaxScreenX = 90f;
	float mMinScreenY = 5f;
	float mMaxScreenY = 80f;

	/// <summary>
	/// On handheld devices Start recomputes this width from the screen aspect and keeps the height
	/// fixed.
	/// </summary>
	float mUnityWidth = 720f;
	float mUnityHeight = 960f;

	/// <summary>
	/// The aethyr reported as gathered: drained tear aethyr plus any leftover from closed tears,
	/// then adjusted in GetResults.
	/// </summary>
	float mAethyrGathered;

	int _riftingExp;

	public BetterList<GameObject> SpiritList;
	public BetterList<GameObject> TearList;
	BetterList<int> TearsClosedIDList;
	BetterList<int> SpiritsConsumedIDList;

	BetterList<RiftRewardModel> mRewardList;
	BetterList<string> mRewardIDs;

	[SerializeField]
	GameObject HelperArrowsPrefab;

	public AudioSource riftStartSound;
	public AudioSource riftSealingSound;
	public AudioSource riftEndSound;

	private void Start() {
		_overlay.active = false;
		_vignetteBad.active = false;
		mScoreScale = _aethyrTotal.transform.localScale;
		mParticleStartPos = _particleShrinking.transform.localPosition;

		SpiritList = new BetterList<GameObject>();
		TearList = new BetterList<GameObject>();

		mRewardList = new BetterList<RiftRewardModel>();
		mRewardIDs = new BetterList<string>();

		TearsClosedIDList = new BetterList<int>();
		SpiritsConsumedIDList = new BetterList<int>();

		// read game parameters
		mTimerFactor = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["RIFT_GAME_TIME_FACTOR"].IntValue;

		// find out how wide the equivalent bounds would be if we were using the given native height resolution
		// we only want to do this on phones, where the screen has a different aspect than the overall mock-up
		if( SystemInfo.deviceType == DeviceType.Handheld ) {
			float width = (float)Screen.width;
			float height = (float)Screen.height;
			float aspect = width / height;
			// A 1080x1920 screen has an aspect of 0.5625, which gives a native layout of 540x960.
			mUnityWidth = mUnityHeight * aspect;
			mNativeResolution = new Vector2( mUnityWidth, mUnityHeight );
		}
		else {
			mNativeResolution = new Vector2( 640, 960 );
		}

		// other settings based on player prefs
		string vibeyKey = "vibration_rift";
		// A missing key reads as 0, so vibration stays off until it is enabled. RiftHelp defaults
		// to 1, which shows the arrows until RiftClosed stores 0.
		mCanVibrate = (PlayerPrefs.GetInt( vibeyKey ) == 0) ? false : true;

		mShowArrows = (PlayerPrefs.GetInt( "RiftHelp", 1 ) == 0) ? false : true;

		SetupRiftGame( SingletonMonoBehaviour<PlayerManager>.Instance.CurrentRift );
	}

	void SetupRiftGame( RiftModel rift ) {
		// Seeding from the rift id makes the random spirit headings in SpawnSpirit repeat for the
		// same rift.
		Random.seed = rift.RiftId;

		// get rewards
		mRewardList = rift.Rewards;

		// set max aethyr
		mTotalAethyrAvailable = rift.MaxAethyr;

		// spawn tears
		for( int index = 0; index < rift.NumTears; ++index ) {
			// Reads exactly NumTears entries, so Tears must hold at least that many; the same
			// holds for Spirits below.
			TearModel tear = rift.Tears[index];
			SpawnRift( tear );
		}

		for( int index = 0; index < rift.NumSpirits; ++index ) {
			SpiritModel spirit = rift.Spirits[index];
			SpawnSpirit( spirit );
		}

		_riftingExp = rift.RiftingExp;
		mSuccessPct = rift.SuccessPct;

		// Called after every tear has been added so that the label shows the final mMaxAethyr.
		UpdateAethyr( 0 );
		// Must come after the spawn loop, because mTearMass is only complete then.
		mGameDuration = (float)(mTearMass * mTimerFactor);

		// The round starts paused, with the timer stopped, until OnHelpClose, OnResume or the
		// popup overload of OnPause unpauses it.
		OnPause( true );

		StartCoroutine( BuildTimerButton() );
	}

	void OnNavigate() {
		NavigationPanel.Navigate(Tutorial, NavigationButton.NavigationType.ShowPanelOnTop, true);
	}

	void SortRewards( BetterList<int> rewards ) {
	}

	void SpawnRift( TearModel tear ) {
		GameObject currTear = NGUITools.AddChild( gameObject, TearPrefabMin );
		DDTearObject tearScript = currTear.GetComponent<DDTearObject>();
		TearList.Add( currTear );

		tearScript._tearID = tear.TearId;
		tearScript.gameRootScript = this;

		double maxTear = tearScript.MaxOpen;
		double minTear = tearScript.MaxClose;
		// Interpolates between the prefab's closed and open sizes. For example, MaxOpen 2,
		// MaxClose 0.5 and SizePct 40 give 1.5 * 0.4 + 0.5 = 1.1.
		double tearSize = (maxTear - minTear) * tear.SizePct / 100d + minTear;
		mTearMass += tearSize;
		tearScript.RiftSize = tearSize;

		// decide the small bit
		tearScript.SetSize( (float)tear.SizePct / 100f );
		// The parameter is stored as a whole percentage, so a value of 25 gives a close rate of
		// 0.25.
		tearScript.RiftCloseRate = (float)SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["RIFT_ABSORPTION_RATE"].IntValue / 100.0f;

		Debug.Log(this + " SpawnRift : tearSize = " + tearSize.ToString() + " tearPct = " + tear.SizePct.ToString() + " CloseRate = " + tearScript.RiftCloseRate.ToString() );
		
		tearScript._aethyrStart = tear.Aethyr;
		mMaxAethyr += tear.Aethyr;

		// tear location
		currTear.transform.localPosition = new Vector3(
				(mNativeResolution.x * ((float)tear.XPct / 100f)) * (mMaxScreenX / 100f) - ((mNativeResolution.x / 2) - (mNativeResolution.x * (mMinScreenX / 100f))),
				(mNativeResolution.y * ((float)tear.YPct / 100f)) * (mMaxScreenY / 100f) - ((mNativeResolution.y / 2) - (mNativeResolution.y * (mMinScreenY / 100f))),
				currTear.transform.localPosition.z
			);

		// These two components send press and release on this tear to RiftClicked and RiftReleased
		// on the root, with the tear object as the sender.
		UIButtonMessage upClicked = currTear.AddComponent<UIButtonMessage>();
		upClicked.target = gameObject;
		upClicked.trigger = UIButtonMessage.Trigger.OnPress;
		upClicked.functionName = "RiftClicked";

		UIButtonMessage upReleased = currTear.AddComponent<UIButtonMessage>();
		upReleased.target = gameObject;
		upReleased.trigger = UIButtonMessage.Trigger.OnRelease;
		upReleased.functionName = "RiftReleased";

		// particles
		tearScript._particleShrinking = _particleShrinking;
		// Every tear is given references to the root's same two particle objects, not copies of
		// them.
		tearScript._particlePreShrink = _particlePreShrink;

		// create forever arrows
		if (mShowArrows)
			NGUITools.AddChild(currTear, HelperArrowsPrefab);
	}

	public void SpawnSpirit( SpiritModel spirit ) {
		GameObject currSpirit = NGUITools.AddChild( gameObject, SpiritPrefab );
		SpiritList.Add( currSpirit );

		DDSpiritAI script = currSpirit.GetComponent<DDSpiritAI>();
		script._spiritID = spirit.SpiritId;
		script.gameRootScript = this;

		currSpirit.transform.localEulerAngles = new Vector3( 0, 0, Random.Range( 0f, 360f ) );
		// Every spirit starts at the centre, at z -200, and faces the random heading picked on the
		// line above.
		currSpirit.transform.localPosition = new Vector3( 0, 0, -200 );

		// variable speed and agility
		float speed = (mSpiritSpeedMax - mSpiritSpeedMin) * ((float)spirit.SpeedPct / 100f) + mSpiritSpeedMin;
		// For example, SpeedPct 50 gives 17 * 0.5 + 8 = 16.5.
		script._maxSpeed = speed;
		float agility = (mSpiritAgilityMax - mSpiritAgilityMin) * ((float)spirit.AgilityPct / 100f) + mSpiritAgilityMin;
		script._spiritAgility = agility;
		// Proportional to speed: 16.5 / 200 = 0.0825.
		script._spiritADDQuotient = script._maxSpeed / 200f;
		script._spiritAethyr = spirit.Aethyr;

		mSpiritCount++;
		_spiritCount.text = mSpiritCount.ToString();

		 script._vignette = _vignetteBad;
	}

	IEnumerator BuildTimerButton() {
		// Runs at the end of the frame after Start. It widens the slider and the bar foreground to
		// the x scale of _vignetteGood and fills the slider.
		yield return new WaitForEndOfFrame();
		mTimerSlider.fullSize = new Vector2( _vignetteGood.transform.localScale.x, mTimerSlider.fullSize.y );
		mTimerSlider.sliderValue = 1f;
		TimerBarForeground.transform.localScale = new Vector3( _vignetteGood.transform.localScale.x, TimerBarForeground.transform.localScale.y, 1f );
	}

	private void Update() {
		if(mTimerStarted  && !mGameOver) {
			// An empty slider ends the round once, because GetResults sets mGameOver and Update
			// does nothing after that.
			if(mTimerSlider.sliderValue <= 0) {
				GetResults();
				mTimerStarted = false;
				timerAlert.active = false;
			}

			else {
				if( Time.deltaTime < 0 )
					return;

				// A full slider drains in mGameDuration seconds, and ten times faster while the
				// timer bar is held. With a 30 s duration, holding it empties the bar in 3 s.
				if( !mTimerTouching )
					mTimerSlider.sliderValue -= Time.deltaTime / mGameDuration;
				else
					mTimerSlider.sliderValue -= 10f*Time.deltaTime / mGameDuration;

				// Below 0.2 the alert pulses with a 1 s tween, and below 0.1 with a 0.5 s tween.
				if(mTimerSlider.sliderValue < 0.1f) {
					timerAlert.active = true;
					timerAlert.GetComponent<TweenAlpha>().duration = 0.5f;
				}

				else if(mTimerSlider.sliderValue < 0.2f) {
					timerAlert.active = true;
					timerAlert.GetComponent<TweenAlpha>().duration = 1f;
				}

				else
					timerAlert.active = false;
			}
		}
	}

	// when a rift is clicked
	void RiftClicked( GameObject sender ) {
		// Only the first pressed tear becomes active; any press while mOneTouch is set is ignored.
		if( !mOneTouch ) {
			mActiveTear = sender;
			mOneTouch = true;

			// start animation
			this.BroadcastMessage( "OnSwarmRift", sender, SendMessageOptions.DontRequireReceiver );
			// OnSwarmRift goes to every child of the root, such as spirits and tears, while
			// OnRiftActive goes only to the pressed tear.
			sender.SendMessage( "OnRiftActive", sender, SendMessageOptions.DontRequireReceiver );

			//make our aethyr grow
			TweenScale.Begin( _aethyrTotal.gameObject, 0.2f, mScoreScale * 2 ).method = UITweener.Method.EaseInOut;

			// The looping sealing sound starts in RiftSealing after the start clip, but only if
			// the tear is still held then.
			riftStartSound.Play();
			StartCoroutine( RiftSealing() );
		}
	}

	public void RiftReleased( GameObject sender ) {
		// Releases from tears other than the active one are ignored.
		if( sender == mActiveTear ) {
			mOneTouch = false;
			// Returns the shared shrink particle to the position captured in Start.
			_particleShrinking.transform.localPosition = mParticleStartPos;

			this.BroadcastMessage( "OffSwarmRift", sender, SendMessageOptions.DontRequireReceiver );
			sender.SendMessage( "OnRiftDeactive", sender, SendMessageOptions.DontRequireReceiver );

			TweenScale.Begin( _aethyrTotal.gameObject, 0.2f, mScoreScale ).method = UITweener.Method.EaseInOut;

			// After game over the bad vignette is left alone.
			if( !mGameOver ) {
				_vignetteBad.active = false;
			}

			StopCoroutine( "RiftSealing" );
			NGUITools.SetActive(riftSealingSound.gameObject, false);
		}
	}

	IEnumerator RiftSealing() {
		// Waits for the length of the start clip.
		yield return new WaitForSeconds( riftStartSound.clip.length );
		if(mOneTouch)
			NGUITools.SetActive(riftSealingSound.gameObject, true);
	}

	public void UpdateAethyr( float aethyr ) {
		mAethyrTotal += aethyr;

		// Shows the score to one decimal place against the whole-number total of tear aethyr.
		_aethyrTotal.text = mAethyrTotal.ToString( "0.0" ) + "/[45f8ff]" + mMaxAethyr;
	}

	public void RiftClosed( DDTearObject sender ) {
		// Closing any tear once turns the helper arrows off for later rounds.
		if(mShowArrows)
			PlayerPrefs.SetInt("RiftHelp", 0);

		// Clears the hold here because the closed tear may never send a release.
		mOneTouch = false;
		++_tearsClosed;

		// add to our gathered aethyr
		mAethyrGathered += sender.AethyrDrained;

		// removed from list
		TearList.Remove( sender.gameObject );
		TearsClosedIDList.Add( sender._tearID );

		//do we get the remainder back from our aethyr goo?
		float currentAethyr = sender.CurrentAethyr;
		// Any aethyr still left in the closed tear is added both to the score and to the gathered
		// total.
		if(currentAethyr > 0) {
			UpdateAethyr(currentAethyr);
			mAethyrGathered += currentAethyr;
		}

		// attach some particles
		GameObject particle = NGUITools.AddChild(gameObject, _particleCloseExplosion);
		particle.transform.localPosition = sender.transform.localPosition;
		particle.SetActiveRecursively(true);
		// The explosion copy is only deactivated after 0.5 s; it is not destroyed.
		StartCoroutine(TurnOff(particle, 0.5f));

		// Closing the last tear ends the round through SpiritXplotion.
		if( TearList.size <= 0 ){
			SpiritXplotion();
		}

		riftEndSound.Play();
	}

	IEnumerator TurnOff( GameObject go, float delay ) {
		yield return new WaitForSeconds( delay );
		go.SetActiveRecursively( false );
	}

	/// <summary>
	/// Spawns a label at go's position. The label rises 200 over 1 s and drifts 60 to the left or
	/// the right, alternating on each call.
	/// </summary>
	public void AddFloatingText( GameObject go, string colour, string text ) {
		GameObject currDamage = NGUITools.AddChild( gameObject, _damageLabel );
		UILabel dmg = currDamage.GetComponent<UILabel>();

		dmg.MakePixelPerfect();
		dmg.transform.localPosition = go.transform.localPosition;
		dmg.text = colour + text;

		TweenPosition tween = dmg.GetComponent<TweenPosition>();
		// With the root as event receiver, DamageTweened can destroy the label once it is called
		// with this tweener.
		tween.eventReceiver = gameObject;
		tween.from = dmg.transform.localPosition;

		// move left or right
		float xmod = mFloatLeft ? -60f : 60f;
		mFloatLeft = !mFloatLeft;
		tween.to = new Vector3( dmg.transform.localPosition.x + xmod, dmg.transform.localPosition.y + 200f, dmg.transform.localPosition.z );
		tween.duration = 1f;
	}

	public void RiftHit( GameObject sender ) {
		if( !mGameOver ) {
			// Only the first hit counts. It marks failure, removes the spirit, and records its
			// aethyr and id for the results.
			mGameOver = true;
			mSuccess = false;
			SpiritList.Remove( sender );

			DDSpiritAI spiritInfo = sender.GetComponent<DDSpiritAI>();
			_spiritPower = spiritInfo._spiritAethyr;
			++_spiritsConsumed;
			SpiritsConsumedIDList.Add( spiritInfo._spiritID );

			//vibrate!
			Shake();

			// reset the tears to their few aethyr state
			RiftReleased( mActiveTear );
			// mGameOver is already set, so this pause also disables every remaining tear script
			// and keeps the timer stopped.
			OnPause( true );

			// The fail panel leads to OnFailOk, which computes the results.
			NavigationPanel.Navigate( failPanel, NavigationButton.NavigationType.ShowPanelOnTop, true );
		}
	}

	/// <summary>
	/// While the timer bar is held, Update drains it ten times faster.
	/// </summary>
	void TimerClick( GameObject sender ) {
		mTimerTouching = true;
	}

	void TimerRelease( GameObject sender ) {
		mTimerTouching = false;
	}

	void DamageTweened( UITweener sender ) {
		NGUITools.Destroy( sender.gameObject );
	}

	public void Shake() {
		_vignetteBad.active = true;
		backgroundShakeTween.enabled = true;
		StartCoroutine( EndShake() );
		if( mCanVibrate ) {
			Handheld.Vibrate();
		}
	}

	
	IEnumerator EndShake() {
		yield return new WaitForSeconds( 0.5f );
		_vignetteBad.active = false;
		backgroundShakeTween.enabled = false;
		// After 0.5 s the vignette is hidden and the shaken background is moved back to x and y of
		// zero.
		backgroundShakeTween.transform.localPosition = new Vector3( 0, 0, backgroundShakeTween.transform.localPosition.z );
	}
	
	/// <summary>
	/// Shows the abort panel and pauses; OnResume undoes both.
	/// </summary>
	void OnExit() {
		ShowOverlay();
		Abort.SendMessage( "OnShow", gameObject, SendMessageOptions.DontRequireReceiver );
		OnPause( true );
	}

	/// <summary>
	/// This overload is chosen by message with a popup sender, and it resumes play.
	/// </summary>
	void OnPause( GenericPopup sender ) {
		OnPause( false );
	}

	/// <summary>
	/// Starts or stops tear animation and spirit movement. Once mGameOver is set, it also disables
	/// each tear script.
	/// </summary>
	void OnPause( bool pause ) {
		foreach( GameObject tear in TearList ) {
			DDTearObject ddto = tear.GetComponent<DDTearObject>();
			ddto.PlayRift( !pause );
			if( mGameOver ) {
				ddto.enabled = false;
			}
		}

		foreach( GameObject spirit in SpiritList ) {
			DDSpiritAI script = spirit.GetComponent<DDSpiritAI>();
			script.Paused = pause;
		}

		// The timer runs only while the game is unpaused, and never after game over.
		mTimerStarted = !pause && !mGameOver;
	}

	public void OnResume() {
		_overlay.active = false;
		Abort.SendMessage( "OnHide", gameObject, SendMessageOptions.DontRequireReceiver );
		OnPause( false );
	}

	void SpiritXplotion() {
		mGameOver = true;
		GetResults();
	}

	/// <summary>
	/// Freezes the timer foreground's stretching and sets the slider width to the background width,
	/// then unpauses.
	/// </summary>
	void OnHelpClose( GameObject sender ) {
		TimerBarForeground.GetComponent<UIStretch>().enabled = false;
		mTimerSlider.fullSize.x = TimerBarBackground.transform.localScale.x;
	    
	    OnPause(false);
	}

    /// <summary>
    /// Reaches its result in order: stop play, subscribe for the result, total the aethyr, apply
    /// the cap and penalty, then report to PlayerManager.
    /// </summary>
    public void GetResults() {
		// The game ends here, so neither the timer nor a tear or spirit can end it a second time.
		mGameOver = true;
		// Pausing with mGameOver set stops the timer and disables the tears before their drained
		// aethyr is counted.
		OnPause( true );

		// ShowResults is attached before FinishRift is called; OnDestroy detaches it.
		SingletonMonoBehaviour<PlayerManager>.Instance.OnFinishRift += ShowResults;

		// count any remaining aethyr
		foreach( GameObject go in TearList )
			mAethyrGathered += go.GetComponent<DDTearObject>().AethyrDrained;

		// mAethyrTotal does not seem to count the aethyr you collected but is closing the same time the signal triggers
		// for debug purposes just make sure we didn't muck this up
		mAethyrGathered = Mathf.Max( mAethyrTotal, mAethyrGathered );

		// few sanity checks -- max only counts token aethyr, and we shouldn't be able to collect full aethyr bonus from here
		if( mAethyrGathered > mTotalAethyrAvailable )
			mAethyrGathered = mTotalAethyrAvailable;

		// and finally a spirit penalty
		if( !mSuccess )
			mAethyrGathered -= (mAethyrGathered * (_spiritPower / 100f));

		// spawn in rewards
		if( mRewardIDs.size > 0 )
			Results.GetComponent<DDRiftResults>().SetRewards( mRewardIDs );

		// package the results
		bool success = ((mAethyrGathered * 100.0f) >= (mMaxAethyr * mSuccessPct));
		// The cap uses mTotalAethyrAvailable, while success is measured against mMaxAethyr. For
		// example, 130 gathered with a spirit power of 20 becomes 104, which meets a 200 maximum
		// at 50 percent (100 needed). The last argument is the time left on the timer:
		// mGameDuration times the slider value.
		SingletonMonoBehaviour<PlayerManager>.Instance.FinishRift( string.Empty, success, _spiritsConsumed, SpiritsConsumedIDList, _tearsClosed, TearsClosedIDList, mAethyrGathered, mGameDuration * mTimerSlider.sliderValue );

		//make sure our overlay is shown
		if(!_overlay.active)
			ShowOverlay();
	}

	void ShowOverlay() {
		// Fades the overlay in from fully transparent to its own colour over 1 s.
		UISlicedSprite back = _overlay.GetComponent<UISlicedSprite>();
		Color clr = back.color;
		back.color = new Color( clr.r, clr.g, clr.b, 0 );
		_overlay.active = true;
		TweenColor.Begin( _overlay, 1f, clr );
	}

	void OnDestroy() {
		// Removes the handler added in GetResults.
		SingletonMonoBehaviour<PlayerManager>.Instance.OnFinishRift -= ShowResults;
	}

	void ShowResults( RiftResultModel riftResult ) {


		// kill the spirits
		if(gameObject != null) {
			// Every spirit under the root is flagged GameOver and disabled before the results
			// panel opens.
			DDSpiritAI[] spirits = gameObject.GetComponentsInChildren<DDSpiritAI>();
			for(int i = 0, iMax = spirits.Length; i < iMax; ++i) {
				spirits[i].GameOver = true;
				spirits[i].enabled = false;
			}
		}

		// package the results (bypassing the ResultModel system entirely for now)
		DDRiftResults rifter = Results.GetComponent<DDRiftResults>();
		rifter._maxAethyr = mMaxAethyr;
		rifter._aethyrGathered = riftResult.AethyrGathered;
		// Bonuses are whatever the total holds beyond the aethyr gathered.
		rifter._bonuses = riftResult.TotalAethyr - riftResult.AethyrGathered;
		rifter._factionBonuses = riftResult.FactionBonus;
		rifter._aethyrTotal = riftResult.TotalAethyr;
		if( riftResult.HasSkillXP ) {
			rifter._riftingSkill = riftResult.SkillXP;
		}
		else {
			rifter._riftingSkill = 0;
		}

		rifter._rewardsList = mRewardList;

		NavigationPanel.Navigate( Results, NavigationButton.NavigationType.ShowPanelOnTop, true );
	}
	
	/// <summary>
	/// Whether a tear is currently held.
	/// </summary>
	public bool OneTouch {
		get {
			return mOneTouch;
		}
	}

    public void OnFailOk()
    {
		// Guards against a second confirmation of the fail panel calling GetResults again.
		if( mFailed ) {
			return;
		}

		mFailed = true;
        GetResults();
    }
}
