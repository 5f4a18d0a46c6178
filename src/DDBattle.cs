/*
 * Drives the battle screen. Start fills both side panels from the current battle, requests avatars
 * and friends, and subscribes to results. Pressing start requests results. When they arrive, a
 * coroutine plays one hit per roll, and each hit spawns a damage effect and shakes the struck
 * side. After the rolls, or at once on skip, the results panel is filled and a skill growl is
 * queued. Every exit shows the loading overlay and loads MainScene, and OnDestroy drops
 * subscriptions and unloads textures.
 */
using UnityEngine;
using System.Collections;

public class DDBattle : MonoBehaviour
{
	public DDBattlePlayerPanel playerPanel;
	public DDBattleOpponentPanel opponentPanel;
	public DDBattleResultsPanel resultsPanel;
	
	public GameObject playerRoot;
	public UITexture playerAvatar;
	/// <summary>
	/// Number of hit coroutines running on the player side; Update keeps the shake tween enabled
	/// while it is above zero.
	/// </summary>
	private int mPlayerShakeCount;
	
	public GameObject opponentRoot;
	public UITexture opponentAvatar;
	/// <summary>
	/// The same counter for the opponent side.
	/// </summary>
	private int mOpponentShakeCount;
	
	/// <summary>
	/// Set by OnBattleResults; the animation and ShowBattleResults read it, so neither may run
	/// before results arrive.
	/// </summary>
	private BattleResultsModel mBattleResults;
	
	/// <summary>
	/// Kept so OnDestroy can unload the rank images; null when a side has no title.
	/// </summary>
	private TitleModel mPlayerTitle;
	private TitleModel mOpponentTitle;
	
	public GameObject skipButton;
	/// <summary>
	/// Set by the skip button; the animation checks it after each wait and stops, so results are
	/// not shown twice.
	/// </summary>
	private bool mSkipBattleAnimation;
	
	public GameObject[] damageEffectPrefabs;
		
	private void Start()
	{
		// Results stay hidden until the battle finishes or is skipped.
		resultsPanel.Visible = false;
		
		SetBattleInfo();
		
		PlayerManager.Instance.OnBattleResults += OnBattleResults; 
		PlayerManager.Instance.OnGetFriends += OnGetFriends;
		// The reply only updates the player's friend count label.
		PlayerManager.Instance.GetFriends(PlayerManager.FriendsFilter.None, string.Empty, 0, 10, true);
	}
	
	private void Update()
	{
		// The counter is used rather than a flag, so overlapping hits keep the shake going until
		// the last one ends. For example, hits started 0.1 s apart hold it on for 0.35 s.
		if(mPlayerShakeCount > 0)
		{
			playerRoot.GetComponent<TweenPosition>().enabled = true;
		}
		else
		{
			playerRoot.GetComponent<TweenPosition>().enabled = false;
		}
		
		if(mOpponentShakeCount > 0)
		{
			opponentRoot.GetComponent<TweenPosition>().enabled = true;
		}
		else
		{
			opponentRoot.GetComponent<TweenPosition>().enabled = false;
		}
	}
	
	private string ValueWithSign(int n)
	{
		// Only non-negative values get a plus sign, because negatives already carry a minus from
		// ToString: 5 gives +5, -3 gives -3, 0 gives +0.
		string sign = n >= 0 ? "+" : string.Empty;
		return sign + n.ToString();
	}
	
	private string ValueWithSign(float n)
	{
		string sign = n >= 0 ? "+" : string.Empty;
		return sign + n.ToString();
	}
	
