/*
 * Keeps the player HUD (level, XP, cash, aethyr, health, energy, stamina and avatar) in sync with
 * the current PlayerModel, and drives the panels and popups that PlayerManager queues.
 * CurrentPlayerUpdate copies a player's values into the labels and sliders whenever PlayerManager
 * raises its update event or this component is enabled. Update counts the three regeneration
 * timers down each frame and calls RefreshStats when one runs out or refreshTime passes;
 * RefreshStats throttles these server requests. While a player exists, Update also handles pending
 * panel transitions, the level-up and clear-bonus panels, one XP bar animation, one growl and the
 * news panel.
 */
using System;
using System.Collections;
using UnityEngine;

public class PlayerStats : MonoBehaviour {
	public UILabel levelLabel;
	public UILabel xpLabel;
	public UISlider xpSlider;
	public UILabel cashLabel;
	public UILabel aethyrLabel;
	public UILabel healthLabel;
	public UISlider healthSlider;
	public UILabel energyLabel;
	public UISlider energySlider;
	public UILabel staminaLabel;
	public UISlider staminaSlider;
	public UITexture avatar;
	bool mUpdatingPlayerAvatar;

	/// <summary>
	/// Large starting values keep the countdowns running before any player data arrives; the labels
	/// stay hidden because the enabled flags below start false.
	/// </summary>
	float mHealthTimer = 999.0f;
	float mEnergyTimer = 999.0f;
	float mStaminaTimer = 999.0f;
	float mElapsedTime = 0.0f;

	public float refreshTime = 300.0f;
	/// <summary>
	/// Seconds left before RefreshStats may send another request; requestTimerLimit is the cooldown
	/// it restarts from, 30 until DelayedStart replaces it.
	/// </summary>
	float requestTimer = 0.0f;
	float requestTimerLimit = 30.0f;

	[SerializeField] private UILabel energyTimeLabel;
	[SerializeField] private UILabel healthTimeLabel;
	[SerializeField] private UILabel staminaTimeLabel;

	// These are a trick because we want the labels behind the panel to appear
	// empty. By using these, we'll disable the label rendering without altering the
	// timer value and keep the panels blank.
	bool healthTimerEnabled = false;
	bool energyTimerEnabled = false;
	bool staminaTimerEnabled = false;

	public UIPanel levelUpPanel;
	public UIPanel clearBonusPanel;
	public UIPanel marketPanel;
	public UIPanel morePanel;
	public UIPanel profilePanel;
	public UIPanel newsPanel;
	public PlayerGrowl growlPanel;
	public GameObject ExpParticle;

	// Use this for initialization
	void Start () {
		PlayerManager.Instance.OnCurrentPlayerUpdate += CurrentPlayerUpdate;
		StartCoroutine(DelayedStart());
	}

	IEnumerator DelayedStart() {
		while (!GameDataManager.Instance.GameDataReady) {
			yield return new WaitForEndOfFrame();
		}
		// Polls once per frame until game data is loaded, then takes the refresh cooldown from the
		// MIN_REFRESH_TIMER game parameter.
		requestTimerLimit = GameDataManager.Instance.GameParameterDict["MIN_REFRESH_TIMER"].IntValue;
	}

	void OnDestroy() {
		PlayerManager.Instance.OnCurrentPlayerUpdate -= CurrentPlayerUpdate;
		if (PlayerManager.Instance.CurrentPlayer != null) {
			// Undoes the headshot subscription made in CurrentPlayerUpdate so the player model
			// does not keep calling back into a destroyed component.
			PlayerManager.Instance.CurrentPlayer.ReleaseAvatarHeadshot();
			PlayerManager.Instance.CurrentPlayer.OnUpdateAvatarHeadshot -= UpdateAvatarTexture;
		}
	}

