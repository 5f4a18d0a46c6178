using System;
using UnityEngine;

/// <summary>
/// Popup to give cash toward the next level of one equipment upgrade.
/// </summary>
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
		this.mMaxCash = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Cash;
		this._maxCash.text = this.mMaxCash.ToString();
		this._upgradeName.text = "Upgrade " + this.mEquipmentModel.Name;
		// A null upgrade model means level 0. The popup shows the entry for the next level, num +
		// 1, which must be present in the levelling table.
		int num = (this.mUpgradeModel != null) ? this.mUpgradeModel.Level : 0;
		string attributeId = SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[this.mEquipmentModel.Id][num + 1].AttributeId;
		float value = SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[this.mEquipmentModel.Id][num + 1].Value;
		if (SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[this.mEquipmentModel.Id][num + 1].Unit == "percent")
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
		this._level.text = "Level " + num;
		int num2 = SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[this.mEquipmentModel.Id][num + 1].ProgressRequired;
		int num3 = (this.mUpgradeModel != null) ? this.mUpgradeModel.Progress : 0;
		// Progress is cumulative, so both values are made relative to the current level's
		// threshold. Example: thresholds 100 (level 1) and 250 (level 2), progress 160 at level 1
		// shows 60/150.
		int num4 = (num != 0) ? SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[this.mEquipmentModel.Id][num].ProgressRequired : 0;
		num3 -= num4;
		num2 -= num4;
		this._progressBar.sliderValue = (float)num3 / (float)num2;
		this._progress.text = UnityHelper.Truncate(num3) + "/" + UnityHelper.Truncate(num2);
		// The suggested donation is the lower of the player's cash and what is still needed to
		// reach the next level.
		this.mMaxContribution = num2 - num3;
		this._donation.text = Mathf.Min(this.mMaxCash, this.mMaxContribution).ToString();
	}
	
	private void OnUpgradeClick(GameObject sender)
	{
		Debug.Log(this + " UpgradeClicked : contribution = " + this._donation.text);
		int num;
		if (int.TryParse(this._donation.text, out num))
		{
			Debug.Log(string.Concat(new object[]
			{
				this,
				" UpgradeClicked : TryParse = ",
				num
			}));
			// Nothing is sent unless the text parses as a positive number. The amount is then
			// clamped to the cash and to the remaining need, and the input shows the clamped
			// value.
			if (num > 0)
			{
				Debug.Log(this + " UpgradeClicked : Greater than ZERO!!!");
				if (num > this.mMaxCash)
				{
					this._donation.text = this.mMaxCash.ToString();
					num = this.mMaxCash;
				}
				if (num > this.mMaxContribution)
				{
					this._donation.text = this.mMaxContribution.ToString();
					num = this.mMaxContribution;
				}
				SingletonMonoBehaviour<LocationManager>.Instance.HavenUpgrade(this.mEquipmentModel, num);
			}
		}
	}
	
	private void OnServerResponse(HavenModel havenModel)
	{
		// Any upgrade response closes the popup.
		NavigationPanel.Navigate(this._thisPopupPanel, NavigationButton.NavigationType.DismissPanel, true);
	}
}