	private void SetBattleInfo()
	{
		// The name is followed by the level in brackets; for example, a level-12 player shows Name
		// [12].
		playerPanel.playerName.text = PlayerManager.Instance.CurrentPlayer.Name + " [" + PlayerManager.Instance.CurrentPlayer.Level + "]";
		if(PlayerManager.Instance.CurrentPlayer.Title != null)
		{
			mPlayerTitle = PlayerManager.Instance.CurrentPlayer.Title;
			
			playerPanel.playerTitle.text = mPlayerTitle.Name;
			// An empty rank image hides the title icon. Otherwise the texture arrives later in
			// OnLoadIconTexture, which receives the target icon as stored data.
			if(mPlayerTitle.RankImage != string.Empty)
			{
				ResourceManager.Instance.LoadFile(mPlayerTitle.RankImage, string.Empty, string.Empty, OnLoadIconTexture, playerPanel.titleIcon);
			}
			else
			{
				NGUITools.SetActive(playerPanel.titleIcon.gameObject, false);
			}
		}
		else
		{
			mPlayerTitle = null;
			
			playerPanel.playerTitle.text = string.Empty;
		}
		playerPanel.playerRating.text = "Battle Rating: " + PlayerManager.Instance.CurrentBattle.DuelRating;
		
		// The health penalty icon is always hidden here.
		NGUITools.SetActive(playerPanel.healthPenaltyIcon.gameObject, false);
		
		// A zero bonus hides the haven icon; otherwise the label shows the bonus.
		if(PlayerManager.Instance.CurrentBattle.HavenAttackBonus == 0)
		{
			NGUITools.SetActive(playerPanel.havenIcon.gameObject, false);
		}
		else
		{
			playerPanel.havenBonus.text = "Haven: " + PlayerManager.Instance.CurrentBattle.HavenAttackBonus;
		}
		
		if(PlayerManager.Instance.CurrentBattle.DuelRetaliation == 0)
		{
			NGUITools.SetActive(playerPanel.retaliationIcon.gameObject, false);
		}
		else
		{
			playerPanel.retaliationBonus.text = "Duel Retaliation: " + PlayerManager.Instance.CurrentBattle.DuelRetaliation;
		}
		
		// Handlers are attached before each request, and OnDestroy detaches them and releases both
		// images.
		PlayerManager.Instance.CurrentPlayer.OnUpdateAvatarFull += UpdatePlayerAvatar;
		PlayerManager.Instance.CurrentPlayer.GetAvatarFull();
		
		PlayerManager.Instance.CurrentPlayer.OnUpdateAvatarHeadshot += UpdatePlayerHeadshot;
		PlayerManager.Instance.CurrentPlayer.GetAvatarHeadshot();
		
		opponentPanel.playerName.text = PlayerManager.Instance.CurrentBattle.Opponent.Name + " [" + PlayerManager.Instance.CurrentBattle.Opponent.Level + "]";
		if(PlayerManager.Instance.CurrentBattle.Opponent.Title != null)
		{
			mOpponentTitle = PlayerManager.Instance.CurrentBattle.Opponent.Title;
			
			opponentPanel.playerTitle.text = mOpponentTitle.Name;
			if(mOpponentTitle.RankImage != string.Empty)
			{
				ResourceManager.Instance.LoadFile(mOpponentTitle.RankImage, string.Empty, string.Empty, OnLoadIconTexture, opponentPanel.titleIcon);
			}
			else
			{
				NGUITools.SetActive(opponentPanel.titleIcon.gameObject, false);
			}
		}
		else
		{
			mOpponentTitle = null;
			
			opponentPanel.playerTitle.text = string.Empty;
		}
		opponentPanel.playerFriends.text = "Friends: " + PlayerManager.Instance.CurrentBattle.Opponent.NumFriends;
		opponentPanel.playerCash.text = PlayerManager.Instance.CurrentBattle.Opponent.Cash.ToString();
		opponentPanel.playerAethyr.text = PlayerManager.Instance.CurrentBattle.Opponent.Aethyr.ToString();
		PlayerManager.Instance.CurrentBattle.Opponent.OnUpdateAvatarFull += UpdateOpponentAvatar;
		PlayerManager.Instance.CurrentBattle.Opponent.GetAvatarFull();
		
		PlayerManager.Instance.CurrentBattle.Opponent.OnUpdateAvatarHeadshot += UpdateOpponentHeadshot;
		PlayerManager.Instance.CurrentBattle.Opponent.GetAvatarHeadshot();
	}
	
