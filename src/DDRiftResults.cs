/*
 * Shows the outcome of a rift round. DDRiftGameRoot.ShowResults fills the public fields and
 * navigates here, PreNavigate turns them into labels and a rift skill growl, and OnNavigate starts
 * AnimateChain, which counts four numbers up one after another. SetRewards adds reward icons to a
 * scrolling grid, and OnDestroy releases their packed textures. OnExit, PreDismiss and the market
 * button all run Exit on the game root; Exit shows a loading overlay and loads the main scene a
 * second later.
 */
using UnityEngine;
using System.Collections;

public class DDRiftResults : MonoBehaviour {
	[SerializeField]
	UILabel title;
	public UILabel consumed;
	public UILabel total;
	public UILabel playerBonus;
	public UILabel factionBonus;
	public UILabel riftingSkill;
	public UILabel maxAethyr;
	public GameObject leftArrow;
	public GameObject rightArrow;
	
	[SerializeField]
	GameObject MaxOverlay;
	
	public GameObject marketButton;

	private BetterList<GameObject> mGridChildren = new BetterList<GameObject>();
	public int _bonuses;
	public int _factionBonuses;
	public float _aethyrGathered;
	public int _maxAethyr;
	public int _aethyrTotal;

	public int _riftingSkill;

	[SerializeField]
	GameObject RewardPrefab;
	[SerializeField]
	UIPanel ScrollPanel;
	[SerializeField]
	UIGrid ScrollGrid;

	public BetterList<RiftRewardModel> _rewardsList = new BetterList<RiftRewardModel>();

	public DDRiftGameRoot riftRoot;

	int collectedBonus;
	int skillBonus;
	int totalBonus;
	int skillXP;

	void Start()
	{
		NGUITools.SetActive(leftArrow, false);
		NGUITools.SetActive(rightArrow, false);
	}

	void Update()
	{
		// Checked every frame, so the market button stays hidden for as long as a tutorial runs.
		if( SingletonMonoBehaviour<TutorialManager>.Instance.InTutorial )
			NGUITools.SetActive(marketButton, false);
	}

	public void SetRewards( BetterList<string> rewards ) {
		// The scroll arrows appear only when there are more than two rewards.
		if( rewards.size > 2) {
			NGUITools.SetActive(leftArrow, true);
			NGUITools.SetActive(rightArrow, true);
		}

		foreach( string key in rewards ) {
			GameObject currReward = NGUITools.AddChild( ScrollGrid.gameObject, RewardPrefab );
			mGridChildren.Add( currReward );

			UITexture texture = currReward.GetComponentInChildren<UITexture>();
			ItemModel item = SingletonMonoBehaviour<GameDataManager>.Instance.ItemDict[key];
			// The textures go into the RiftTextures group, which OnDestroy removes.
			SingletonMonoBehaviour<DynamicTexturePacker>.Instance.AddTexture(texture, item.Image, "RiftTextures");
			texture.transform.localScale = new Vector3(80,80,1);
		}

		ScrollGrid.Reposition();
		ScrollPanel.GetComponent<UIDraggablePanel>().ResetPosition();
	}

