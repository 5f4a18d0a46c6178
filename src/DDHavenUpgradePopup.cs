/*
 * Lets the player put cash toward the next level of one haven equipment upgrade. DDHavenViewPanel
 * sets mEquipmentModel and mUpgradeModel before navigating here. OnNavigate then reads the
 * levelling table to show the next level's bonus and the progress within the current level. It
 * also prefills the donation with the smaller of the player's cash and what the level still needs.
 * OnUpgradeClick clamps the entered amount to those same limits and sends it, and any
 * OnHavenUpgrade response closes the popup.
 */
using System;
using UnityEngine;

public class DDHavenUpgradePopup : MonoBehaviour
{
	[SerializeField]
	private UIPanel _thisPopupPanel;
	public HavenUpgradeModel mUpgradeModel;
	public EquipmentModel mEquipmentModel;
	public UILabel _upgradeName;
	public UILabel _bonusEffect;
	public UILabel _level;
	public UILabel _progress;
	public UISlider _progressBar;
	public UIInput _donation;
	public UILabel _maxCash;
	private int mMaxCash;
	private int mMaxContribution;
	
	private void Start()
	{
		SingletonMonoBehaviour<LocationManager>.Instance.OnHavenUpgrade += this.OnServerResponse;
	}
	
	private void OnDestroy()
	{
		SingletonMonoBehaviour<LocationManager>.Instance.OnHavenUpgrade -= this.OnServerResponse;
	}
	
	private void OnNavigate()
	{
		// Cash is read once, when the popup opens, and this value bounds every later contribution.
		this.mMaxCash = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Cash;
		this._maxCash.text = this.mMaxCash.ToString();
		this._upgradeName.text = "Upgrade " + this.mEquipmentModel.Name;
		// A null upgrade model means level 0. The popup shows the entry for the next level, currentLevel +
		// 1, which must be present in the levelling table.
		int currentLevel = (this.mUpgradeModel != null) ? this.mUpgradeModel.Level : 0;
		string attributeId = SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[this.mEquipmentModel.Id][currentLevel + 1].AttributeId;
		float value = SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[this.mEquipmentModel.Id][currentLevel + 1].Value;
		// Percent units put a % sign right after the value; for example, a value of 5 shows as
		// "+5% " followed by the localized attribute name.
		if (SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[this.mEquipmentModel.Id][currentLevel + 1].Unit == "percent")
		{
			this._bonusEffect.text = string.Concat(new object[]
			{
				"+",
				value,
				"% ",
				SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["equipment_attribute_" + attributeId]
			});
		}
		else
		{
			this._bonusEffect.text = string.Concat(new object[]
			{
				"+",
				value,
				" ",
				SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["equipment_attribute_" + attributeId]
			});
		}
		// The label shows the current level, while the bonus above belongs to the next one.
		this._level.text = "Level " + currentLevel;
		int nextThreshold = SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[this.mEquipmentModel.Id][currentLevel + 1].ProgressRequired;
		int progress = (this.mUpgradeModel != null) ? this.mUpgradeModel.Progress : 0;
		int currentThreshold = (currentLevel != 0) ? SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[this.mEquipmentModel.Id][currentLevel].ProgressRequired : 0;
		// Makes progress relative to the current level. For example, if level 2 needs 100, level 3
		// needs 250 and progress is 160, the popup shows 60/150, the bar sits at 0.4, and the
		// maximum contribution is 90.
		progress -= currentThreshold;
		nextThreshold -= currentThreshold;
		this._progressBar.sliderValue = (float)progress / (float)nextThreshold;
		this._progress.text = UnityHelper.Truncate(progress) + "/" + UnityHelper.Truncate(nextThreshold);
		this.mMaxContribution = nextThreshold - progress;
		// With 50 cash and 90 still needed, the field is prefilled with 50.
		this._donation.text = Mathf.Min(this.mMaxCash, this.mMaxContribution).ToString();
	}
	
	private void OnUpgradeClick(GameObject sender)
	{
		Debug.Log(this + " UpgradeClicked : contribution = " + this._donation.text);
		int contribution;
		// Text that does not parse, or an amount of zero or less, sends nothing and leaves the
		// popup open.
		if (int.TryParse(this._donation.text, out contribution))
		{
			Debug.Log(string.Concat(new object[]
			{
				this,
				" UpgradeClicked : TryParse = ",
				contribution
			}));
			if (contribution > 0)
			{
				Debug.Log(this + " UpgradeClicked : Greater than ZERO!!!");
				// Clamped first to cash and then to the remaining progress. The field is rewritten
				// so it shows the amount actually sent.
				if (contribution > this.mMaxCash)
				{
					this._donation.text = this.mMaxCash.ToString();
					contribution = this.mMaxCash;
				}
				if (contribution > this.mMaxContribution)
				{
					this._donation.text = this.mMaxContribution.ToString();
					contribution = this.mMaxContribution;
				}
				SingletonMonoBehaviour<LocationManager>.Instance.HavenUpgrade(this.mEquipmentModel, contribution);
			}
		}
	}
	
	private void OnServerResponse(HavenModel havenModel)
	{
		// Closes on any upgrade response; the haven model is not read.
		NavigationPanel.Navigate(this._thisPopupPanel, NavigationButton.NavigationType.DismissPanel, true);
	}
}