	private void OnLoadIconTexture(Texture2D response, System.Object storedData, bool final )
	{
		// A null response leaves the icon as it was; storedData is the UITexture passed to
		// LoadFile.
		if(response == null)
		{			
			return;
		}
		
		var txtr = storedData as UITexture;
		txtr.material = null;
		txtr.mainTexture = response;
	}
	
	private void UpdatePlayerAvatar(PlayerModel player, Texture2D texture)
	{
		playerAvatar.material = null;
		playerAvatar.mainTexture = texture;
	}
	
	private void UpdatePlayerHeadshot(PlayerModel player, Texture2D texture)
	{
		playerPanel.avatarTexture.material = null;
		playerPanel.avatarTexture.mainTexture = texture;
		playerPanel.avatarTexture.uvRect = DynamicTextureCombiner.UNIT_UVRECT;
	}
	
	private void UpdateOpponentAvatar(PlayerModel player, Texture2D texture)
	{
		opponentAvatar.material = null;
		opponentAvatar.mainTexture = texture;
	}
	
	private void UpdateOpponentHeadshot(PlayerModel player, Texture2D texture)
	{
		opponentPanel.avatarTexture.material = null;
		opponentPanel.avatarTexture.mainTexture = texture;
		opponentPanel.avatarTexture.uvRect = DynamicTextureCombiner.UNIT_UVRECT;
		
		// The opponent's headshot is also copied into the results panel so it is already set when
		// results open.
		resultsPanel.opponentAvatar.material = null;
		resultsPanel.opponentAvatar.mainTexture = texture;
		resultsPanel.opponentAvatar.uvRect = DynamicTextureCombiner.UNIT_UVRECT;
	}
	
	private void OnBattleResults(BattleResultsModel results)
	{
		mBattleResults = results;
		
		// Skip appears only once results exist, since ShowBattleResults reads mBattleResults.
		NGUITools.SetActive(skipButton, true);
		StartCoroutine(PlayBattleAnimation());
	}
	
	public void OnUpdateBattleItem()
	{
		InventoryTacticalItemModel battleItem = PlayerManager.Instance.CurrentBattle.BattleItem;
		// The previous item icon is released by texture name before the new item's image is loaded
		// into the same widget.
		if(playerPanel.itemIcon.mainTexture != null)
		{
			ResourceManager.Instance.UnloadFile(playerPanel.itemIcon.mainTexture.name);
		}
		ResourceManager.Instance.LoadFile(battleItem.Item.Image, "Textures/Market/Placeholder/itm_placeholder", "Textures/Market", this.OnLoadBattleItem, playerPanel.itemIcon);
		playerPanel.ShowItem(true);
	}
	
	private void OnLoadBattleItem(Texture2D responce, System.Object storedData, bool final)
	{
		if(responce != null)
		{
			UITexture txtr = (UITexture)storedData;
			txtr.material = null;
			txtr.mainTexture = responce;
			txtr.MakePixelPerfect();
		}
	}
	
	private void OnSpyButtonClick(GameObject sender)
	{
		opponentPanel.ShowSpyInfo(true);
	}
	
	private void OnStartClick(GameObject sender)
	{
		// Results come back through the OnBattleResults handler attached in Start.
		PlayerManager.Instance.GetBattleResults(PlayerManager.Instance.CurrentBattle.Opponent);
	}
	
	private void OnCancelClick(GameObject sender)
	{
		StartCoroutine(DelayedLoadLevel());
	}
	
	private void OnFinishClick(GameObject sender)
	{
		StartCoroutine(DelayedLoadLevel());
	}
	
	private void PreDismiss()
	{
		StartCoroutine(DelayedLoadLevel());
	}
	
	private void OnMarketClick(GameObject sender)
	{
		// Records the market as the transition panel before MainScene loads.
		PlayerManager.Instance.SetTransitionPanel("market");		
		StartCoroutine(DelayedLoadLevel());
	}
	
	private void OnSkipClick(GameObject sender)
	{
		// Hides skip and sets the flag, so the running animation stops at its next check instead
		// of calling ShowBattleResults again.
		NGUITools.SetActive(skipButton, false);
		mSkipBattleAnimation = true;
		
		ShowBattleResults();
	}
	
