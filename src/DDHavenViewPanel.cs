/*
 * Shows one haven on two tabs, a paged member list and a grid of equipment upgrades, and offers
 * join, leave and upgrade actions. A caller passes the haven to UpdateHavenInfo before navigating
 * here. That call rebuilds the upgrade rows at once and requests the first member page, which
 * arrives later through ListMembers. PreNavigate subscribes to the leave, member list, upgrade and
 * join events; OnDismiss removes them and unloads the upgrade icons. Upgrade responses rebuild the
 * whole view, and the page buttons request further member pages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DDHavenViewPanel : MonoBehaviour
{
	/// <summary>
	/// The haven on display, read by ListMembers, Page and the popups, so UpdateHavenInfo must set
	/// it first.
	/// </summary>
	private HavenModel mHaven;
	public UIPanel havenSearchPanel;
	public UIPanel sanctumUpgradePanel;
	public UIPanel havenPopup;
	public UIPanel upgradePopup;
	public GameObject leaveButton;
	public UIPanel membersPanel;
	public GameObject memberCellPrefab;
	public UIGrid membersGrid;
	/// <summary>
	/// True when the shown haven is the player's own; it picks Leave or Join and decides whether
	/// upgrade buttons show.
	/// </summary>
	private bool mIsPlayerHaven;
	public UIPanel upgradesPanel;
	public GameObject upgradeCellPrefab;
	public UIGrid upgradesGrid;
	public GameObject _backgroundRef;
	public UILabel havenName;
	public GameObject _tabObject;
	public UILabel _membersLabel;
	public UILabel _upgradesLabel;
	public UILabel _membersCount;
	public UILabel _upgradesCount;
	private BetterList<DDHavenMemberCell> mMemberCells = new BetterList<DDHavenMemberCell>();
	/// <summary>
	/// Keyed by equipment so that each haven upgrade can find its row.
	/// </summary>
	private Dictionary<EquipmentModel, DDHavenUpgradeCell> mUpgradeCells = new Dictionary<EquipmentModel, DDHavenUpgradeCell>();
	public int numPlayersPerPage = 10;
	/// <summary>
	/// ListMembers keeps this value at least 1.
	/// </summary>
	private int mMaxPages = 1;
	private int mCurrentPage;
	public UILabel pageCounter;
	public GameObject pageFirstBtn;
	public GameObject pagePrevBtn;
	public GameObject pageNextBtn;
	public GameObject pageLastBtn;
	
	private void Start()
	{
		// All four buttons share Page, which tells them apart by GameObject name.
		UIEventListener.Get(this.pageFirstBtn).onClick += this.Page;
		UIEventListener.Get(this.pagePrevBtn).onClick += this.Page;
		UIEventListener.Get(this.pageNextBtn).onClick += this.Page;
		UIEventListener.Get(this.pageLastBtn).onClick += this.Page;
	}
	
	private void PreNavigate()
	{
		SingletonMonoBehaviour<LocationManager>.Instance.OnHavenLeft += this.LeftHaven;
		SingletonMonoBehaviour<LocationManager>.Instance.OnHavenListMembers += this.ListMembers;
		SingletonMonoBehaviour<LocationManager>.Instance.OnHavenUpgrade += this.UpgradeHaven;
		SingletonMonoBehaviour<LocationManager>.Instance.OnHavenJoined += this.OnJoinResponse;
	}
	
	private void OnNavigate()
	{
		base.StartCoroutine(this.UpdateUI());
		// The coroutine does nothing before its first yield, so the page is already 0 when
		// UpdateUI runs.
		this.mCurrentPage = 0;
	}
	
	private void OnDismiss()
	{
		SingletonMonoBehaviour<LocationManager>.Instance.OnHavenLeft -= this.LeftHaven;
		SingletonMonoBehaviour<LocationManager>.Instance.OnHavenListMembers -= this.ListMembers;
		SingletonMonoBehaviour<LocationManager>.Instance.OnHavenUpgrade -= this.UpgradeHaven;
		SingletonMonoBehaviour<LocationManager>.Instance.OnHavenJoined -= this.OnJoinResponse;
		foreach (DDHavenUpgradeCell ddhavenUpgradeCell in this.upgradesGrid.GetComponentsInChildren<DDHavenUpgradeCell>())
		{
			// Unloads each icon that UpdateHavenInfo loaded, using the texture name.
			SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile(ddhavenUpgradeCell.icon.mainTexture.name, false, null);
		}
	}
	
	private void OnJoinResponse()
	{
		// After a join, the button is relabelled so the next click offers resigning.
		this.mIsPlayerHaven = true;
		this.leaveButton.GetComponentInChildren<UILabel>().text = "Leave\nHaven";
	}
	
	private IEnumerator UpdateUI()
	{
		yield return new WaitForEndOfFrame();
		this.mIsPlayerHaven = (this.mHaven == SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven);
		// Three cases: in the player's own haven the button shows Leave; a member of another haven
		// sees no button; a player with no haven sees Join.
		if (this.mIsPlayerHaven)
		{
			NGUITools.SetActive(this.leaveButton, this.mIsPlayerHaven);
			this.leaveButton.GetComponentInChildren<UILabel>().text = "Leave\nHaven";
		}
		else if (SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven != null)
		{
			NGUITools.SetActive(this.leaveButton, false);
		}
		else
		{
			NGUITools.SetActive(this.leaveButton, true);
			this.leaveButton.GetComponentInChildren<UILabel>().text = "Join\nHaven";
		}
		float width = 0f;
		// Zeroes the width (z) of both clip ranges and keeps their x, y and height.
		this.membersPanel.clipRange = new Vector4(this.membersPanel.clipRange.x, this.membersPanel.clipRange.y, width, this.membersPanel.clipRange.w);
		this.upgradesPanel.clipRange = new Vector4(this.upgradesPanel.clipRange.x, this.upgradesPanel.clipRange.y, width, this.upgradesPanel.clipRange.w);
		this.OnMembersTabClick(null);
		yield break;
	}
	
	public void UpdateHavenInfo(HavenModel haven)
	{
		this.mHaven = haven;
		this.havenName.text = haven.Location.Name;
		for (int i = 0; i < this.mMemberCells.size; i++)
		{
			// Old member rows go now; the new ones come back through ListMembers after this
			// request for the first 10 members.
			UnityEngine.Object.DestroyImmediate(this.mMemberCells[i].gameObject);
		}
		this.mMemberCells.Clear();
		SingletonMonoBehaviour<LocationManager>.Instance.HavenListMembers(haven, 0, 10);
		foreach (DDHavenUpgradeCell ddhavenUpgradeCell in this.mUpgradeCells.Values)
		{
			UnityEngine.Object.DestroyImmediate(ddhavenUpgradeCell.gameObject);
		}
		this.mUpgradeCells.Clear();
		// Builds one level-0 row for every entry in EquipmentDict, using level 1's threshold and
		// attribute name. The next loop overwrites the rows the haven has upgraded.
		int row = 0;
		foreach (EquipmentModel equipmentModel in SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentDict.Values)
		{
			string attributeId = SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[equipmentModel.Id][1].AttributeId;
			GameObject cellObject = NGUITools.AddChild(this.upgradesGrid.gameObject, this.upgradeCellPrefab);
			DDHavenUpgradeCell upgradeCell = cellObject.GetComponent<DDHavenUpgradeCell>();
			upgradeCell.background.color = ((row % 2 != 0) ? Color.white : Color.grey);
			upgradeCell.nameLabel.text = SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["equipment_name_" + equipmentModel.Id].ToString();
			upgradeCell.levelLabel.text = "Level 0";
			upgradeCell.bonusLabel.text = SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["equipment_attribute_" + attributeId];
			upgradeCell.progressBar.sliderValue = 0f;
			upgradeCell.equipment = equipmentModel;
			upgradeCell.upgrade = null;
			// The icon loads through ResourceManager, and the cell's UITexture is passed as stored
			// data so that OnLoadIconTexture knows which one to fill.
			SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile(upgradeCell.equipment.Image, string.Empty, string.Empty, new ResourceDownloadModel.ResourceDownloadCallbackDelegate(this.OnLoadIconTexture), upgradeCell.icon, false);
			int firstThreshold = SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[equipmentModel.Id][1].ProgressRequired;
			upgradeCell.progressLabel.text = "0/" + UnityHelper.Truncate(firstThreshold);
			this.mUpgradeCells.Add(equipmentModel, upgradeCell);
			row++;
			// Aims the row background's button message at this panel.
			upgradeCell.background.GetComponent<UIButtonMessage>().target = base.gameObject;
		}
		// totalLevels sums the levels held. maxLevels sums table sizes only for equipment the
		// haven has upgraded; for example, levels 2 and 1 with five-entry tables give "3 / 10".
		int totalLevels = 0;
		int maxLevels = 0;
		for (int j = 0; j < haven.Upgrades.size; j++)
		{
			HavenUpgradeModel havenUpgradeModel = haven.Upgrades[j];
			// Every upgrade's Equipment must be a key in the row dictionary, or the indexer
			// throws.
			DDHavenUpgradeCell upgradeCell = this.mUpgradeCells[havenUpgradeModel.Equipment];
			upgradeCell.upgrade = havenUpgradeModel;
			upgradeCell.levelLabel.text = "Level " + havenUpgradeModel.Level;
			totalLevels += havenUpgradeModel.Level;
			maxLevels += SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[havenUpgradeModel.Equipment.Id].Count;
			// The bonus uses the current level's entry only when the table has one; otherwise the
			// row keeps the level-1 attribute name.
			if (SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[havenUpgradeModel.Equipment.Id].ContainsKey(havenUpgradeModel.Level))
			{
				string levelAttributeId = SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[havenUpgradeModel.Equipment.Id][havenUpgradeModel.Level].AttributeId;
				float value = SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[havenUpgradeModel.Equipment.Id][havenUpgradeModel.Level].Value;
				if (SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[havenUpgradeModel.Equipment.Id][havenUpgradeModel.Level].Unit == "percent")
				{
					upgradeCell.bonusLabel.text = string.Concat(new object[]
					{
						"+",
						value,
						"% ",
						SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["equipment_attribute_" + levelAttributeId]
					});
				}
				else
				{
					upgradeCell.bonusLabel.text = string.Concat(new object[]
					{
						"+",
						value,
						" ",
						SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["equipment_attribute_" + levelAttributeId]
					});
				}
			}
			// Reads the same relative progress as the upgrade popup. A fully levelled item has no next
			// level's entry, so its last level's step is shown instead, filled.
			int step = SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[havenUpgradeModel.Equipment.Id].ContainsKey(havenUpgradeModel.Level + 1) ? havenUpgradeModel.Level : havenUpgradeModel.Level - 1;
			// For example, at level 5 of a five-level table step is 4, so the bar spans from level
			// 4's requirement to level 5's.
			int nextThreshold = SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[havenUpgradeModel.Equipment.Id][step + 1].ProgressRequired;
			int progress = (havenUpgradeModel != null) ? havenUpgradeModel.Progress : 0;
			int currentThreshold = (step != 0) ? SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentLevellingDict[havenUpgradeModel.Equipment.Id][step].ProgressRequired : 0;
			progress -= currentThreshold;
			nextThreshold -= currentThreshold;
			upgradeCell.progressBar.sliderValue = (float)progress / (float)nextThreshold;
			upgradeCell.progressLabel.text = UnityHelper.Truncate(progress) + "/" + UnityHelper.Truncate(nextThreshold);
		}
		this._upgradesCount.text = totalLevels + " / " + maxLevels;
		// The grid lays the rows out again on its next update.
		this.upgradesGrid.repositionNow = true;
	}
	
	private void ListMembers(BetterList<HavenMemberModel> members)
	{
		for (int i = 0; i < this.mMemberCells.size; i++)
		{
			UnityEngine.Object.DestroyImmediate(this.mMemberCells[i].gameObject);
		}
		this.mMemberCells.Clear();
		// Page count: 23 members at 10 per page gives ceil(2.3) = 3 pages, and 0 members still
		// gives 1.
		this._membersCount.text = this.mHaven.MemberCount.ToString();
		this.mMaxPages = Mathf.Max(Mathf.CeilToInt((float)this.mHaven.MemberCount / (float)this.numPlayersPerPage), 1);
		this.pageCounter.text = "Page " + (this.mCurrentPage + 1) + " / " + this.mMaxPages;
		for (int j = 0; j < members.size; j++)
		{
			HavenMemberModel havenMemberModel = members[j];
			GameObject cellObject = NGUITools.AddChild(this.membersGrid.gameObject, this.memberCellPrefab);
			DDHavenMemberCell memberCell = cellObject.GetComponent<DDHavenMemberCell>();
			memberCell.SetData(havenMemberModel, j);
			this.mMemberCells.Add(memberCell);
		}
		this.membersGrid.Reposition();
	}
	
	private void OnMembersTabClick(GameObject sender)
	{
		// The tab marker anchors left for members and centre for upgrades.
		this._tabObject.GetComponent<UIAnchor>().side = UIAnchor.Side.Left;
		NGUITools.SetActive(this.upgradesPanel.gameObject, false);
		NGUITools.SetActive(this.membersPanel.gameObject, true);
	}
	
	private void OnUpgradesTabClick(GameObject sender)
	{
		this._tabObject.GetComponent<UIAnchor>().side = UIAnchor.Side.Center;
		NGUITools.SetActive(this.upgradesPanel.gameObject, true);
		NGUITools.SetActive(this.membersPanel.gameObject, false);
		foreach (DDHavenUpgradeCell ddhavenUpgradeCell in this.mUpgradeCells.Values)
		{
			// Upgrade buttons show only in the player's own haven.
			NGUITools.SetActive(ddhavenUpgradeCell.upgradeButton, this.mIsPlayerHaven);
		}
	}
	
	private void OnLeaveClick(GameObject sender)
	{
		// One popup serves both actions; Type selects resign or join.
		if (this.mIsPlayerHaven)
		{
			DDHavenActionPopup popup = this.havenPopup.GetComponent<DDHavenActionPopup>();
			popup.Type = DDHavenActionPopup.HavenType.Resign;
			popup._havenModel = this.mHaven;
			NavigationPanel.Navigate(this.havenPopup, NavigationButton.NavigationType.ShowPanelOnTop, true);
		}
		else
		{
			DDHavenActionPopup popup = this.havenPopup.GetComponent<DDHavenActionPopup>();
			popup.Type = DDHavenActionPopup.HavenType.Join;
			popup._havenModel = this.mHaven;
			NavigationPanel.Navigate(this.havenPopup, NavigationButton.NavigationType.ShowPanelOnTop, true);
		}
	}
	
	private void OnUpgradeCellClick(DDHavenUpgradeCell upgradeCell)
	{
		// The popup reads these models in its OnNavigate, so they are set before navigating.
		DDHavenUpgradePopup popup = this.upgradePopup.GetComponent<DDHavenUpgradePopup>();
		popup.mEquipmentModel = upgradeCell.equipment;
		popup.mUpgradeModel = upgradeCell.upgrade;
		NavigationPanel.Navigate(this.upgradePopup, NavigationButton.NavigationType.ShowPanelOnTop, true);
	}
	
	private void Page(GameObject go)
	{
		int previousPage = this.mCurrentPage;
		if (go.name.Contains("First"))
		{
			this.mCurrentPage = 0;
		}
		else if (go.name.Contains("Prev"))
		{
			// The page is decremented and then clamped; on page 0, Prev yields -1, which is
			// clamped back to 0.
			this.mCurrentPage = Mathf.Max(this.mCurrentPage -= 1, 0);
		}
		else if (go.name.Contains("Next"))
		{
			this.mCurrentPage = Mathf.Min(this.mCurrentPage += 1, this.mMaxPages - 1);
		}
		else if (go.name.Contains("Last"))
		{
			this.mCurrentPage = this.mMaxPages - 1;
		}
		// A request goes out only when the page changed. The offset is page times
		// numPlayersPerPage; for example, page 2 gives 20.
		if (previousPage != this.mCurrentPage)
		{
			SingletonMonoBehaviour<LocationManager>.Instance.HavenListMembers(this.mHaven, this.mCurrentPage * this.numPlayersPerPage, 10);
		}
	}
	
	private void LeftHaven()
	{
		// Leaving the haven closes this panel.
		NavigationPanel.Navigate(base.GetComponent<UIPanel>(), NavigationButton.NavigationType.DismissPanel, true);
	}
	
	private void UpgradeHaven(HavenModel haven)
	{
		// Rebuilds every row and requests the first member page again.
		this.UpdateHavenInfo(haven);
	}
	
	private void OnLoadIconTexture(Texture2D response, object storedData, bool final)
	{
		// A failed load leaves the cell's icon unchanged.
		if (response == null)
		{
			return;
		}
		UITexture uitexture = storedData as UITexture;
		// Clears the material and then assigns the loaded texture to the UITexture passed in at
		// load time.
		uitexture.material = null;
		uitexture.mainTexture = response;
	}
}