	void PreNavigate()
	{
		// calculate max aethyr percentage
		int maxPct = (int)(100*_aethyrGathered/_maxAethyr);
		
		maxAethyr.text = maxPct.ToString() + "%";
		
		// adjust title
		if (maxPct >= 100)
		{
			maxAethyr.text += " Perfect!";
			title.text = "Perfect!";
		}
		else if (maxPct >= 50)
			maxAethyr.text += " Great Work!";
		else
		{
			maxAethyr.text += " Rift not closed!";
			title.text = "Rift Results";
		}
		
		// These copies are what AnimateChain displays, so this method must run before OnNavigate.
		collectedBonus = (int)_aethyrGathered;
		skillBonus = _bonuses;
		totalBonus = _aethyrTotal;
		skillXP = _riftingSkill;

		// check rewards
		if (_rewardsList.size > 2)
		{
			NGUITools.SetActive(leftArrow, true);
			NGUITools.SetActive(rightArrow, true);
		}

		// Grow rifting skill
		PlayerModel player = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer;

		SkillGrowlModel skillGrowl = new SkillGrowlModel();
		skillGrowl.type = GrowlModel.GrowlType.Skill;
		skillGrowl.Title = "Rift Skill";
		skillGrowl.Text = "Skill +";
		skillGrowl.Increase = _riftingSkill;
		int level = player.Skills["rift"].Level;
		skillGrowl.Level = level;
		int xp = player.Skills["rift"].XP;
		// Progress is measured within the current level. With thresholds of 120 for this level and
		// 200 for the next, and 150 xp, the growl shows 30 of 80.
		int xpRequired = SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict["rift"][level + 1].XPRequired;
		int xpMin = SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict["rift"][level].XPRequired;
		skillGrowl.Progress = xp - xpMin;
		skillGrowl.ProgressMax = xpRequired - xpMin;

		int xpPrev = xp - _riftingSkill;
		// Looks back only to this level's threshold. If 150 xp minus 60 gained gives 90, which is
		// below 120, the previous level is level - 1 and LevelUp is set.
		int levelOld = xpPrev < SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict["rift"][level].XPRequired ? level -1 : level;
		skillGrowl.PrevLevel = levelOld;

		if (xpPrev < SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict["rift"][level].XPRequired)
		{
			skillGrowl.LevelUp = true;
		}

		int xpRequiredPrev = SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict["rift"][levelOld + 1].XPRequired;
		int xpMinPrev = SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict["rift"][levelOld].XPRequired;
		skillGrowl.PrevProgress = xpPrev - xpMinPrev;
		skillGrowl.PrevProgressMax = xpRequiredPrev - xpMinPrev;

		SingletonMonoBehaviour<PlayerManager>.Instance.GrowlQueue.Add(skillGrowl);
	}
	
	void OnExit()
	{
		// The coroutine runs on the game root rather than on this panel, so hiding the panel does
		// not stop it.
		riftRoot.StartCoroutine(Exit());
	}

	void PreDismiss()
	{
		riftRoot.StartCoroutine(Exit());
	}

	IEnumerator Exit()
	{
		LoadingOverlay.Show();
		yield return new WaitForSeconds(1f);
		SingletonMonoBehaviour<SceneManager>.Instance.LoadLevel("MainScene", true, 1f);
	}

	void OnMarketClick(GameObject sender)
	{
		SingletonMonoBehaviour<PlayerManager>.Instance.SetTransitionPanel("market");
		riftRoot.StartCoroutine(Exit());
	}
	
	void OnDestroy()
	{
		// Releases the reward textures packed in SetRewards.
		SingletonMonoBehaviour<DynamicTexturePacker>.Instance.RemoveGroup("RiftTextures", false);
	}

	void OnNavigate() {
		StartCoroutine(AnimateChain());
	}

	IEnumerator AnimateChain() {
		consumed.GetComponent<UIScoreTumbler>().Tumble(collectedBonus, 1);

		yield return StartCoroutine(CustomDelay(1.25f));

		playerBonus.GetComponent<UIScoreTumbler>().Tumble(skillBonus, 1);

		yield return StartCoroutine(CustomDelay(1.25f));

		total.GetComponent<UIScoreTumbler>().Tumble(totalBonus, 1);

		yield return StartCoroutine(CustomDelay(1.25f));

		riftingSkill.GetComponent<UIScoreTumbler>().Tumble(skillXP, 0.75f);

		yield return StartCoroutine(CustomDelay(1.0f));
	}

	bool mSkipAnimations;
	/// <summary>
	/// Waits for the given number of seconds, counted in frame time, or ends at the next frame once
	/// SkipAnimations has been called.
	/// </summary>
	IEnumerator CustomDelay(float delay) {
		float timer = 0f;
		while (timer < delay && !mSkipAnimations) {
			timer += Time.deltaTime;
			yield return null;
		}
	}

	void SkipAnimations() {
		// Shortens every later delay in AnimateChain, and tells the tumblers under this panel to
		// finish.
		mSkipAnimations = true;
		this.BroadcastMessage( "SkipAnimationBroadcast", SendMessageOptions.DontRequireReceiver);
	}
}