	private void OnDestroy()
	{
		// Releases both images for each side and removes every handler attached in Start and
		// SetBattleInfo.
		PlayerManager.Instance.CurrentPlayer.ReleaseAvatarFull();
		PlayerManager.Instance.CurrentPlayer.OnUpdateAvatarFull -= UpdatePlayerAvatar;
		
		PlayerManager.Instance.CurrentPlayer.ReleaseAvatarHeadshot();
		PlayerManager.Instance.CurrentPlayer.OnUpdateAvatarHeadshot -= UpdatePlayerHeadshot;
		
		PlayerManager.Instance.CurrentBattle.Opponent.ReleaseAvatarFull();
		PlayerManager.Instance.CurrentBattle.Opponent.OnUpdateAvatarFull -= UpdateOpponentAvatar;
		
		PlayerManager.Instance.CurrentBattle.Opponent.ReleaseAvatarHeadshot();
		PlayerManager.Instance.CurrentBattle.Opponent.OnUpdateAvatarHeadshot -= UpdateOpponentHeadshot;
		
		PlayerManager.Instance.OnBattleResults -= OnBattleResults;
		
		PlayerManager.Instance.OnGetFriends -= OnGetFriends;
		
		// A rank image is unloaded only if a title with a non-empty image was set in
		// SetBattleInfo.
		if(mPlayerTitle != null)
		{
			if(mPlayerTitle.RankImage != string.Empty)
			{
				ResourceManager.Instance.UnloadFile(mPlayerTitle.RankImage);
				mPlayerTitle = null;
			}
		}
		
		if(mOpponentTitle != null)
		{
			if(mOpponentTitle.RankImage != string.Empty)
			{
				ResourceManager.Instance.UnloadFile(mOpponentTitle.RankImage);
				mOpponentTitle = null;
			}
		}
		
		if(playerPanel.itemIcon.mainTexture != null)
		{
			ResourceManager.Instance.UnloadFile(playerPanel.itemIcon.mainTexture.name);
		}
	}
	
	private IEnumerator PlayBattleAnimation()
	{
		// A true roll hits the opponent and a false roll hits the player, with rolls spaced 0.25 s
		// apart. For example, 8 rolls take 2 s before the final 1 s pause.
		for(int i=0; i<mBattleResults.Rolls.size; i++)
		{
			if(mBattleResults.Rolls[i] == true)
			{
				StartCoroutine(ShowRandomDamageOnOpponent());
			}
			else
			{
				StartCoroutine(ShowRandomDamageOnPlayer());
			}
			
			yield return new WaitForSeconds(0.25f);
			// Checked after every wait, because OnSkipClick may already have shown the results.
			if(mSkipBattleAnimation)
			{
				yield break;
			}
		}
		
		yield return new WaitForSeconds(1.0f);
		if(mSkipBattleAnimation)
		{
			yield break;
		}
		ShowBattleResults();
	}
	