	// Update is called once per frame
	void Update () {
		mElapsedTime += Time.deltaTime;
		if (requestTimer > 0.0f) {
			requestTimer -= Time.deltaTime;
		}
		if (mHealthTimer > 0.0f) {
			mHealthTimer -= Time.deltaTime;
			// TimeSpan.Minutes is only the minutes component, so 125.4 seconds shows as 2:05.
			TimeSpan time = TimeSpan.FromSeconds( (double)mHealthTimer );
			healthTimeLabel.text = string.Format("{0:D1}:{1:D2}", time.Minutes, time.Seconds);
		}
		if (mEnergyTimer > 0.0f) {
			mEnergyTimer -= Time.deltaTime;
			TimeSpan time = TimeSpan.FromSeconds( (double)mEnergyTimer );
			energyTimeLabel.text = string.Format("{0:D1}:{1:D2}", time.Minutes, time.Seconds);
		}
		if (mStaminaTimer > 0.0f) {
			mStaminaTimer -= Time.deltaTime;
			TimeSpan time = TimeSpan.FromSeconds( (double)mStaminaTimer );
			staminaTimeLabel.text = string.Format("{0:D1}:{1:D2}", time.Minutes, time.Seconds);
		}
		// A countdown that reaches zero clears its flag first, so it asks for a refresh once
		// rather than every frame; several requests in the same frame collapse into one through
		// the cooldown in RefreshStats.
		if (mHealthTimer <= 0.0f && healthTimerEnabled) {
			healthTimerEnabled = false;
			RefreshStats();
		}
		if (mEnergyTimer <= 0.0f && energyTimerEnabled) {
			energyTimerEnabled = false;
			RefreshStats();
		}
		if (mStaminaTimer <= 0.0f && staminaTimerEnabled) {
			staminaTimerEnabled = false;
			RefreshStats();
		}
		if (mElapsedTime > refreshTime) {
			mElapsedTime = 0.0f;
			RefreshStats();
		}

		if (PlayerManager.Instance.CurrentPlayer != null) {
			if (PlayerManager.Instance.TransitionPanel!=null) {
				if (PlayerManager.Instance.TransitionPanel=="market") {
					NavigationPanel.Navigate(marketPanel, NavigationButton.NavigationType.SwitchToPanel);
					DDWidgetController.SetNavigationTab(DDWidgetController.NavbarState.Market);
				} else if (PlayerManager.Instance.TransitionPanel=="more") {
					NavigationPanel.Navigate(morePanel, NavigationButton.NavigationType.SwitchToPanel);
					DDWidgetController.SetNavigationTab(DDWidgetController.NavbarState.More);
				} else if (PlayerManager.Instance.TransitionPanel=="profile") {
					NavigationPanel.Navigate(profilePanel, NavigationButton.NavigationType.SwitchToPanel);
					DDWidgetController.SetNavigationTab(DDWidgetController.NavbarState.More);
				}
				// Clears the request by setting it to "none", which none of the branches above
				// match.
				PlayerManager.Instance.SetTransitionPanel("none");
			}

			if (PlayerManager.Instance.CurrentPlayer.CheckLevelUpTrigger()) {
				NavigationPanel.Navigate(levelUpPanel, NavigationButton.NavigationType.ShowPanelOnTop);
			}
			if (PlayerManager.Instance.ClearBonusReady) {
				NavigationPanel.Navigate(clearBonusPanel, NavigationButton.NavigationType.ShowPanelOnTop);
				PlayerManager.Instance.ClearBonusReady = false;
			}
			// Runs one queued animation at a time; GrowlReady with false here pairs with the
			// GrowlReady call with true at the end of MoveExpBar.
			if (PlayerManager.Instance.BarAnimationQueue.size > 0 && PlayerManager.Instance.AllowBarAnimation()) {
				BetterList<BarAnimationModel> barAnimationQueue = PlayerManager.Instance.BarAnimationQueue;
				BarAnimationModel barAnimationModel = barAnimationQueue[0];
				StartCoroutine(MoveExpBar(barAnimationModel, 2.0f));
				barAnimationQueue.Remove(barAnimationModel);
				PlayerManager.Instance.GrowlReady("BarAnimation", false);
			}
			if (PlayerManager.Instance.GrowlQueue.size > 0 && PlayerManager.Instance.AllowGrowl()) {
				BetterList<GrowlModel> growlQueue = PlayerManager.Instance.GrowlQueue;
				GrowlModel tempModel = growlQueue[0];

				// Combine skill growls
				if (growlQueue[0] is SkillGrowlModel) {
					BetterList<SkillGrowlModel> tempGrowlQueue = new BetterList<SkillGrowlModel>();
					BetterList<GrowlModel> modelsToBeRemoved = new BetterList<GrowlModel>();
					foreach (GrowlModel growlModel in growlQueue) {
						if (growlModel is SkillGrowlModel && 
						    (growlModel as SkillGrowlModel).Title == (growlQueue[0] as SkillGrowlModel).Title) {

							tempGrowlQueue.Add(growlModel as SkillGrowlModel);
							if (tempGrowlQueue.size > 1) {
								tempGrowlQueue[0].MergeGrowl(growlModel as SkillGrowlModel);
								modelsToBeRemoved.Add(growlModel);
							}
						}
					}
					foreach (GrowlModel model in modelsToBeRemoved) {
						growlQueue.Remove(model);
					}
				}

				growlPanel.StartGrowl(tempModel);
				// The merged growls all came after the head, so index 0 still holds tempModel when
				// it is removed.
				growlQueue.RemoveAt(0);
			}

			if(SessionManager.Instance.ShowNews && PlayerManager.Instance.CurrentPlayer.ModelId != string.Empty && 
			   !TutorialManager.Instance.InTutorial) {
				NavigationPanel.Navigate(newsPanel, NavigationButton.NavigationType.SwitchToPanel);
				SessionManager.Instance.ShowNews = false;
			}
		}

		// Hide labels
		healthTimeLabel.enabled = healthTimerEnabled;
		energyTimeLabel.enabled = energyTimerEnabled;
		staminaTimeLabel.enabled = staminaTimerEnabled;
	}

