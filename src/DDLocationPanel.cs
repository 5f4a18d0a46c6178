/*
 * Fills a map location panel from a SlotModel: name, category, building sprite, and the hunt,
 * rift, custom-button and haven sections chosen by the slot's activities, the player's level and
 * tutorial state. PopulateWithSlot hides every activity section, then turns one on per activity
 * found, keeping each activity in a field that the click handlers later read. OnNavigate
 * subscribes to six PlayerManager and LocationManager events and OnDismiss removes the same six,
 * so the two must stay paired. Hunt and rift clicks only send requests; the scene loads when the
 * matching start event comes back. Haven clicks work the same way through LocationManager.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class DDLocationPanel : MonoBehaviour
{
	public UIPanel havenPanel;
	public UIPanel hireAgentPanel;
	public UIPanel manageAgentPanel;
	public UIPanel havenPopup;
	public UILabel locationName;
	public UILabel locationType;
	public UILabel agentStatus;
	public UILabel huntersHere;
	public DDMapBuildings mapBuildings;
	public UISprite locationImage;
	public UILabel riftStatus;
	public UILabel riftDifficulty;
	public UISprite riftDifficultyBackground;
	public UISprite riftDifficultyIcon;
	public UILabel riftCostLabel;
	public DDRiftEffect riftEffect;
	public UILabel huntFiendCount;
	public UILabel huntDetectedLabel;
	public UILabel huntToughestFiendName;
	public UILabel huntToughestFiendLevel;
	public UILabel huntDifficulty;
	public UISprite huntDifficultyBackground;
	public UISprite huntDifficultyIcon;
	public UILabel huntCostLabel;
	public UITexture huntFiendImage;
	public UILabel customButtonTitle;
	public UILabel havenSubLabel;
	public GameObject riftButton;
	public GameObject agentButton;
	public GameObject customButton;
	public GameObject havenButton;
	public GameObject huntButton;
	public UIWidget riftButtonWidget;
	public DDMapInput mapInput;
	public GameObject havenSection;
	public GameObject huntSection;
	public GameObject riftSection;
	public GameObject eventSection;
	public GameObject mapCounter;
	public GameObject rescanButton;
	public DDMapBoard mapBoard;

	/// <summary>
	/// Slot last passed to PopulateWithSlot; the click handlers read it, and OnCurrentMapUpdate
	/// uses it to decide between refreshing and dismissing.
	/// </summary>
	private SlotModel mSlot;
	/// <summary>
	/// Each of these four holds the last activity of its type seen in PopulateWithSlot, so a slot
	/// with two hunts keeps only the later one. They are null when the slot has none, and the
	/// handlers dereference them without a check.
	/// </summary>
	private SlotActivityModel mHuntActivity;
	private SlotActivityModel mRiftActivity;
	private SlotActivityModel mButtonActivity;
	private SlotActivityModel mOnEntryActivity;
	/// <summary>
	/// Slot whose on-entry activity has already been started; OnDismiss clears it so that opening
	/// the panel again fires the activity again.
	/// </summary>
	private SlotModel mOnEntryTriggeredSlot;

	void Start ()
	{
	}
	
	void OnDestroy ()
	{
	}

	/// <summary>
	/// Resetting sections before the activity fields are cleared works because the disabled paths
	/// of SetRift, SetHunt and SetCustomButton read no activity field.
	/// </summary>
	public void PopulateWithSlot(SlotModel slot)
	{
		mSlot = slot;
		locationName.text = slot.Description;
		
		if (slot.Building.locationCategoryModel != null) 
		{
			locationType.text = slot.Building.locationCategoryModel.CategoryName;
		}
		else
		{
			locationType.text = "Building";
		}

		// The stripped name serves as both the atlas key and the sprite name, e.g. "tower.png"
		// becomes "tower".
		string buildingImage = slot.Building.Image.Replace (".png", string.Empty);
		locationImage.atlas = mapBuildings[buildingImage];
		locationImage.spriteName = buildingImage;
		
		SetRift (false);
		SetHunt (false);
		SetCustomButton (false);
		
		// The haven section shows only outside the tutorial and at or above the minimum level; the
		// checks further down can hide it again.
		if(!SingletonMonoBehaviour<TutorialManager>.Instance.InTutorial && SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Level >= SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["HAVEN_MEMBERSHIP_MINIMUM_PLAYER_LEVEL"].IntValue)
		{
			SetHavenButton(true);
		}
		else
		{
			SetHavenButton(false);
		}
		
		mHuntActivity = null;
		mRiftActivity = null;
		mButtonActivity = null;
		mOnEntryActivity = null;
		
		// The switch stores each activity before its Set call, because the enabled paths of
		// SetHunt, SetRift and SetCustomButton read that field.
		for (int i = 0; i < slot.Activities.size; i++)
		{
			switch (slot.Activities[i].Type)
			{
			case SlotActivityModel.SlotActivityType.Hunt:
				mHuntActivity = slot.Activities[i];
				SetHunt (true);
				break;

			case SlotActivityModel.SlotActivityType.Rift:
				mRiftActivity = slot.Activities[i];
				SetRift (true);
					break;

			case SlotActivityModel.SlotActivityType.Butn:
				mButtonActivity = slot.Activities[i];
				SetCustomButton (true);
					break;

			case SlotActivityModel.SlotActivityType.Trig:
				mOnEntryActivity = slot.Activities[i];
				// On-entry activities fire after a 0.25 second delay, once per entry to a slot and
				// not again when the same slot repopulates.
				if (mOnEntryTriggeredSlot != slot)
				{
					mOnEntryTriggeredSlot = slot;
					StartCoroutine(TriggerOnEntryActivity ());
				}
					break;

			default:
					break;
			}
		}
		
		// For a slot that already has a haven, a below-level player sees the level requirement;
		// otherwise the label reads "Manage" for the player's own haven and "View" for any other.
		if (slot.Haven != null)
		{			
			if(!SingletonMonoBehaviour<TutorialManager>.Instance.InTutorial && SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Level < SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["HAVEN_MEMBERSHIP_MINIMUM_PLAYER_LEVEL"].IntValue)
			{
				havenSubLabel.text = "Req Level " + SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["HAVEN_MEMBERSHIP_MINIMUM_PLAYER_LEVEL"].StringValue;
			}						
			else if(SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven == slot.Haven)
			{
				havenSubLabel.text = "Manage";
			}
			else
			{
				havenSubLabel.text = "View";
			}
		}
		else
		{
			if(!SingletonMonoBehaviour<TutorialManager>.Instance.InTutorial && SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Level < SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["HAVEN_MEMBERSHIP_MINIMUM_PLAYER_LEVEL"].IntValue)
			{
				havenSubLabel.text = "Req Level " + SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["HAVEN_MEMBERSHIP_MINIMUM_PLAYER_LEVEL"].StringValue;
			}
			else
			{
				havenSubLabel.text = "Establish";
				
				// A slot with no haven offers to establish one, but a player who already owns a
				// haven gets no haven button here at all.
				if(SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven != null)
				{
					havenButton.SetActiveRecursively(false);
					NGUITools.SetActive(havenSection, false);
				}
			}
		}
		
		// The tutorial hides the haven controls whatever the level and haven state decided above.
		if(SingletonMonoBehaviour<TutorialManager>.Instance.InTutorial)
		{
			havenButton.SetActiveRecursively(false);
			NGUITools.SetActive(havenSection, false);
		}
		
		// These map overlays stay hidden while the panel is open; OnDismiss turns them back on.
		NGUITools.SetActive (mapCounter, false);
		NGUITools.SetActive (rescanButton, false);
		mapBoard.HideMapLabel = true;
	}

	private void SetRift(bool enable)
	{
		NGUITools.SetActive (riftSection, enable);

		NGUITools.SetActive (riftEffect.gameObject, enable);
		// Anchors the rift effect to the centre of the location image on both axes, with a depth
		// offset of -3.
		UIAnchor anchor = riftEffect.gameObject.AddComponent<UIAnchor> ();
		anchor.widgetContainer = locationImage;
		anchor.side = UIAnchor.Side.Center;
		anchor.style = UIAnchor.Style.Both;
		anchor.depthOffset = -3;

		NGUITools.SetActive (riftDifficultyBackground.gameObject, enable);

		string locString = string.Empty;
		if(enable)
		{
			// Maps the rift type to a localization key and background colour; an unrecognised type
			// keeps the empty key and gets grey.
			switch(mRiftActivity.Rift.type)
			{
				case "hard":
					locString = "ui_Hard";
					riftDifficultyBackground.color = new Color(1.0f, 0.184f, 0.184f);
					break;
				case "tough":
					locString = "ui_Tough";
					riftDifficultyBackground.color = new Color(0.27f, 0.34f, 1.0f);
					break;
				case "easy":
					locString = "ui_Easy";
					riftDifficultyBackground.color = new Color(0.27f, 1.0f, 0.63f);
					break;
				case "very_hard":
					locString = "ui_Very_Hard";
					riftDifficultyBackground.color = new Color(0.33f, 0.33f, 0.33f);
					break;
				default:
					riftDifficultyBackground.color = new Color(0.33f, 0.33f, 0.33f);
					break;
			}
		}

		 // When the localized lookup gives null the raw type string is shown instead; with enable
		 // false the label is emptied either way.
		 var diffString = SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict [locString];

		if (diffString != null) 
		{
			riftDifficulty.text = enable? diffString : string.Empty;
		}
		else
		{
			riftDifficulty.text = enable? mRiftActivity.Rift.type : string.Empty; 
		}
		NGUITools.SetActive (riftDifficultyIcon.gameObject, enable);
		
		// Energy takes precedence over stamina when the gate price has both.
		if (enable && mRiftActivity.HasGatePrice)
		{
			if(mRiftActivity.GatePrice.HasEnergyCost)
			{
				riftCostLabel.text = mRiftActivity.GatePrice.EnergyCost + " Energy";
			}
			else if(mRiftActivity.GatePrice.HasStaminaCost)
			{
				riftCostLabel.text = mRiftActivity.GatePrice.StaminaCost + " Stamina";
			}
		}
		else
		{
			riftCostLabel.text = string.Empty;
		}
	}

	private void SetHunt(bool enable)
	{
		NGUITools.SetActive (huntSection, enable);
		NGUITools.SetActive (huntButton.gameObject, enable);
		
		// Shows the monster count, e.g. 3 monsters gives "x 3".
		huntFiendCount.text = enable ? "x " + mHuntActivity.Hunt.numMonsters : string.Empty;
		huntDetectedLabel.text = enable ? "INFESTED" : "Clear";
				
		NGUITools.SetActive (huntFiendImage.gameObject, enable);
		
		if (enable)
		{
			MonsterModel toughestMonster = SingletonMonoBehaviour<GameDataManager>.Instance.MonsterDict[mHuntActivity.Hunt.toughestMonsterId];
			
			huntToughestFiendName.text = toughestMonster.Name;
			//For fiends with variable level
			if (toughestMonster.Level == 0) 
			{
				// A player at level 12 facing a fiend with modifier -2 sees "Level 10".
				huntToughestFiendLevel.text = "Level " + (SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Level + toughestMonster.LevelModifier);
			}
			else {
				huntToughestFiendLevel.text = "Level " + toughestMonster.Level;
			}
			
			string locString = string.Empty;
			// Hunt type codes map to the same key and colour scheme as rifts: "ASLT" hard and red,
			// "HUNT" medium and blue, "RCON" easy and green, anything else grey.
			switch(mHuntActivity.Hunt.type)
			{
				case "ASLT":
					locString = "ui_Hard";
					huntDifficultyBackground.color = new Color(1.0f, 0.184f, 0.184f);
					break;
				case "HUNT":
					locString = "ui_Medium";
					huntDifficultyBackground.color = new Color(0.27f, 0.34f, 1.0f);
					break;
				case "RCON":
					locString = "ui_Easy";
					huntDifficultyBackground.color = new Color(0.27f, 1.0f, 0.63f);
					break;
				default:
					huntDifficultyBackground.color = new Color(0.33f, 0.33f, 0.33f);
					break;
			}
			var diffString = SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict[locString]; 
			if (diffString != null) 
			{
				huntDifficulty.text = diffString; 
			}
			else
			{
				huntDifficulty.text = mHuntActivity.Hunt.type; 
			}
			
			// Loads the thumbnail asynchronously with a placeholder path; the UITexture is passed
			// as stored data so OnLoadTexture knows which widget to fill.
			SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile(toughestMonster.Image + "_thumb.png", "Textures/MonsterThumbs/Placeholder/mon_placeholder_thumb", "Textures/MonsterThumbs", OnLoadTexture, huntFiendImage, false);

		}
		else
		{
			huntToughestFiendName.text = string.Empty;
			huntToughestFiendLevel.text = string.Empty;
			huntDifficulty.text = string.Empty;
			// Clearing both material and texture keeps a previous slot's fiend from lingering in
			// the hidden image.
			huntFiendImage.material = null;
			huntFiendImage.mainTexture = null;
		}
		
		huntDifficultyBackground.gameObject.SetActiveRecursively(enable);
		huntDifficultyIcon.gameObject.SetActiveRecursively(enable);
		
		if (enable && mHuntActivity.HasGatePrice)
		{
			if(mHuntActivity.GatePrice.HasEnergyCost)
			{
				huntCostLabel.text = mHuntActivity.GatePrice.EnergyCost + " Energy";
			}
			else if(mHuntActivity.GatePrice.HasStaminaCost)
			{
				huntCostLabel.text = mHuntActivity.GatePrice.StaminaCost + " Stamina";
			}
		}
		else
		{
			huntCostLabel.text = string.Empty;
		}
	}

	private void SetHavenButton(bool enable)
	{
		NGUITools.SetActive (havenSection, enable);
	}
	
	private void SetCustomButton(bool enable)
	{
		NGUITools.SetActive (eventSection, enable);
		NGUITools.SetActive (customButton.gameObject, enable);
		
		if (enable)
		{
			customButtonTitle.text = mButtonActivity.Button.label;
		}
		else
		{
			customButtonTitle.text = string.Empty;
		}
	}
	
	/// <summary>
	/// Callback for the thumbnail load. storedData must be a UITexture carrying a UIStretch, and
	/// the stretch ratio follows the texture, e.g. 128×64 gives 2:1. A null response leaves the
	/// current image alone, and the final flag is not used.
	/// </summary>
	private void OnLoadTexture(Texture2D response, object storedData, bool final)
	{
		if(response != null)
		{
			UITexture target = (UITexture)storedData;
			target.material = null;
			target.mainTexture = response;
			target.GetComponent<UIStretch>().aspectRatio = new Vector2((float)response.width/(float)response.height, 1.0f);
		}
	}

	/// <summary>
	/// Subscribes this panel to hunt and rift start, map updates, and haven establish, join and
	/// info events.
	/// </summary>
	private void OnNavigate ()
	{
		SingletonMonoBehaviour<PlayerManager>.Instance.OnStartHunt += OnStartHunt; 
		SingletonMonoBehaviour<PlayerManager>.Instance.OnStartRift += OnStartRift; 
		SingletonMonoBehaviour<LocationManager>.Instance.OnCurrentMapUpdate += OnCurrentMapUpdate;
		SingletonMonoBehaviour<LocationManager>.Instance.OnHavenEstablished += GoToPlayerHaven;
		SingletonMonoBehaviour<LocationManager>.Instance.OnHavenJoined += GoToPlayerHaven;
		SingletonMonoBehaviour<LocationManager>.Instance.OnGetHavenInfo += HavenGetInfo;
	}
	
	private void OnDismiss ()
	{	
		SingletonMonoBehaviour<PlayerManager>.Instance.OnStartHunt -= OnStartHunt; 
		SingletonMonoBehaviour<PlayerManager>.Instance.OnStartRift -= OnStartRift; 
		SingletonMonoBehaviour<LocationManager>.Instance.OnCurrentMapUpdate -= OnCurrentMapUpdate;
		SingletonMonoBehaviour<LocationManager>.Instance.OnHavenEstablished -= GoToPlayerHaven;
		SingletonMonoBehaviour<LocationManager>.Instance.OnHavenJoined -= GoToPlayerHaven;
		SingletonMonoBehaviour<LocationManager>.Instance.OnGetHavenInfo -= HavenGetInfo;
		// Resetting this lets the on-entry activity fire again on the next visit, even to the same
		// slot.
		mOnEntryTriggeredSlot = null;

		if (huntFiendImage.mainTexture != null) 
		{
			// Releases the loaded thumbnail through ResourceManager by its texture name.
			SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile(huntFiendImage.mainTexture.name, false, null);
		}
		
		if (mapInput != null) 
		{
			mapInput.ResetScale ();
		}
		NGUITools.SetActive (mapCounter, true);
		NGUITools.SetActive (rescanButton, true);
		mapBoard.HideMapLabel = false;
	}

	/// <summary>
	/// A location without an agent opens the hire screen preset to that location; otherwise the
	/// manage popover opens with the existing agent.
	/// </summary>
	private void AgentButtonClicked()
	{
		AgentsModel agent = SingletonMonoBehaviour<AgentsManager>.Instance.GetAgentByLocation (mSlot.Location.Id);
		
		if (agent == null) 
		{
			hireAgentPanel.GetComponent<DDAgentScreenHire>().location = mSlot.Location;
			NavigationPanel.Navigate (hireAgentPanel, NavigationButton.NavigationType.SwitchToPanel, true);
		}
		else
		{
			DDAgentPopover agentPopover = manageAgentPanel.GetComponent<DDAgentPopover>();
			agentPopover.CurrentAgent = agent;
			
			NavigationPanel.Navigate (manageAgentPanel, NavigationButton.NavigationType.SwitchToPanel, true);
		}
	}
	
	/// <summary>
	/// Sends the button activity to LocationManager, then dismisses this panel.
	/// </summary>
	private void CustomButtonClicked()
	{
		SingletonMonoBehaviour<LocationManager>.Instance.ActivityResponse(mButtonActivity);
		NavigationPanel.Navigate (GetComponent<UIPanel>(), NavigationButton.NavigationType.DismissPanel, true);
	}
	
	/// <summary>
	/// mOnEntryActivity is read only after the 0.25 second wait, so a repopulate during the delay
	/// sends the newer activity.
	/// </summary>
	private IEnumerator TriggerOnEntryActivity()
	{
		yield return new WaitForSeconds(0.25f);
		SingletonMonoBehaviour<LocationManager>.Instance.ActivityResponse(mOnEntryActivity);
	}
	
	/// <summary>
	/// Handles the reply to LocationManager.HavenGetInfo: the player's own haven goes to the manage
	/// view, while any other haven opens the view panel with that haven's data.
	/// </summary>
	private void HavenGetInfo(HavenModel haven)
	{
		if(SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven == haven)
		{
			GoToPlayerHaven();
		}
		else
		{
			havenPanel.GetComponent<DDHavenViewPanel>().UpdateHavenInfo(haven);
			NavigationPanel.Navigate (havenPanel, NavigationButton.NavigationType.SwitchToPanel, true);
		}
	}
	
	/// <summary>
	/// An existing haven triggers an info request, answered through HavenGetInfo. A free slot with
	/// a location dismisses this panel first and then shows the create popup on top, bound to this
	/// slot.
	/// </summary>
	private void HavenButtonClicked()
	{			
		if (mSlot.Haven != null) 
		{
			SingletonMonoBehaviour<LocationManager>.Instance.HavenGetInfo(mSlot.Haven);
		}
		else if(mSlot.Location != null)
		{
			DDHavenActionPopup popup = havenPopup.GetComponent<DDHavenActionPopup>();
			popup.Type = DDHavenActionPopup.HavenType.Create;
			popup._slotModel = mSlot;
			NavigationPanel.Navigate (GetComponent<UIPanel>(), NavigationButton.NavigationType.DismissPanel, true);
			NavigationPanel.Navigate (havenPopup, NavigationButton.NavigationType.ShowPanelOnTop, true);

		}
	}
	
	/// <summary>
	/// Only a request: the hunt scene loads in OnStartHunt when PlayerManager raises the event.
	/// </summary>
	private void HuntButtonClicked()
	{
		SingletonMonoBehaviour<PlayerManager>.Instance.StartHunt (mHuntActivity.ReferenceId, false);
	}
	
	/// <summary>
	/// Only a request: the rift scene loads in OnStartRift once PlayerManager raises the event.
	/// </summary>
	private void RiftButtonClicked()
	{
		SingletonMonoBehaviour<PlayerManager>.Instance.StartRift (mRiftActivity.ReferenceId, false);
	}
	
	private void OnStartHunt(HuntModel hunt)
	{
		SingletonMonoBehaviour<SceneManager>.Instance.LoadLevel("HuntScene", true, 0.1f);
	}
	
	private void OnStartRift(RiftModel rift)
	{
		SingletonMonoBehaviour<SceneManager>.Instance.LoadLevel("RiftsScene", true, 1.0f);
	}
	
	/// <summary>
	/// Used after establishing, joining or viewing one's own haven; a haven with no location takes
	/// the current slot's location before the view panel is filled.
	/// </summary>
	private void GoToPlayerHaven()
	{
		if(SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven.Location == null)
		{
			SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven.Location = mSlot.Location;
		}
		
		havenPanel.GetComponent<DDHavenViewPanel>().UpdateHavenInfo(SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven);
		NavigationPanel.Navigate (havenPanel, NavigationButton.NavigationType.SwitchToPanel, true);
	}

	/// <summary>
	/// A map update re-runs PopulateWithSlot while the slot is still on the map and dismisses the
	/// panel once it is gone; with no slot shown yet it does nothing.
	/// </summary>
	private void OnCurrentMapUpdate(MapModel map, bool isNew)
	{
		if (mSlot != null) 
		{
			if (map.Slots.Contains(mSlot))
			{
				PopulateWithSlot(mSlot);
			}
			else
			{
				//map slot no longer exists
				NavigationPanel.Navigate (GetComponent<UIPanel>(), NavigationButton.NavigationType.DismissPanel, true);
			}
		}
	}
	
	/// <summary>
	/// Greys the rift button through UIGreyer according to enable.
	/// </summary>
	private void EnableRiftButton(bool enable)
	{
		UIGreyer.EnableGrey(riftButton, enable);
	}

	/// <summary>
	/// Greys the haven button through UIGreyer in the same way.
	/// </summary>
	private void EnableHavenButton(bool enable)
	{
		UIGreyer.EnableGrey(havenButton, enable);
	}
}
