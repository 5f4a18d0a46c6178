/*
 * Fills a profile panel for one player. PreNavigate blocks navigation, registers OnPlayerData for
 * the "Player"/"OtherPlayerInfo" response and requests that player's data. OnPlayerData then
 * writes the labels, skill bars and buff rows, starts the avatar and rank icon loads, and lets
 * navigation continue. ClearPlayer and OnDismiss release the avatar textures, the rank image and
 * the response handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DDProfile : MonoBehaviour
{
	public UITable table;
	public UITexture titleIcon;
	public UITexture avatarFull;
	public UILabel nameLbl;
	public UILabel title;
	public UILabel location;
	
	//user's prestige
	[SerializeField] public GameObject fameRoot;
	public UILabel fame;
	public UILabel networth;
	
	//bio
	[SerializeField] public GameObject bioRoot;
	public UILabel bio;
	
	//faction
	public UILabel faction;
	public UISprite factionIcon;
	public GameObject factionRoot;
	
	//skill roots
	[SerializeField] public GameObject huntRoot;
	public UISlider huntSkill;
	public UILabel huntDamagePercentage;
	public UILabel huntProgress;
	public UILabel huntLevel;
	
	[SerializeField] public GameObject riftRoot;
	public UISlider riftingSkill;
	public UILabel riftingDamagePercentage;
	public UILabel riftingProgress;
	public UILabel riftingLevel;
	
	[SerializeField] public GameObject leaderRoot;
	public UISlider traderSkill;
	public UILabel traderDamagePercentage;
	public UILabel traderProgress;
	public UILabel traderLevel;
	
	[SerializeField] public GameObject healRoot;
	public UISlider healSkill;
	public UILabel healDamagePercentage;
	public UILabel healProgress;
	public UILabel healLevel;
	
	[SerializeField] public GameObject duelRoot;
	public UISlider battleSkill;
	public UILabel battleDamagePercentage;
	public UILabel battleProgress;
	public UILabel battleLevel;
	
	[SerializeField] public GameObject energyRoot;
	public UISlider energySkill;
	public UILabel energyDamagePercentage;
	public UILabel energyProgress;
	public UILabel energyLevel;
	
	[SerializeField] public GameObject stamRoot;
	public UISlider staminaSkill;
	public UILabel staminaDamagePercentage;
	public UILabel staminaProgress;
	public UILabel staminaLevel;
	
	//user's buffs/items
	public UIGrid activeItemsGrid;
	public GameObject activeLabel;
	
	public GameObject noActivePrefab;
	public GameObject activeItemPrefab;
	
	//hired ally
	public GameObject hiredAlly;
	public UITexture hiredAllyImage;
	public UILabel hiredAllyName;
	public UILabel hiredAllyTime;

	public UILabel battlesWon;
	
	//avg income
	[SerializeField] public GameObject incomeRoot;
	public UILabel income;
	
	//num. agents
	[SerializeField] public GameObject recruitedRoot;
	public UILabel agentsRecruited;
	
	public UILabel BoardsCleared;
	public UILabel friends;
	public UILabel rating;
	public UILabel totaleFiendsKills;
	public UILabel totalRiftsClosed;
	
	//only available in the Avatar case
	public GameObject _avatarButton;
	
	/// <summary>
	/// Player being shown. It stays null until SetPlayer runs, and PopulateData falls back to the
	/// current player.
	/// </summary>
	private PlayerModel playerModel;
	/// <summary>
	/// Title whose rank image was requested in OnPlayerData. OnDismiss keeps it so that same image
	/// can be unloaded.
	/// </summary>
	private TitleModel mTitle;
	public NavigationProperties navProps;
	
	public void SetPlayer(PlayerModel player)
	{
		// Clearing first releases the previous player's avatar textures and avatar callback before
		// the reference is replaced.
		ClearPlayer();
		playerModel = player;
	}
	
	public void ClearPlayer()
	{
		if (playerModel != null)
		{
			// The widget is hidden before its texture is released. UpdateAvatarTexture shows it
			// again when a new avatar arrives.
			avatarFull.enabled = false;
			playerModel.ReleaseAvatarFull();
			// Removes the handler that OnPlayerData adds to the player it receives.
			playerModel.OnUpdateAvatarFull -= UpdateAvatarTexture;
			playerModel.ReleaseAvatarHeadshot();
		}
		playerModel = null;
	}
	
	private void UpdateAvatarTexture(PlayerModel player,Texture2D texture)
	{
		// Reverses the hiding done in ClearPlayer and shows the texture delivered through
		// OnUpdateAvatarFull.
		avatarFull.enabled = true;
		avatarFull.material = null;
		avatarFull.mainTexture = texture;
	}
	private void PreNavigate()
	{
		// Navigation stays blocked until OnPlayerData sets the flag back. Every path through that
		// handler does so.
		navProps.ReadyToNavigate = false;
		// The handler is registered before PopulateData sends the request, so the response has
		// somewhere to go.
		SingletonMonoBehaviour<WebServiceManager>.Instance.AddResponseHandler(OnPlayerData,"Player","OtherPlayerInfo");
		PopulateData();
	}
	
	private void OnDismiss()
	{
		if (mTitle != null && mTitle.RankImage != string.Empty)
		{
				// Unloads the rank image loaded in OnPlayerData. Clearing mTitle keeps a second
				// dismissal from unloading it again.
				SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile(mTitle.RankImage, false, null);
				mTitle = null;
		}
		ClearPlayer();	
		// Removing the handler stops later responses from writing into a dismissed panel.
		SingletonMonoBehaviour<WebServiceManager>.Instance.RemoveResponseHandler(OnPlayerData);
	}
	private void OnDestroy()
	{
		ClearPlayer();	
	}
	
	private void PopulateData()
	{
		if (this.playerModel == null)
		{
			SetPlayer(SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer);
		}
		
		// The result comes back through OnPlayerData, not through a return value.
		SingletonMonoBehaviour<PlayerManager>.Instance.GetOtherPlayerInfo(playerModel.Id, true);
		
		//hide the avatar button on the non current player
		if (playerModel != SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer)
		{
			// Another player's profile hides the avatar button, the buff grid and its label.
			StartCoroutine(HideButton());
		}
	}
	
	private IEnumerator HideButton()
	{
		// The hiding waits until the end of the current frame.
		yield return new WaitForEndOfFrame();
		
		_avatarButton.SetActiveRecursively(false);
		NGUITools.SetActive(activeItemsGrid.gameObject, false);
		NGUITools.SetActive(activeLabel, false);
	}
	
	private void OnPlayerData(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{	
		if (success)
		{
			// The player is found by the response's "user_id". If no model is found, the panel is
			// left as it was and navigation is unblocked.
			PlayerModel player = BaseModelResponse<PlayerModel>.Get(response.GetInt("user_id"));
			
			if (player == null)
			{
				navProps.ReadyToNavigate = true;
				return;
			}
			
			player.SerializeFrom(response,timestamp);
			
			if (player.Title != null)
			{
				mTitle = player.Title;
				title.text = mTitle.Name;
				if (mTitle.RankImage != string.Empty)	
				{
					// The titleIcon widget is passed as the stored data. OnLoadIconTexture gets it
					// back and puts the loaded texture on it.
					SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile(mTitle.RankImage,string.Empty, string.Empty, OnLoadIconTexture, titleIcon, false);
				}
				else
				{
					NGUITools.SetActive(titleIcon.gameObject, false);
				}
			}
			else
			{
				title.text = string.Empty;
				mTitle = null;
			}
			
			//name
			nameLbl.text = player.Name;
			
			//haven
			location.text = player.Haven == null || player.Haven.Location == null ? string.Empty : player.Haven.Location.Name;
			
			//fame
			fame.text = player.Fame.ToString();
			// The fame, bio, faction, leader, income, recruited and hired-ally sections are hidden
			// after their labels are filled, whatever the data.
			fameRoot.SetActiveRecursively(false);
			
			//networth
			networth.text = player.Cash.ToString();
			
			//bio
			bio.text = player.Bio;
			NGUITools.SetActive(bioRoot, false);
			
			//picture
			player.OnUpdateAvatarFull += UpdateAvatarTexture;
			// Subscribing before the request lets UpdateAvatarTexture receive the full avatar when
			// it is delivered.
			player.GetAvatarFull();
			player.GetAvatarHeadshot();
			
			//faction
			factionRoot.SetActiveRecursively(false);
			
			//hunt skill
			SetSkillData("hunt",ref player, ref huntSkill, ref huntDamagePercentage, ref huntProgress, ref huntLevel);
			
			//rift skill
			SetSkillData("rift",ref player, ref riftingSkill, ref riftingDamagePercentage, ref riftingProgress, ref riftingLevel);
			
			//trader
			SetSkillData("leader",ref player, ref traderSkill, ref traderDamagePercentage, ref traderProgress, ref traderLevel);
			leaderRoot.SetActiveRecursively(false);
			
			//healer
			SetSkillData("heal",ref player, ref healSkill, ref healDamagePercentage, ref healProgress, ref healLevel);
			
			//battle
			SetSkillData("duel",ref player, ref battleSkill, ref battleDamagePercentage, ref battleProgress, ref battleLevel);
			
			//energy
			SetSkillData("energy",ref player, ref energySkill, ref energyDamagePercentage, ref energyProgress, ref energyLevel);
			
			//stamina
			SetSkillData("stamina",ref player, ref staminaSkill, ref staminaDamagePercentage, ref staminaProgress, ref staminaLevel);
			
			//remove old active items
			for (int i = 0; i < activeItemsGrid.transform.childCount; i++)
			{
				// Destroy takes effect at the end of the frame, so childCount does not shrink
				// during this loop and every old row is reached.
				GameObject.Destroy(activeItemsGrid.transform.GetChild(i).gameObject);	
			}
			
			//display active items
			if (player.Buffs.size == 0)
			{
				// A player with no buffs gets a single placeholder row.
				NGUITools.AddChild(activeItemsGrid.gameObject, noActivePrefab);
			}
			else
			{
				for (int i = 0; i < player.Buffs.size; i++)
				{
					GameObject buffObj = NGUITools.AddChild(activeItemsGrid.gameObject, activeItemPrefab);
					DDProfileActiveItem buff = buffObj.GetComponent<DDProfileActiveItem>();
					// Each row loads its own icon and counts down its own expiry.
					buff.SetBuff(player.Buffs[i]);
				}
			}
			
			// The grid is laid out after its rows change, and the outer table after every section
			// is filled.
			activeItemsGrid.Reposition();
			NGUITools.SetActive(hiredAlly,false);
			
			//battles won
			battlesWon.text = player.BattlesWon.ToString() + "/" + player.BattlesTotal.ToString();
			//income
			income.text = player.Income.ToString();
			incomeRoot.SetActiveRecursively(false);
			
			//agents recruited
			recruitedRoot.SetActiveRecursively(false);

			//boards cleared
			BoardsCleared.text = player.BoardsCleared.ToString();
			//friends
			friends.text = player.NumFriends.ToString();
			//rating
			rating.text = player.CvcRating.ToString();
			//rift kills
			totaleFiendsKills.text = player.TotalFriendKills.ToString();
			//rifts closed
			totalRiftsClosed.text = player.RiftsClosed.ToString();
			
			table.Reposition();
		}
		
		navProps.ReadyToNavigate = true;
	}
	
	/// <summary>
	/// Fills one skill's bar, bonus text, progress and level from the player's skills and the
	/// levelling table. If the player lacks the skill, the widgets keep what they showed before.
	/// </summary>
	public void SetSkillData(string skillName,ref PlayerModel player, ref UISlider slider, ref UILabel bonus,ref UILabel progress, ref UILabel level)
	{
		if (player.Skills.ContainsKey(skillName))
		{
			slider.sliderValue = player.SkillPercentage(skillName);
			int currentLevel = player.Skills[skillName].Level;
			float currentXP = player.Skills[skillName].XP;
			// XP thresholds for the current and next level come from the levelling table under the
			// same skill name.
			float nextLevelXP = SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict[skillName][currentLevel+1].XPRequired;
			float currentLevelXP = SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict[skillName][currentLevel].XPRequired;
			// A next-level requirement of zero leaves the progress label unchanged.
			if (nextLevelXP != 0)
			{
				// Progress counts from the current level's threshold. With thresholds 100 and 250
				// and 160 XP, this shows "60/150".
				progress.text = (currentXP - currentLevelXP).ToString() + "/" + (nextLevelXP- currentLevelXP).ToString();
			}
			level.text ="Level: " + currentLevel.ToString();
			bonus.text = player.Skills[skillName].Description;
			
		}
	}
	
	
	private void OnLoadIconTexture(Texture2D response,object storedData,bool final)
	{
		if (response == null) 
		{
			return;
		}
		// storedData is the UITexture passed to LoadFile in OnPlayerData. A null texture leaves
		// the icon as it was.
		UITexture texture = storedData as UITexture;
		texture.material = null;
		texture.mainTexture = response;
	}
	
	private void OnAvatarConfig()
	{
		// A current player with an empty ModelId is sent to avatar selection. Otherwise the player
		// is cleared and the avatar scene loads.
		if (SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.ModelId == string.Empty)
		{
			SingletonMonoBehaviour<PlayerManager>.Instance.ShowAvatarSelection();
		}
		else
		{
			ClearPlayer();
			SingletonMonoBehaviour<SceneManager>.Instance.LoadLevel("AvatarScene",true,1f);
		}
	}
}