	void OnEnable() {
		// Refreshes the HUD from the cached player when the panel is shown again, because updates
		// raised while disabled may have been missed.
		CurrentPlayerUpdate(PlayerManager.Instance.CurrentPlayer);
	}

	private void CurrentPlayerUpdate (PlayerModel player) {
		if (player == null) {
			return;
		}
		// The flag is set once and never cleared, so the headshot is requested and the handler
		// subscribed at most once in this component's lifetime.
		if (!mUpdatingPlayerAvatar && player.ModelId != string.Empty) {
			mUpdatingPlayerAvatar = true;
			player.OnUpdateAvatarHeadshot += UpdateAvatarTexture;
			player.GetAvatarHeadshot();
		}
		// While an XP animation is pending, the bar shows that animation's starting values, so
		// MoveExpBar animates forward from them rather than jumping back from the final values.
		if(PlayerManager.Instance.BarAnimationQueue.size > 0) {
			xpSlider.sliderValue = PlayerManager.Instance.BarAnimationQueue[0].StartPercentage;
			levelLabel.text = "Lvl " + PlayerManager.Instance.BarAnimationQueue[0].StartLevel;
			xpLabel.text = PlayerManager.Instance.BarAnimationQueue[0].PrevExp + "/" + 
				PlayerManager.Instance.BarAnimationQueue[0].PrevMaxExp;
		} else {
			xpSlider.sliderValue = player.PercentageXP;
			levelLabel.text = "Lvl " + player.Level;
			xpLabel.text = UnityHelper.Truncate(player.Exp) + "/" + UnityHelper.Truncate(player.ExpMax);
		}
		cashLabel.text = UnityHelper.Truncate(player.Cash);
		aethyrLabel.text = UnityHelper.Truncate(player.Aethyr);
		healthLabel.text = player.Health + "/" + player.HealthMax;
		healthSlider.sliderValue = player.PercentageHealth;
		energyLabel.text = player.Energy + "/" + player.EnergyMax;
		energySlider.sliderValue = player.PercentageEnergy;
		staminaLabel.text = player.Stamina + "/" + player.StaminaMax;
		staminaSlider.sliderValue = player.PercentageStamina;
		mHealthTimer = player.HealthTimer;
		mEnergyTimer = player.EnergyTimer;
		mStaminaTimer = player.StaminaTimer;
		// A negative timer from the player model leaves the countdown label hidden and never
		// triggers a refresh.
		healthTimerEnabled = mHealthTimer >= 0.0f ? true : false;
		energyTimerEnabled = mEnergyTimer >= 0.0f ? true : false;
		staminaTimerEnabled = mStaminaTimer >= 0.0f ? true : false;

		// Remove collider so nothing funny happens in tutorial
		if (TutorialManager.Instance.InTutorial) {
			Collider avatarCollider = avatar.GetComponent<Collider>();
			if (avatarCollider != null) {
				avatarCollider.enabled = false;
			}
		}

		// Schedule full energy notification
		if (player.Energy < player.EnergyMax) {
			NotificationManager.Instance.ScheduleNotification(NotificationManager.NotificationType.FullEnergy);
		} else {
			NotificationManager.Instance.CancelNotification(NotificationManager.NotificationType.FullEnergy);
		}
	}