	private void ShowBattleResults()
	{
		resultsPanel.SetVictory(mBattleResults.PlayerWon);
		
		// Health always shows as a loss. Aethyr and cash are prefixed with a plus on a win and a
		// minus on a loss, with the values printed as given.
		resultsPanel.resultsSkill.text = "+ " + mBattleResults.XpGained + " Skill";
		resultsPanel.resultsHealth.text = "-" + mBattleResults.HealthLoss.ToString();
		if(mBattleResults.PlayerWon)
		{
			resultsPanel.resultsAethyr.text = "+ " + mBattleResults.AethyrChange;
			resultsPanel.resultsCash.text = "+ " + mBattleResults.CashChange.ToString();
		}
		else
		{
			resultsPanel.resultsAethyr.text = "- " + mBattleResults.AethyrChange;
			resultsPanel.resultsCash.text = "- " + mBattleResults.CashChange.ToString();
		}
		
		resultsPanel.opponentName.text = PlayerManager.Instance.CurrentBattle.Opponent.Name;
		
		NavigationPanel.Navigate(resultsPanel.GetComponent<UIPanel>(), NavigationButton.NavigationType.ShowPanelOnTop, true);
		
		PlayerModel player = PlayerManager.Instance.CurrentPlayer;
		SkillGrowlModel skillGrowl = new SkillGrowlModel();
		skillGrowl.type = GrowlModel.GrowlType.Skill;
		skillGrowl.Title = "Battle Skill";
		skillGrowl.Text = "Skill +";
		skillGrowl.Increase = mBattleResults.XpGained;
		
		// Uses the duel skill after this battle's XP is counted. Progress is the XP above the
		// current level's threshold, out of the gap to the next threshold.
		int currentLevel = player.Skills["duel"].Level;
		skillGrowl.Level = currentLevel;
		// check level progress
		int currentXP = player.Skills["duel"].XP;
		// The table is indexed by level, so the entry for currentLevel + 1 must exist.
		int nextLevelXP = GameDataManager.Instance.SkillLevellingDict["duel"][currentLevel + 1].XPRequired;
		int currentLevelXP = GameDataManager.Instance.SkillLevellingDict["duel"][currentLevel].XPRequired;
		// For example, thresholds of 100 at level 3 and 250 at level 4 with 180 XP give progress
		// 80 of 150.
		skillGrowl.Progress = currentXP - currentLevelXP;
		skillGrowl.ProgressMax = nextLevelXP - currentLevelXP;
		
		// but before this battle
		int prevXP = currentXP - mBattleResults.XpGained;
		// Removing the XP just gained shows whether the player was one level lower before; at most
		// one level drop is considered. For example, 180 XP with 120 gained leaves 60, below the
		// level-3 threshold of 100, so PrevLevel is 2 and LevelUp is set.
		int prevLevel = (prevXP < (GameDataManager.Instance.SkillLevellingDict["duel"][currentLevel].XPRequired)) ? (currentLevel - 1) : currentLevel;
		skillGrowl.PrevLevel = prevLevel;
		// if there was a level up
		if(prevXP < GameDataManager.Instance.SkillLevellingDict["duel"][currentLevel].XPRequired)
		{
			skillGrowl.LevelUp = true;
		}
		// check level progress
		int prevNextLevelXP = GameDataManager.Instance.SkillLevellingDict["duel"][prevLevel + 1].XPRequired;
		int prevCurrentLevelXP = GameDataManager.Instance.SkillLevellingDict["duel"][prevLevel].XPRequired;
		skillGrowl.PrevProgress = prevXP - prevCurrentLevelXP;
		skillGrowl.PrevProgressMax = prevNextLevelXP - prevCurrentLevelXP;
		
		PlayerManager.Instance.GrowlQueue.Add(skillGrowl);
	}
	
	private IEnumerator ShowRandomDamageOnPlayer()
	{
		// Random.Range with int bounds excludes the upper bound, so any prefab index can be
		// picked.
		int randomIndex = Random.Range(0, damageEffectPrefabs.Length);
		NGUITools.AddChild(playerRoot, damageEffectPrefabs[randomIndex]);
		
		// The counter stays raised for the 0.25 s a hit lasts, so Update shakes that side
		// meanwhile.
		mPlayerShakeCount++;
		
		yield return new WaitForSeconds(0.25f);
		
		mPlayerShakeCount--;
	}
	
	private IEnumerator ShowRandomDamageOnOpponent()
	{
		int randomIndex = Random.Range(0, damageEffectPrefabs.Length);
		NGUITools.AddChild(opponentRoot, damageEffectPrefabs[randomIndex]);
		
		mOpponentShakeCount++;
		
		yield return new WaitForSeconds(0.25f);
		
		mOpponentShakeCount--;
	}
	
	private IEnumerator DelayedLoadLevel()
	{
		// The loading overlay covers the one-second wait before MainScene loads.
		LoadingOverlay.Show();
		yield return new WaitForSeconds(1.0f);
		SceneManager.Instance.LoadLevel("MainScene");
	}
	
	private void OnGetFriends(BetterList<PlayerModel> friends, int count)
	{
		// Only the total count is shown; the friend list itself is not read.
		playerPanel.playerFriends.text = "Friends: " + count;
	}
}
