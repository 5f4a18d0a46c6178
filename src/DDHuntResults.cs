/*
 * Results screen after a hunt. Setup reads cash and item rewards (item images load asynchronously
 * into a reward grid), keeps XP and skill totals, and queues a hunt-skill growl and a life-XP bar
 * animation by working back from the player's current level and XP. OnNavigate plays a chain that
 * pulses one thumbnail per kill and then tumbles the totals; SkipAnimations sets a flag that ends
 * every pending delay. Okay and market clicks show a loading overlay and load MainScene after a
 * second, and OnDestroy unloads the thumbnail and reward textures.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DDHuntResults : MonoBehaviour 
{
	public UILabel _titleLabel;
	public UILabel _subtitleLabel;
	public UILabel _cashScoreLabel;
	public UILabel _xpScoreLabel;
	public UILabel _huntSkillLabel;
	public UILabel _monstersCountLabel;
	
	public GameObject marketButton;
	public UIPanel HuntItemRewardScroll;
	public GameObject HuntItemRewardGrid;
	public GameObject HuntItemRewardPrefab;	
	/// <summary>
	/// Filled by AddHuntItemReward so OnDestroy can unload each reward image it loaded.
	/// </summary>
	private BetterList<UITexture> itemRewardTextures = new BetterList<UITexture>();
	
	public UITexture[] monsterThumbs;
	
	public DDHuntGame huntRoot;
	
	private int mMonsterKills;
	
	private int cashReward;
	private int xpReward;
	private int skillReward;
	
	private bool mSkipAnimations = false;
	
	/// <summary>
	/// Write-only; AnimateChain and SkipAnimations index monsterThumbs up to this count, so it must
	/// be set first and must not exceed the array length.
	/// </summary>
	public int MonsterKills{set{ mMonsterKills = value;}}
	
	public void Setup(HuntResultModel huntResult)
	{
		foreach(RewardModel reward in huntResult.Rewards)
		{
			switch(reward.Type){
			case RewardModel.RewardType.Cash:
				// Assigned rather than summed, so with several cash rewards the last one is what
				// is shown.
				cashReward = reward.Cash;
				break;
				
			case RewardModel.RewardType.Item:
				ItemModel item = reward.Item;
				if(item != null)
				{
					ResourceManager.Instance.LoadFile(item.Image, 
						String.Empty, 
						"Textures/Market", 
						AddHuntItemReward, null, false);	
				}
				break;
			default:
				break;
			
			}
		}
		
		xpReward = huntResult.PlayerExp;
		skillReward = huntResult.SkillXP;
		
		PlayerModel currentPlayer = PlayerManager.Instance.CurrentPlayer;
		
		//set the values for growl animation at the MainMenu's side
		SkillGrowlModel huntSkillGrowl = new SkillGrowlModel();
		huntSkillGrowl.type = GrowlModel.GrowlType.Skill;
		huntSkillGrowl.Title = "Hunt Skill";
		huntSkillGrowl.Text = "Skill +";
		huntSkillGrowl.Increase = huntResult.SkillXP;
		// The player's stored level and XP already include this hunt, so earlier values are
		// derived by subtraction. XPRequired acts as the cumulative threshold of a level. Example:
		// thresholds 40, 100, 200 for levels 2, 3, 4, level 3, XP 150, SkillXP 80 give Progress 50
		// of 100; start XP 70 < 100, so PrevLevel 2, LevelUp, PrevProgress 30 of 60. The start
		// level is never more than one below the end level.
		int endLevel = currentPlayer.Skills["hunt"].Level;
		huntSkillGrowl.Level = endLevel;
		int endProgress = currentPlayer.Skills["hunt"].XP;
		// The levelling table must have an entry for endLevel + 1, or this lookup fails at the top
		// level.
		int progressNextMax = GameDataManager.Instance.SkillLevellingDict["hunt"][endLevel + 1].XPRequired;
		int progressMax = GameDataManager.Instance.SkillLevellingDict["hunt"][endLevel].XPRequired;
		huntSkillGrowl.Progress = endProgress - progressMax;
		huntSkillGrowl.ProgressMax = progressNextMax - progressMax;
		
		int startProgress = endProgress - (huntResult.SkillXP);
		int startLevel = startProgress < GameDataManager.Instance.SkillLevellingDict["hunt"][endLevel].XPRequired ? endLevel - 1 : endLevel;
		huntSkillGrowl.PrevLevel = startLevel;
		if(startProgress < GameDataManager.Instance.SkillLevellingDict["hunt"][endLevel].XPRequired)
			huntSkillGrowl.LevelUp = true;
		
		
		int prevProgressNextMax = GameDataManager.Instance.SkillLevellingDict["hunt"][startLevel + 1].XPRequired;
		int prevProgressMax = GameDataManager.Instance.SkillLevellingDict["hunt"][startLevel].XPRequired;
		huntSkillGrowl.PrevProgress = startProgress - prevProgressMax;
		huntSkillGrowl.PrevProgressMax = prevProgressNextMax - prevProgressMax;
		
		PlayerManager.Instance.GrowlQueue.Add(huntSkillGrowl);
		
		BarAnimationModel lifeBarAnimation = new BarAnimationModel();
		endLevel = currentPlayer.Skills["life"].Level;
		lifeBarAnimation.EndLevel = endLevel;
		
		endProgress = currentPlayer.Skills["life"].XP;
		progressNextMax = GameDataManager.Instance.SkillLevellingDict["life"][endLevel + 1].XPRequired;
		progressMax = GameDataManager.Instance.SkillLevellingDict["life"][endLevel].XPRequired;
		// Fraction of the current level, e.g. thresholds 500 and 800 with XP 650 give (650 - 500)
		// / 300 = 0.5.
		lifeBarAnimation.EndPercentage = (endProgress - progressMax)/(float)(progressNextMax - progressMax);
		// Total life XP before the hunt, the same value as startProgress below.
		lifeBarAnimation.PrevExp = endProgress - huntResult.PlayerExp;
		
		startProgress = endProgress - (huntResult.PlayerExp);
		startLevel = startProgress < GameDataManager.Instance.SkillLevellingDict["life"][endLevel].XPRequired ? endLevel - 1 : endLevel;
		lifeBarAnimation.StartLevel = startLevel;
		if(startProgress < GameDataManager.Instance.SkillLevellingDict["life"][endLevel].XPRequired)
			lifeBarAnimation.LevelUp = true;
		
		prevProgressNextMax = GameDataManager.Instance.SkillLevellingDict["life"][startLevel + 1].XPRequired;
		prevProgressMax = GameDataManager.Instance.SkillLevellingDict["life"][startLevel].XPRequired;
		lifeBarAnimation.StartPercentage = (startProgress - prevProgressMax)/(float)(prevProgressNextMax - prevProgressMax);
		lifeBarAnimation.PrevMaxExp = prevProgressNextMax - prevProgressMax;
		
		PlayerManager.Instance.BarAnimationQueue.Add(lifeBarAnimation);
	}
	
	void Update()
	{
		// Rechecked every frame, so the market button stays hidden for as long as a tutorial is
		// active.
		if(TutorialManager.Instance.InTutorial)
		{
			NGUITools.SetActive(marketButton, false);
		}
	}
	
	void PreDismiss()
	{
		// Asks the hunt root, by SendMessage, to run ExitScene with this panel's GameObject.
		huntRoot.SendMessage("ExitScene", this.gameObject);
	}
	
	void OnOkayClick(GameObject sender)
	{
		StartCoroutine(DelayedLoadLevel());
	}
	
	void OnMarketClick(GameObject sender)
	{
		PlayerManager.Instance.SetTransitionPanel("market");
		
		// Records "market" as the transition panel before running the same delayed load as the
		// okay button.
		StartCoroutine(DelayedLoadLevel());
	}
	
	IEnumerator DelayedLoadLevel()
	{
		LoadingOverlay.Show();
		yield return new WaitForSeconds(1.0f);
		
		// The overlay is shown first and held for one second before MainScene begins loading.
		SceneManager.Instance.LoadLevel("MainScene", true, 1.0f);
	}
	
	/// <summary>
	/// i must be a valid index into monsterThumbs; the thumbnail widget travels as storedData to
	/// OnLoadThumbTextures.
	/// </summary>
	public void AddThumbnail(int i, string textureName)
	{
		ResourceManager.Instance.LoadFile(textureName, 
			"Textures/MonsterThumbs/Placeholder/mon_placeholder_thumb",
			"Textures/MonsterThumbs", 
			OnLoadThumbTextures, monsterThumbs[i], false);
	}
	
	void OnLoadThumbTextures(Texture2D response, object storedData, bool final)
	{
		// Only a final, non-null response is applied; earlier callback calls are ignored.
		if (response == null || !final)
			return;
		
		UITexture monsterTexture = (UITexture)storedData;
		
		{
			monsterTexture.material = null;
			monsterTexture.mainTexture = response;
			
			Debug.Log ("DDHuntResults::AddThumbnail - " + monsterTexture.name);
		}
	}
	
	void OnDestroy()
	{
		foreach(UITexture texture in monsterThumbs)
		{
			if(texture.mainTexture != null)
			{
				Debug.Log ("DDHuntResults::Unload Thumbnail " + texture.mainTexture.name);							
				// The callback used for loading is passed again when unloading, as for the reward
				// images below.
				ResourceManager.Instance.UnloadFile(texture.mainTexture.name, true, OnLoadThumbTextures);
			}
		}
		
		foreach(UITexture texture in itemRewardTextures)
		{
			if(texture.mainTexture != null)
			{
				Debug.Log ("DDHuntResults::Unload Thumbnail " + texture.mainTexture.name);							
				ResourceManager.Instance.UnloadFile(texture.mainTexture.name, true, AddHuntItemReward);
			}
		}
	}
	
	private void AddHuntItemReward(Texture2D response, object storedData, bool final)
	{
		// Each final, non-null item image adds a new child to the reward grid and repositions the
		// grid straight away.
		if (final)
		{
            if (response == null)
			   return;
				
            GameObject huntItemRewardObj = NGUITools.AddChild(HuntItemRewardGrid, HuntItemRewardPrefab);
            UIGrid huntItemGrid = HuntItemRewardGrid.GetComponent<UIGrid>();
            huntItemGrid.Reposition();

            if (huntItemRewardObj != null)
            {
                UITexture itemTexture = huntItemRewardObj.GetComponent<UITexture>();
				itemTexture.MakePixelPerfect();
				// A fixed 100×100 scale replaces whatever size MakePixelPerfect set.
				itemTexture.transform.localScale = new Vector3(100, 100, 1);
				
                if (itemTexture != null)
                {
                    itemTexture.material = null;
				    itemTexture.mainTexture = response;
				
				    itemRewardTextures.Add(itemTexture);
                }
            }
		}
	}
	
	#region animation chain
	private void OnNavigate()
	{
		StartCoroutine(AnimateChain());
	}
	
	/// <summary>
	/// Waits 0.5 s, then for each kill pulses its thumbnail, updates the count and waits twice that
	/// thumbnail's TweenScale duration. Three kills with 0.25 s tweens take 1.5 s. Cash, XP and
	/// skill then tumble over 0.75, 0.75 and 0.5 s.
	/// </summary>
	private IEnumerator AnimateChain()
	{
		yield return StartCoroutine(CustomDelay(0.5f));
		
		for(int i = 0; i < mMonsterKills; i++)
		{	
			UITexture tex = monsterThumbs[i];
			
			// After a skip the loop still runs to the end, but pulses and count updates stop and
			// every delay ends at once.
			if(!mSkipAnimations)
			{
				tex.GetComponent<UIPulser>().Pulse();
				_monstersCountLabel.text = (i + 1).ToString();
			}
			
			yield return StartCoroutine(CustomDelay(tex.GetComponent<TweenScale>().duration * 2));
		}

		_cashScoreLabel.GetComponent<UIScoreTumbler>().Tumble(cashReward, 0.75f);
		yield return StartCoroutine(CustomDelay(0.75f));
		
		_xpScoreLabel.GetComponent<UIScoreTumbler>().Tumble(xpReward, 0.75f);
		yield return StartCoroutine(CustomDelay(0.75f));
		
		_huntSkillLabel.GetComponent<UIScoreTumbler>().Tumble(skillReward, 0.50f);
		yield return StartCoroutine(CustomDelay(0.5f));
	}
	
	/// <summary>
	/// Counts frame time instead of using WaitForSeconds so mSkipAnimations, checked once per
	/// frame, can end the wait early.
	/// </summary>
	private IEnumerator CustomDelay(float delay)
	{
		float timer = 0.0f;
		
		while(timer < delay)
		{
			if(mSkipAnimations)
				break;
			
			timer += Time.deltaTime;
			yield return null;
		}
	}
	
	/// <summary>
	/// Stops each thumbnail's scale tween and snaps it to pixel-perfect size, and sets the count to
	/// the final total. It then raises the flag that ends pending delays and broadcasts
	/// SkipAnimationBroadcast to this object and its children, with no receiver required.
	/// </summary>
	private void SkipAnimations()
	{
		for(int i = 0; i < mMonsterKills; i++)
		{	
			UITexture tex = monsterThumbs[i];
			
			tex.GetComponent<TweenScale>().enabled = false;
			tex.MakePixelPerfect();
			
			_monstersCountLabel.text = mMonsterKills.ToString();
		}
		
		mSkipAnimations = true;
		
		BroadcastMessage("SkipAnimationBroadcast", SendMessageOptions.DontRequireReceiver);
	}
	#endregion
}