	void UpdateAvatarTexture(PlayerModel player, Texture2D texture)
	{
		// Clearing the material lets the UITexture draw the headshot texture, and the UV rect is
		// reset so the whole texture is shown.
		avatar.material = null;
		avatar.mainTexture = texture;
		avatar.uvRect = DynamicTextureCombiner.UNIT_UVRECT;
	}

	void RefreshStats() {
		// Drops any call made during the cooldown instead of deferring it.
		if (requestTimer > 0.0f) { return; }
		
		PlayerManager.Instance.RefreshStats();
		requestTimer = requestTimerLimit;
	}

	public IEnumerator MoveExpBar(BarAnimationModel model, float duration) {
		float timer = 0.0f;
		// On a level-up the bar passes 1.0 once, so the distance includes a full bar. For example,
		// going from 0.8 to 0.3 with a level-up gives 0.3 + 1 - 0.8 = 0.5.
		float progress = model.LevelUp ? model.EndPercentage + 1 - model.StartPercentage : model.EndPercentage - model.StartPercentage;

		NGUITools.SetActive(ExpParticle, true);

		while (timer < duration) {

			float nextSliderValue = model.StartPercentage + progress * (timer / duration);

			// Past 1.0 the bar wraps into the new level. In the example above, halfway through
			// gives 0.8 + 0.25 = 1.05, which is shown as 0.05 with EndLevel and the current
			// ExpMax.
			if (nextSliderValue > 1.0f) {
				xpSlider.sliderValue = nextSliderValue - 1.0f;
				levelLabel.text = "Lvl " + model.EndLevel;
				int exp = (int)(xpSlider.sliderValue *
					PlayerManager.Instance.CurrentPlayer.ExpMax);
				xpLabel.text = exp + "/" + PlayerManager.Instance.CurrentPlayer.ExpMax;
			} else {
				xpSlider.sliderValue = nextSliderValue;
				levelLabel.text = "Lvl " + model.StartLevel;
				int exp = (int)(xpSlider.sliderValue * model.PrevMaxExp);
				xpLabel.text = exp + "/" + model.PrevMaxExp;
			}

			ExpParticle.GetComponent<UIAnchor>().relativeOffset.x = xpSlider.sliderValue;
			timer += Time.deltaTime;
			yield return null;
		}

		PlayerModel player = PlayerManager.Instance.CurrentPlayer;
		// After the timed loop, snaps to the exact end values because the last frame usually stops
		// short of them.
		xpSlider.sliderValue = model.EndPercentage;
		levelLabel.text = "Lvl " + model.EndLevel;
		xpLabel.text = UnityHelper.Truncate(player.Exp) + "/" + UnityHelper.Truncate(player.ExpMax);

		// Keeps the particle visible for one more second before hiding it and letting growls run
		// again.
		yield return new WaitForSeconds(1.0f);

		NGUITools.SetActive(ExpParticle, false);
		PlayerManager.Instance.GrowlReady("BarAnimation", true);
	}
}
