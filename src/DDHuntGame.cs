/*
 * Runs a turn-based hunt in which the player fights a queue of monsters. Start builds the monsters
 * (sorted by level), the helpers, the buff icons and the weapon weights from the current player
 * and hunt. It then starts GameLoop, which alternates a player turn and a monster turn until no
 * monsters remain, health reaches zero or the game is marked over. The turns wait on bool flags
 * that event handlers clear: weapon taps, the end of the damage effect, and each monster's
 * OnAttackHit and OnAttackFinished. A helper with charges takes a monster's hit in the player's
 * place and strikes back at the start of the next player turn. EndGame reports kills, weapons and
 * inventory through PlayerManager.FinishHunt, and its OnFinishHunt event brings up the results
 * panel.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Controller and data for the Hunt Game.
/// </summary>
public class DDHuntGame : MonoBehaviour
{
    /// <summary>
    /// Looks up the player's potion stack in Start; that lookup can yield null, so each quantity
    /// read goes through HealthPackQuantity or a null check.
    /// </summary>
    private const string HEALTH_PACK_ID = "healing_potion";

    /// <summary>
    /// Set by SetupHuntGame; its bonus lists are read both when the buff icons are built and again
    /// on every damage calculation, so the icons match the bonuses that are applied.
    /// </summary>
    private HuntModel mHunt;
    public UIPanel resultsPanel;
    [SerializeField]
    private UIPanel failedPanel;

    [SerializeField]
    private GameObject MaxOverlay;
    /// <summary>
    /// Two frames after Start, its fullSize is taken from playerHPBG's scale; SetPlayerHealth then
    /// writes health divided by HealthMax into it.
    /// </summary>
    public UISlider playerHealthBar;
    [SerializeField]
    private Transform playerHPBG;

    [SerializeField]
    private GameObject playerHPForeground;

    public DDHuntMonsterHealthBar monsterHealthBar;

    public TweenColor healthFlash;
    public UILabel healthPackLabel;
    public DDHuntWeaponButton[] weaponButtons;
    public GameObject[] monsterPositions;
    public TweenPosition backgroundShakeTween;

    /// <summary>
    /// Live monsters in ascending level order; index 0 is the one the player strikes, the one that
    /// attacks and the one shown on the health bar, and killed monsters move to mDeadMonsters.
    /// </summary>
    public BetterList<DDHuntMonster> monsters;

    public GameObject overlay;
    public GameObject hurtOverlay;
    public GameObject attackHelp;
    public UIFont criticalFont;

    public BetterList<DDHuntHelper> helpers;
    /// <summary>
    /// Lets headshot callbacks find the helper for a player and lets ClearHelpers unsubscribe every
    /// player; Dictionary.Add throws if the same player appears twice in the hunt's tanks.
    /// </summary>
    private Dictionary<PlayerModel, DDHuntHelper> mPlayerToHelperDict;

    public UIGrid huntHelpers;

    /// <summary>
    /// Helper that took the last monster hit; DamagePlayer sets it and the next PlayerAttack uses
    /// it for one strike.
    /// </summary>
    private DDHuntHelper mCurrentHelper;

    // Timing stuff
	public float pacingTime = 1.0f;
	/// <summary>
	/// Seconds the player has to tap a weapon once the buttons are dealt; it is checked against
	/// DateTime.Now, so it counts wall-clock time rather than Unity's scaled time.
	/// </summary>
	public float playerAttackTime = 1.0f;

    // State stuff
    private bool mWaitingForPlayerAttack;
    /// <summary>
    /// Set when a weapon is tapped and cleared when AnimatePlayerAttack destroys its effect;
    /// PlayerAttack waits on it, so the monster turn cannot begin mid-animation.
    /// </summary>
    private bool mWaitingForPlayerDamage;
    /// <summary>
    /// Set by MonsterAttack and cleared by MonsterAttackFinished when the front monster raises
    /// OnAttackFinished.
    /// </summary>
    private bool mWaitingForMonsterAttack;

    // Weapons stuff
    private InventoryWeaponModel mLastUsedWeapon;
    /// <summary>
    /// Every owned weapon, in dictionary enumeration order; mWeaponChance holds the selection
    /// weight at the same index.
    /// </summary>
    private BetterList<InventoryWeaponModel> mWeapons;
    /// <summary>
    /// Weapons dealt onto a button at least once during the hunt, each added once.
    /// </summary>
    private BetterList<InventoryWeaponModel> mUsedWeapons;
    private BetterList<DDHuntMonster> mDeadMonsters;
    /// <summary>
    /// Selection weight per weapon: its item level, plus mBestWeaponBonus on whichever weapon is
    /// currently strongest; after the first UpdateWeaponChance these weights sum to
    /// mWeaponLevelTotal.
    /// </summary>
    private BetterList<int> mWeaponChance;
    private int mWeaponLevelTotal;
    /// <summary>
    /// Stays at -1 until UpdateWeaponChance first picks a best weapon, so no bonus is taken away on
    /// that first pick.
    /// </summary>
    private int mBestWeaponIndex = -1;
    /// <summary>
    /// Extra weight for the strongest weapon, equal to HUNT_BEST_WEAPON_CHANCE percent of the
    /// summed weapon levels, truncated to an int.
    /// </summary>
    private int mBestWeaponBonus;

    // Player stuff
    private int mCriticalChance;
    public int mPlayerHealth;
    /// <summary>
    /// Player's potion stack; null when the player owns none, and it is decremented in place when a
    /// potion is used.
    /// </summary>
    private InventoryConsumableItemModel mHealthPacks;
    public UIGrid buffGrid;
    public GameObject buffPrefab;

    public AudioClip maleHealthPotion;
    public AudioClip femaleHealthPotion;
    public AudioClip criticalSound;

    // Game over or not?
    private bool mGameOver;
    /// <summary>
    /// True only while a helper is taking the current monster hit; Shake and ShowHurtOverlay read
    /// it to skip the hit effects.
    /// </summary>
    private bool mHelperAttacked;

    // Critical hit?
    private bool mIsCriticalHit;

    //Effect Stuff
    public GameObject knifeDamageEffectPrefab;
    /// <summary>
    /// AnimatePlayerAttack picks one of these effect prefabs by the weapon's sound file name, and
    /// the pistol effect also serves any sound not listed.
    /// </summary>
    public GameObject pistolDamageEffectPrefab;
    public GameObject assaultRifleDamageEffectPrefab;
    public GameObject autoShotgunDamageEffectPrefab;
    public GameObject blasterDamageEffectPrefab;
    public GameObject crossbowDamageEffectPrefab;
    public GameObject electrobashDamageEffectPrefab;
    public GameObject hammerDamageEffectPrefab;
    public GameObject katanaDamageEffectPrefab;
    public GameObject katana2DamageEffectPrefab;
    public GameObject machinePistolDamageEffectPrefab;
    public GameObject smgDamageEffectPrefab;
    public GameObject oneShotDamageEffectPrefab;
    public GameObject revolverDamageEffectPrefab;
    public GameObject shotgunDamageEffectPrefab;
    public GameObject swingbashDamageEffectPrefab;
    public GameObject flameDamageEffectPrefab;
    public GameObject grenadeDamageEffectPrefab;

    /// <summary>
    /// The order matters: the lists must exist before SetupHuntGame adds monsters and helpers,
    /// monsters must exist before the health bar reads monsters[0], and GameLoop starts last.
    /// </summary>
    private void Start()
    {
        overlay.active = false;

        for (int i = 0; i < weaponButtons.Length; ++i)
        {
            // Taps are ignored by PlayerAttackTriggered unless a turn is waiting for one.
            weaponButtons[i].OnWeaponTap += this.PlayerAttackTriggered;
        }

        monsters = new BetterList<DDHuntMonster>();
        mDeadMonsters = new BetterList<DDHuntMonster>();
        mWeapons = new BetterList<InventoryWeaponModel>();
        mUsedWeapons = new BetterList<InventoryWeaponModel>();
        helpers = new BetterList<DDHuntHelper>();
        mPlayerToHelperDict = new Dictionary<PlayerModel, DDHuntHelper>();
        mWeaponChance = new BetterList<int>();

        // Load the weapons
        Dictionary<string, InventoryWeaponModel> weaponInventory = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.WeaponInventory;
        foreach (InventoryWeaponModel inventoryWeapon in weaponInventory.Values)
        {
            mWeapons.Add(inventoryWeapon);
        }
        for (int i = 0; i < mWeapons.size; ++i)
        {
            // Each weapon's initial weight is its item level; for example, levels 1, 3 and 6 give
            // weights 1, 3 and 6 and a total of 10.
            mWeaponChance.Add(mWeapons[i].Item.Level);
            mWeaponLevelTotal += mWeapons[i].Item.Level;
        }

        // Load the best weapon bonus
        mBestWeaponBonus = (int)((SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["HUNT_BEST_WEAPON_CHANCE"].IntValue / 100.0f) * mWeaponLevelTotal);
        // The total includes the bonus before UpdateWeaponChance assigns it to a weapon. For
        // example, a parameter of 50 on a total of 10 gives a bonus of 5, so rolls run from 0 to
        // 14.
        mWeaponLevelTotal += mBestWeaponBonus;

        // Load the critical chance
        mCriticalChance = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["HUNT_CRITICAL_ATTACK_CHANCE"].IntValue;

        // Load the player
        SetupHuntGame(SingletonMonoBehaviour<PlayerManager>.Instance.CurrentHunt);

        //Load the players health
        StartCoroutine(BuildPlayerHealthBar());

        // Set up the monster health end of it
        UpdateCurrentMonsterHealth();

        // Setup the health packs
        mHealthPacks = (InventoryConsumableItemModel)SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.GetInventoryItem(typeof(InventoryConsumableItemModel), HEALTH_PACK_ID);
        // mHealthPacks may be null here, and HealthPackQuantity then shows x0.
        UpdateHealthPacks();
        NGUITools.SetActive(healthFlash.gameObject, false);

        // Removed again in OnDestroy.
        SingletonMonoBehaviour<PlayerManager>.Instance.OnFinishHunt += this.ShowResults;
        
        // Start the game
        StartCoroutine(GameLoop());
    }

    /// <summary>
    /// Waits two end-of-frame yields before reading playerHPBG's scale. It then sizes the slider
    /// and the foreground to that scale and sets health, so mPlayerHealth holds its starting value
    /// only from that point; GameLoop first checks health after a pacingTime wait and a full player
    /// turn.
    /// </summary>
    IEnumerator BuildPlayerHealthBar()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        playerHealthBar.fullSize = new Vector2(playerHPBG.localScale.x, playerHPBG.localScale.y);
        playerHealthBar.sliderValue = 1.0f;

        ////foreground should match background scale
        playerHPForeground.transform.localScale = new Vector3(playerHPBG.localScale.x, playerHPForeground.transform.localScale.y, 1.0f);
        
        //sets the player health which updates the slider
        SetPlayerHealth(SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Health);
    }

    /// <summary>
    /// Detaches from the PlayerManager event and from every helper's headshot event, and releases
    /// the headshots.
    /// </summary>
    void OnDestroy()
    {
        SingletonMonoBehaviour<PlayerManager>.Instance.OnFinishHunt -= this.ShowResults;
        ClearHelpers();
    }

    /// <summary>
    /// Sorts the hunt's own monster list in place. List index i becomes the monster's slot in
    /// monsterPositions, so the hunt may hold no more monsters than there are slots.
    /// </summary>
    private void SetupHuntGame(HuntModel hunt) {
        mHunt = hunt;

        // Static field on DDHuntMonster, reset before any monster is created here.
        DDHuntMonster.monsterLoadDelay = 0.0f;

        // Sort the monsters by level
        hunt.Monsters.Sort(delegate(MonsterModel a, MonsterModel b) {
            // A negative result puts a first, so lower levels come first and the weakest monster
            // is fought first.
            return a.Level - b.Level;
        });

        // Setup each monster
        for (int i = 0; i < hunt.Monsters.size; ++i) {
            AddMonsterAtPosition(i, hunt.Monsters[i]);
        }

        // Load the helpers
        for (int i = 0; i < hunt.Tanks.size; ++i)
        {
            AddHelper(hunt.Tanks[i]);
        }

        // Load the buffs and stick them at the top
        // attack
        for (int i = 0; i < mHunt.AttackBonusFactors.size; ++i)
        {
            // For example, a factor bonus of 10 shows "+10% Damage", while a point bonus of 10
            // shows "+10 Damage".
            AddBuffObject("+" + mHunt.AttackBonusFactors[i].bonus.ToString() + "% Damage", "icon_damage");
        }

        for (int i = 0; i < mHunt.AttackBonusPoints.size; ++i)
        {
            AddBuffObject("+" + mHunt.AttackBonusPoints[i].bonus.ToString() + " Damage", "icon_damage");
        }

        // defense
        for (int i = 0; i < mHunt.DefenseBonusFactors.size; ++i)
        {
            AddBuffObject("+" + mHunt.DefenseBonusFactors[i].bonus.ToString() + "% Defense", "icon_defense");
        }

        for (int i = 0; i < mHunt.DefenseBonusPoints.size; ++i)
        {
            AddBuffObject("+" + mHunt.DefenseBonusPoints[i].bonus.ToString() + " Defense", "icon_defense");
        }

        // Lays out the buff children that were just added under the grid.
        buffGrid.Reposition();
    }

    /// <summary>
    /// Creates one buff icon under buffGrid and fills in the first label and the first sprite found
    /// in its children.
    /// </summary>
    private void AddBuffObject(string text, string spriteName)
    {
        GameObject go = NGUITools.AddChild(buffGrid.gameObject, buffPrefab);
        UILabel lab = go.GetComponentInChildren<UILabel>();
        lab.text = text;
        UISprite sp = go.GetComponentInChildren<UISprite>();
        sp.spriteName = spriteName;
    }

    /// <summary>
    /// DamagePlayer is subscribed before Shake and ShowHurtOverlay, so mHelperAttacked is already
    /// updated for a hit by the time those two read it.
    /// </summary>
    public void AddMonsterAtPosition(int position, MonsterModel model)
    {
        DDHuntMonster monster = DDHuntMonster.CreateMonster(position, model);
        monsters.Add(monster);
        monster.OnAttackHit += DamagePlayer;
        monster.OnAttackHit += Shake;
        monster.OnAttackHit += ShowHurtOverlay;
        monster.OnAttackFinished += HideHurtOverlay;

        // Listen for attack completion
        monster.OnAttackFinished += MonsterAttackFinished;

        // The monster is parented to its slot, which is the object MonsterAttack tweens toward the
        // center.
        monster.transform.parent = monsterPositions[position].transform;
        monster.transform.localPosition = Vector3.one;

        // Range with int arguments excludes its maximum, so this is a 0 or 1 coin flip that
        // mirrors the monster horizontally half the time.
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            monster.transform.localScale = new Vector3(-1, 1, 1);
            monster.isFlipped = true;
        }
        else
        {
            monster.transform.localScale = new Vector3(1, 1, 1);
            monster.isFlipped = false;
        }

        // Only the front monster is readied to attack; the ones behind only preload their frames.
        if (position == 0)
        {
            monster.ReadyForAttack();
        }
        else
        {
            monster.PreloadOtherFrames();
        }
    }

    /// <summary>
    /// Copies the tank's stats into a new helper UI entry; procCharges, taken from NumHits, is the
    /// number of monster hits this helper will take for the player.
    /// </summary>
    public void AddHelper(HuntTankModel tank)
    {
        DDHuntHelper helper = DDHuntHelper.CreateHelper(huntHelpers);
        helpers.Add(helper);

        helper.helperName.text = tank.Player.Name;
        helper.damage = tank.Damage;
        helper.procChance = tank.ProcChance;
        helper.procCharges = tank.NumHits;
        mPlayerToHelperDict.Add(tank.Player, helper);

        // The headshot comes back through this event, and UpdateAvatarTexture uses the player key
        // to find the matching helper image.
        tank.Player.OnUpdateAvatarHeadshot += UpdateAvatarTexture;
        tank.Player.GetAvatarHeadshot();
    }

    /// <summary>
    /// Swaps the helper image's material for the downloaded texture and shows the whole texture
    /// through the unit UV rect.
    /// </summary>
    private void UpdateAvatarTexture(PlayerModel player, Texture2D texture)
	{
        mPlayerToHelperDict[player].helperImage.material = null;
		mPlayerToHelperDict[player].helperImage.mainTexture = texture;
		mPlayerToHelperDict[player].helperImage.uvRect = DynamicTextureCombiner.UNIT_UVRECT;		
	}

    private void ClearHelpers()
    {
        foreach(PlayerModel player in mPlayerToHelperDict.Keys)
        {
            player.ReleaseAvatarHeadshot();
            player.OnUpdateAvatarHeadshot -= UpdateAvatarTexture;
        }      
    }

    /// <summary>
    /// Shakes the background for 0.75 seconds on a monster hit, unless a helper took the hit.
    /// </summary>
    private void Shake(DDHuntMonster monster)
    {
        if (!mHelperAttacked)
        {
            backgroundShakeTween.enabled = true;
            StartCoroutine(EndShake());
        }        
    }

    private IEnumerator EndShake()
    {
        yield return new WaitForSeconds(0.75f);
        backgroundShakeTween.enabled = false;
        // Clears the x and y offset left by the shake while keeping z.
        backgroundShakeTween.transform.localPosition = new Vector3(0.0f, 0.0f, backgroundShakeTween.transform.localPosition.z);
    }

    private void ShowHurtOverlay(DDHuntMonster monster)
    {
        if (!mHelperAttacked)
        {
            NGUITools.SetActive(hurtOverlay, true);
        }
    }

    private void HideHurtOverlay(DDHuntMonster monster)
    {
        NGUITools.SetActive(hurtOverlay, false);
    }

    /// <summary>
    /// For example, 45 health out of a HealthMax of 60 sets the slider to 0.75.
    /// </summary>
    private void SetPlayerHealth(int health)
    {
        mPlayerHealth = health;
        playerHealthBar.sliderValue = ((float)mPlayerHealth / (float)SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.HealthMax);
    }

    /// <summary>
    /// Points the monster health bar at monsters[0], or hides the bar once the list is empty.
    /// </summary>
    private void UpdateCurrentMonsterHealth()
    {
        if (monsters.size > 0)
        {
            NGUITools.SetActive(monsterHealthBar.gameObject, true);
            monsterHealthBar.attachedMonster = monsters[0];
            monsterHealthBar.slider.sliderValue = monsters[0].currentHealth / monsters[0].monsterModel.MaxHealth;
            monsterHealthBar.nameLabel.text = monsters[0].monsterModel.Name;
            // The name is followed by the level in brackets, for example "Rat [3]".
            monsterHealthBar.nameLabel.text += " [" + monsters[0].monsterModel.Level.ToString() + "]";
        }
        else
        {
            NGUITools.SetActive(monsterHealthBar.gameObject, false);
        }
    }

    private void UpdateHealthPacks()
    {
        healthPackLabel.text = "x" + HealthPackQuantity().ToString();
    }

    /// <summary>
    /// Refuses a potion when none are owned, at full health, once dead or once the hunt is over (its
    /// potions have been sent); a potion always restores health to the maximum.
    /// </summary>
    private void HealthPackClick(GameObject sender)
    {
        // Make sure we can actually use it
        if (mGameOver ||
            mHealthPacks == null ||
            HealthPackQuantity() <= 0 ||
            mPlayerHealth == SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.HealthMax ||
            mPlayerHealth == 0)
        {
            return;
        }

        // Changes the shared inventory model directly, so the reduced count is what EndGame passes
        // on in consumablesOwned.
        mHealthPacks.Qty--;
        UpdateHealthPacks();
        if (SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Gender == PlayerGender.Male)
        {
            audio.PlayOneShot(maleHealthPotion);
        }
        else
        {
            audio.PlayOneShot(femaleHealthPotion);
        }
        SetPlayerHealth(SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.HealthMax);
        // Hides the low-health flash that DamagePlayer turns on below 30% health.
        NGUITools.SetActive(healthFlash.gameObject, false);
    }

    /// <summary>
    /// End conditions are checked after each half-turn. This also keeps MonsterAttack from running
    /// on an empty monster list, since it reads monsters[0].
    /// </summary>
    IEnumerator GameLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(pacingTime);
            yield return StartCoroutine(PlayerAttack());
            if (CheckEndGame()) { break; }

            yield return new WaitForSeconds(pacingTime);
            yield return StartCoroutine(MonsterAttack());
            if (CheckEndGame()) { break; }
        }

        Debug.Log("DDHuntGame: Hunt Complete!");
        EndGame();
    }

    /// <summary>
    /// mGameOver is included so that the loop stops once EndGame has run.
    /// </summary>
    private bool CheckEndGame()
    {
        return monsters.size == 0 || mPlayerHealth <= 0 || mGameOver;
    }

    /// <summary>
    /// The mGameOver guard makes repeat calls do nothing, so FinishHunt is called at most once.
    /// </summary>
    private void EndGame()
    {
        if (mGameOver) { return; }
        mGameOver = true;

        BetterList<MonsterModel> monsterKills = new BetterList<MonsterModel>();
        BetterList<InventoryWeaponModel> weaponKills = new BetterList<InventoryWeaponModel>();
        BetterList<InventoryWeaponModel> usedWeapons = new BetterList<InventoryWeaponModel>();
        DDHuntResults tempResults = resultsPanel.GetComponent<DDHuntResults>();
        for (int i = 0; i < mDeadMonsters.size; ++i)
        {
            // Kills are listed in the order the monsters died, and thumbnails and counts follow
            // that same order.
            monsterKills.Add(mDeadMonsters[i].monsterModel);
            // A helper's kill adds a null weapon too, so weaponKills[i] stays paired with monsterKills[i].
            weaponKills.Add(mDeadMonsters[i].killWeapon);
            // Helper kills store a null killWeapon, so they add nothing to usedWeapons.
            if (mDeadMonsters[i].killWeapon != null)
            {
                if (!usedWeapons.Contains(mDeadMonsters[i].killWeapon))
                {
                    usedWeapons.Add(mDeadMonsters[i].killWeapon);
                }
            }
            tempResults.AddThumbnail(i, monsterKills[i].Image + "_thumb.png");
        }
        tempResults.MonsterKills = mDeadMonsters.size;

        // Get all armour that the player owns
        BetterList<InventoryArmourModel> armourOwned = new BetterList<InventoryArmourModel>();
        Dictionary<string, InventoryArmourModel> armourInventory = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.ArmourInventory;
        foreach (InventoryArmourModel inventoryArmour in armourInventory.Values)
        {
            armourOwned.Add(inventoryArmour);
        }

        // Get all consumables that the player has
        BetterList<InventoryConsumableItemModel> consumablesOwned = new BetterList<InventoryConsumableItemModel>();
        if (mHealthPacks != null)
        {
            consumablesOwned.Add(mHealthPacks);
        }

        // Make sure health doesn't go negative
        if (mPlayerHealth <= 0)
        {
            // A lost hunt is therefore saved with 1 health rather than 0.
            mPlayerHealth = 1;
        }

        // Transition to the game results screen
        SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Health = mPlayerHealth;
        // The results UI appears through ShowResults, which is subscribed to OnFinishHunt.
        SingletonMonoBehaviour<PlayerManager>.Instance.FinishHunt(
            mPlayerHealth,
            monsterKills,
            weaponKills,
            consumablesOwned,
            usedWeapons,
            armourOwned);

        // Fade the overlay in
		UISlicedSprite sprite = overlay.GetComponent<UISlicedSprite>();
		// Keeps the overlay's authored color, starts it fully transparent and tweens it back to
		// that color over one second.
		Color color = sprite.color;
		sprite.color = new Color(color.r, color.g, color.b, 0.0f);
		overlay.active = true;
		TweenColor.Begin(overlay, 1f, color);

    }

    /// <summary>
    /// One player turn: a pending helper strike first, then the weapon deal, then a wait for a tap
    /// within playerAttackTime, then a wait for the damage effect to finish.
    /// </summary>
    IEnumerator PlayerAttack()
    {
        mWaitingForPlayerAttack = true;

        if (mCurrentHelper != null)
        {
            yield return StartCoroutine(PerformHelperAttack());
            // One strike for each hit absorbed: a turn taken again after a timeout does not repeat it.
            mCurrentHelper = null;
        }

        // The helper's strike may have killed the last monster, and in that case no weapons are
        // dealt.
        if (CheckEndGame()) yield break;

        yield return StartCoroutine(RandomlyShowWeapons());


        // The deadline is set only after the deal finishes, so the whole playerAttackTime counts
        // from the moment every button is shown.
        DateTime attackFailTime = DateTime.Now.AddSeconds(playerAttackTime);
        while (mWaitingForPlayerAttack)
        {
            if (DateTime.Now > attackFailTime)
            {
                HideWeapons();
                mWaitingForPlayerAttack = false;
                mWaitingForPlayerDamage = false;

                // Players at or below HUNT_HELP_LEVEL see the help prompt and get another attempt
                // through a nested PlayerAttack, repeated until they tap. Higher-level players
                // simply lose the turn.
                if (SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Level <= SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["HUNT_HELP_LEVEL"].IntValue)
                {
                    yield return new WaitForSeconds(pacingTime);
                    ShowAttackHelp(true);
                    yield return StartCoroutine(PlayerAttack());
                }
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
        // Reached only after a tap, which hides the prompt that a timeout may have shown.
        ShowAttackHelp(false);

        // AnimatePlayerAttack clears this flag once the damage effect has been destroyed.
        while (mWaitingForPlayerDamage)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Uses one of the helper's charges, plays its attack, applies its damage and pauses for half a
    /// second.
    /// </summary>
    IEnumerator PerformHelperAttack()
    {
        mCurrentHelper.procCharges--;
        mCurrentHelper.PlayAttack();
        DamageMonsters(mCurrentHelper);
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Reveals the buttons in random order, 0.1 seconds apart, each showing a weapon drawn by
    /// weight; one weapon can appear on several buttons. The deal stops early if a tap clears
    /// mWaitingForPlayerAttack, and if the player owns no weapons every button stays hidden.
    /// </summary>
    IEnumerator RandomlyShowWeapons()
    {
        BetterList<int> weaponNumbers = new BetterList<int>();
        for (int i = 0; i < weaponButtons.Length; ++i)
        {
            weaponNumbers.Add(i);
        }

        while (weaponNumbers.size > 0 && mWaitingForPlayerAttack)
        {
            // Drawing without replacement from the remaining button indices fills each button at
            // most once.
            int numberIndex = UnityEngine.Random.Range(0, weaponNumbers.size);
            int weaponNumber = weaponNumbers[numberIndex];
            weaponNumbers.RemoveAt(numberIndex);

            if (mWeapons.size > 0)
            {
                // Weights are recomputed before each draw because weapon condition drops with use,
                // which can change which weapon is strongest.
                UpdateWeaponChance();
                int weaponIndex = SelectWeapon();
                weaponButtons[weaponNumber].UpdateStats(mWeapons[weaponIndex]);
                weaponButtons[weaponNumber].Visible(true);

                if (!mUsedWeapons.Contains(mWeapons[weaponIndex]))
                {
                    mUsedWeapons.Add(mWeapons[weaponIndex]);
                }
            }
            
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.15f);
    }

    /// <summary>
    /// exceptN keeps the tapped button visible during its animation; the default of -1 matches no
    /// index, so every button is hidden.
    /// </summary>
    void HideWeapons(int exceptN = -1)
    {
        for (int i = 0; i < weaponButtons.Length; ++i)
        {
            if (i != exceptN)
                weaponButtons[i].Visible(false);
        }
    }

    void ShowAttackHelp(bool show)
    {
        NGUITools.SetActive(attackHelp, show);
    }

    // Delegate
    void PlayerAttackTriggered(DDHuntWeaponButton weaponButton)
    {
        // Accepts only the first tap inside the waiting window; later taps and taps outside a turn
        // are ignored.
        if (!mWaitingForPlayerAttack) return;

        mWaitingForPlayerAttack = false;
        for (int i = 0; i < weaponButtons.Length; ++i)
        {
            if (weaponButtons[i] == weaponButton)
            {
                HideWeapons(i);
                break;
            }
        }
        // Set before the animation starts, so that PlayerAttack's second wait loop holds the turn
        // open.
        mWaitingForPlayerDamage = true;

        StartCoroutine(AnimatePlayerAttack(weaponButton));
    }

    /// <summary>
    /// Damage is applied at once, and the matching effect then plays for its clip length plus 0.3
    /// seconds before it is destroyed.
    /// </summary>
    IEnumerator AnimatePlayerAttack(DDHuntWeaponButton weaponButton)
    {
        // DamagePlayer adds this weapon's HuntDefense, if it has one, to the player's defense.
        mLastUsedWeapon = weaponButton.currentWeapon;
        DamageMonsters(weaponButton);
        GameObject damageEffect;
        switch (weaponButton.currentWeapon.Item.Sound)
        {
            case "knife.mp3":
                damageEffect = NGUITools.AddChild(this.gameObject, knifeDamageEffectPrefab);
                break;

            case "pistol.mp3":
                damageEffect = NGUITools.AddChild(this.gameObject, pistolDamageEffectPrefab);
                break;

            case "assaultrifle.mp3":
                damageEffect = NGUITools.AddChild(this.gameObject, assaultRifleDamageEffectPrefab);
                break;

            case "autoshotgun.mp3":
                damageEffect = NGUITools.AddChild(this.gameObject, autoShotgunDamageEffectPrefab);
                break;

            case "blaster.mp3":
                damageEffect = NGUITools.AddChild(this.gameObject, blasterDamageEffectPrefab);
                break;

            case "crossbow.mp3":
                damageEffect = NGUITools.AddChild(this.gameObject, crossbowDamageEffectPrefab);
                break;

            case "electrobash.mp3":
                damageEffect = NGUITools.AddChild(this.gameObject, electrobashDamageEffectPrefab);
                break;

            case "flame2.mp3":
                damageEffect = NGUITools.AddChild(this.gameObject, flameDamageEffectPrefab);
                break;

            case "grenade.mp3":
                damageEffect = NGUITools.AddChild(this.gameObject, grenadeDamageEffectPrefab);
                break;

            case "hammer.mp3":
                damageEffect = NGUITools.AddChild(this.gameObject, hammerDamageEffectPrefab);
                break;

            case "katana.mp3":
                damageEffect = NGUITools.AddChild(this.gameObject, katanaDamageEffectPrefab);
                break;

            case "katana2.mp3":
                damageEffect = NGUITools.AddChild(this.gameObject, katana2DamageEffectPrefab);
                break;

            case "machinepistol.mp3":
                damageEffect = NGUITools.AddChild(this.gameObject, machinePistolDamageEffectPrefab);
                break;

            case "submachinegun.mp3":
                damageEffect = NGUITools.AddChild(this.gameObject, smgDamageEffectPrefab);
                break;

            case "oneshot.mp3":
                damageEffect = NGUITools.AddChild(this.gameObject, oneShotDamageEffectPrefab);
                break;

            case "revolver.mp3":
                damageEffect = NGUITools.AddChild(this.gameObject, revolverDamageEffectPrefab);
                break;
            case "shotgun.mp3":
                damageEffect = NGUITools.AddChild(this.gameObject, shotgunDamageEffectPrefab);
                break;
            case "swingbash.mp3":
                damageEffect = NGUITools.AddChild(this.gameObject, swingbashDamageEffectPrefab);
                break;

            default:
                damageEffect = NGUITools.AddChild(this.gameObject, pistolDamageEffectPrefab);
                break;
        }

        // mIsCriticalHit was set by DamageMonsters just above, and a critical hit enlarges the
        // effect by half.
        if (mIsCriticalHit)
        {
            damageEffect.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
            audio.PlayOneShot(criticalSound);
        }

        // The prefab must have an AudioSource with a clip among its children, because the clip
        // length sets the wait.
        float animationDuration = damageEffect.GetComponentInChildren<AudioSource>().clip.length;

        yield return new WaitForSeconds(animationDuration + 0.3f);

        Destroy(damageEffect);
        
        mWaitingForPlayerDamage = false;
        HideWeapons();
    }

    /// <summary>
    /// Damage is a random value in the button's range, scaled by condition, plus point bonuses,
    /// then multiplied by one plus the percent bonuses. For example, a roll of 10 at condition 60
    /// (factor 0.867) gives 8.67; adding 2 points makes 10.67; a 20% buff plus a critical hit gives
    /// ×2.2, for 23.47.
    /// </summary>
    private void DamageMonsters(DDHuntWeaponButton weaponButton)
    {
        InventoryWeaponModel weapon = weaponButton.currentWeapon;

        // Pick a random damage from the range for the weapon
        float damage = UnityEngine.Random.Range(weaponButton.minDamage, weaponButton.maxDamage) * WeaponConditionFactor(weapon.Condition);

        // Additional bonuses
        float bonusFactor = 0.0f;

        // Buffs
        for (int i = 0; i < mHunt.AttackBonusPoints.size; ++i)
        {
            // Point bonuses are added before the multiplier, so percent bonuses and critical hits
            // scale them too.
            damage += mHunt.AttackBonusPoints[i].bonus;
        }
        for (int i = 0; i < mHunt.AttackBonusFactors.size; ++i)
        {
            bonusFactor += mHunt.AttackBonusFactors[i].bonus / 100.0f;
        }

        // Critical hit?
        if (SingletonMonoBehaviour<TutorialManager>.Instance.InTutorial && weapon.Condition == 100)
        {
            // In the tutorial, condition 100 forces a normal hit and 99 forces a critical hit.
            // Since each strike lowers condition by 1, a fresh weapon hits normally first and
            // critically on its next strike.
            mIsCriticalHit = false;
        }
        else if(SingletonMonoBehaviour<TutorialManager>.Instance.InTutorial && weapon.Condition == 99)
        {
            mIsCriticalHit = true;
        }
        else
        {
            CalcCritical();
        }
        if (mIsCriticalHit)
        {
            bonusFactor += 1.0f;
        }

        // A critical hit adds 1.0 to the factor, doubling the base damage on top of any buffs.
        damage *= bonusFactor + 1.0f;
        Debug.Log("DDHuntGame::DamageMonsters: Player Attack Damage = " + damage.ToString());

        float fullDamage = 0.0f;
        bool lessLevel = false;
        // Damage spills over from the front monster to the next. Each monster takes up to its
        // health plus its defense from the pool, and only the part above defense reduces health.
        // For example, 23.47 against a front monster with 10 health and 5 defense uses 15 and
        // kills it, and the remaining 8.47 takes 3.47 from the next monster, which has 5 defense.
        while (damage > 0.0f && monsters.size > 0) {
            DDHuntMonster monster = monsters[0];

            float defense = monster.monsterModel.Defense;
            float damageDealt = Mathf.Min(damage, monster.currentHealth + defense);
            if (fullDamage == 0)
            {
                // The number shown is the remaining damage minus defense at the first monster
                // where that is positive, not the total across all monsters.
                fullDamage = Mathf.Max(damage - defense, 0.0f);
            }

            // A hit below defense does no damage rather than healing the monster.
            monster.currentHealth -= Mathf.Max(damageDealt - defense, 0.0f);
            damage -= damageDealt;

            if (monster.currentHealth > 0) {
                monster.Hurt();
            } else {
                monster.Kill(weapon);
                monsters.Remove(monster);
                mDeadMonsters.Add(monster);
            }

            // Flags a monster more than one level above the weapon, for example a level 2 weapon
            // against a level 4 monster, but only for players at level 3 or above.
            if (weapon.Item.Level + 1 < monster.monsterModel.Level && SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Level >= 3)
            {
                lessLevel = true;
            }
        }

        // If the front monster died, the next one becomes the front and is readied to attack.
        if (monsters.size > 0) {
            monsters[0].ReadyForAttack();
        }

        // Display the damage dealt
        if (mIsCriticalHit)
        {
            // Critical text is looked up in the localization table under "item_critical_" followed
            // by the weapon's item id.
            string criticalName = SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["item_critical_" + weapon.Item.Id];
            Vector3 attrScale = new Vector3(50.0f, 50.0f, 1.0f);
            string pulseColor = "[ff7545]";
            DDHuntCriticalText criticalText = DDHuntCriticalText.CreateCriticalText((int)fullDamage, criticalName, pulseColor, attrScale);
            criticalText.transform.parent = transform;
            criticalText.transform.localPosition = new Vector3(0, 200, -10);

            criticalText.Pulse();
        }
        else
        {
            string warningString = lessLevel ? "" : "";
            DDHuntCombatText text = DDHuntCombatText.CreateCombatText((int)fullDamage, weapon.Item.DefaultDamageText, Color.yellow, warningString);
            text.transform.parent = transform;
            text.transform.localPosition = new Vector3(0, 350, 10);
            text.Animate(true);
        }

        // Each player strike lowers the weapon's condition by 1, never below 0, which in turn
        // lowers its damage factor and its draw weight.
        weapon.Condition = Math.Max(weapon.Condition - 1, 0);

        UpdateCurrentMonsterHealth();
    }

    /// <summary>
    /// Helper strike: damage is within 10% of the helper's damage, for example 45 to 55 for a
    /// damage of 50. It gets no buffs or critical hits, spills over monsters the same way as the
    /// player's strike, and kills with a null weapon.
    /// </summary>
    private void DamageMonsters(DDHuntHelper helper)
    {
        float lowDamage = helper.damage * 0.9f;
        float highDamage = helper.damage * 1.1f;

        float damage = UnityEngine.Random.Range(lowDamage, highDamage);
        float fullDamage = 0.0f;

        while (damage > 0.0f && monsters.size > 0)
        {
            DDHuntMonster monster = monsters[0];

            float defense = monster.monsterModel.Defense;
            float damageDealt = Mathf.Min(damage, monster.currentHealth + defense);
            monster.currentHealth -= Mathf.Max(damageDealt - defense, 0.0f);
            damage -= damageDealt;

            // Unlike the player's strike, the shown number adds up what every monster reached
            // actually lost.
            fullDamage += Mathf.Max(damageDealt - defense, 0.0f);

            if (monster.currentHealth > 0)
            {
                monster.Hurt();
                Debug.Log("DDHuntGame::DamageMonsters: Current Monster Health = " + monster.currentHealth.ToString());
            }
            else
            {
                monster.Kill(null);
                monsters.Remove(monster);
                mDeadMonsters.Add(monster);
                Debug.Log("Hunt Death: " + monster.monsterModel.DeathSound );
                Debug.Log("DDHuntGame::DamageMonsters: Killed Monster!");
            }
        }

        if (monsters.size > 0)
        {
            monsters[0].ReadyForAttack();
        }

        // Display the damage dealt
        string nameString = helper.helperName.text + "\nattacks for\n";
        DDHuntCombatText text = DDHuntCombatText.CreateCombatText((int)fullDamage, nameString, Color.yellow, string.Empty);
        text.transform.parent = transform;
        text.transform.localPosition = new Vector3(0, 50, 10);
        text.Animate(true);

        UpdateCurrentMonsterHealth();
    }

    IEnumerator MonsterAttack()
    {
        mWaitingForMonsterAttack = true;

        // Safe to index because GameLoop has just checked that monsters is not empty.
        monsters[0].Attack();
        GameObject monsterPosition = monsters[0].transform.parent.gameObject;

        // A slot placed off center gets a new TweenPosition that slides it to x = 0 over 0.25
        // seconds, keeping its y and z.
        if (monsterPosition.transform.localPosition.x != 0.0f)
        {
            // Move the monster to the center
            TweenPosition centerTween = monsterPosition.AddComponent<TweenPosition>();
            centerTween.duration = 0.25f;
            centerTween.method = UITweener.Method.EaseInOut;
            centerTween.from = monsterPosition.transform.localPosition;
            centerTween.to = new Vector3(0.0f, monsterPosition.transform.localPosition.y, monsterPosition.transform.localPosition.z);
        }

        // Ends when the front monster raises OnAttackFinished.
        while (mWaitingForMonsterAttack)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    private void DamagePlayer(DDHuntMonster monster)
    {
        // Clearing first means that a helper strikes next turn only if it takes this particular
        // hit.
        mCurrentHelper = null;

        //Helper test code
        for (int i = 0; i < helpers.size; ++i)
        {
            // The first helper in list order that still has charges takes the whole hit and no
            // damage is applied; mHelperAttacked ends true only in that case.
            if (helpers[i].procCharges > 0)
            {
                mHelperAttacked = true;
                int seed = UnityEngine.Random.Range(0, 100);
                mCurrentHelper = helpers[i];
                mCurrentHelper.PlayHurt();
                return;
            }

            mHelperAttacked = false;
        }

        // Get the monster damage and apply a small jitter factor to smooth it out
        float damage = monster.monsterModel.Damage * UnityEngine.Random.Range(0.9f, 1.1f);

        // Apply player defense (buffs)
        float playerDefense = 0.0f;
        // Defense is armour plus point bonuses, multiplied by one plus the percent bonuses and the
        // hunt skill bonus; a last-used weapon's HuntDefense is added after that and is not
        // multiplied.
        float bonusFactor = 0.0f;

        float armourDefense = 0.0f;
        Dictionary<string, InventoryArmourModel> armourInventory = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.ArmourInventory;
        BetterList<InventoryArmourModel> armours = new BetterList<InventoryArmourModel>();
        foreach (InventoryArmourModel inventoryArmour in armourInventory.Values)
        {
            InventoryArmourModel inventory = inventoryArmour;
            // Armour defense is HuntDefense times condition percent times (0.9 + 0.1 × upgrade
            // level); for example, 20 at condition 50 and upgrade 2 gives 11. Only the highest
            // single piece counts.
            float add = (float)inventory.Item.Attributes.HuntDefense.Value * inventory.Condition * 0.01f;
            float upgradeFactor = 0.9f + inventory.UpgradeLevel * 0.1f;
            add *= upgradeFactor;
            if (armourDefense < add)
            {
                armourDefense = add;
            }
            armours.Add(inventoryArmour);
        }
        if (armours.size > 0)
        {
            // One randomly chosen armour piece loses 1 condition per hit taken, never below 0.
            int index = UnityEngine.Random.Range(0, armours.size);
            armours[index].Condition = Math.Max(armours[index].Condition - 1, 0);
        }
        playerDefense += armourDefense;

        for (int i = 0; i < mHunt.DefenseBonusPoints.size; ++i)
        {
            playerDefense += mHunt.DefenseBonusPoints[i].bonus;
        }

        for (int i = 0; i < mHunt.DefenseBonusFactors.size; ++i)
        {
            bonusFactor += mHunt.DefenseBonusFactors[i].bonus / 100.0f;
        }

        // Apply user bonus
        bonusFactor += SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Skills["hunt"].Level * 0.005f;

        // The hunt skill adds 0.5% per level, so at skill level 10 it adds 0.05 to the factor.
        playerDefense *= bonusFactor + 1.0f;

        if (mLastUsedWeapon != null && mLastUsedWeapon.Item.Attributes.HasHuntDefense)
        {
            playerDefense += mLastUsedWeapon.Item.Attributes.HuntDefense.Value;
        }

        // Damage never drops below zero, so a very high defense blocks a hit rather than healing
        // the player.
        damage = Mathf.Max(damage - playerDefense, 0);

        // Apply the damage to the player
        int realHealth = Math.Max(mPlayerHealth - (int)damage, 0);
        // The damage is truncated to an int before it is subtracted, and health is floored at 0.
        SetPlayerHealth(realHealth);

        // The potion flash appears only below 30% of maximum health and only when a potion is left
        // to use.
        if (mPlayerHealth < 0.3 * SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.HealthMax && HealthPackQuantity() > 0)
        {
            NGUITools.SetActive(healthFlash.gameObject, true);
        }

        // Display the damage incurred
        DDHuntCombatText text = DDHuntCombatText.CreateCombatText((int)damage, "Ouch!", Color.red, string.Empty);
        text.transform.parent = transform;
        text.transform.localPosition = new Vector3(0, 350, 10);
        text.Animate(true);
        text.Shake(0.5f);

        Debug.Log("Hunt Attack: " + monster.monsterModel.AttackSound);
    }

    void MonsterAttackFinished(DDHuntMonster monster)
    {
        // Only the front monster is expected to finish an attack while MonsterAttack is waiting.
        DebugUtils.Assert(monsters[0] == monster, "MonsterAttackFinished sent from non-current monster!");
        mWaitingForMonsterAttack = false;
    }

    /// <summary>
    /// Shows the results panel for a completed hunt and the failed panel otherwise. It then unloads
    /// textures for the monsters still in the live list.
    /// </summary>
    void ShowResults(HuntResultModel huntResults)
    {
        if (huntResults.Completed)
        {
            DDHuntResults results = resultsPanel.GetComponent<DDHuntResults>();
            results.Setup(huntResults);
            NavigationPanel.Navigate(resultsPanel, NavigationButton.NavigationType.ShowPanelOnTop, true);
        }
        else
        {
            NavigationPanel.Navigate(failedPanel, NavigationButton.NavigationType.ShowPanelOnTop, true);
        }

        for (int i = 0; i < monsters.size; ++i)
        {
            monsters[i].UnloadMonsterTextures();
        }
    }

    #region Generic Button Action Handlers

	public void ExitScene(GameObject sender)
	{
		StartCoroutine(Exit());
	}

	private void LeaveScene(GenericPopup popup)
	{
		StartCoroutine(Exit());
	}

	/// <summary>
	/// Shows both overlays and waits for the end of the frame before the main scene starts loading.
	/// </summary>
	private IEnumerator Exit()
	{
        MaxOverlay.active = true;
		LoadingOverlay.Show();
		
		yield return new WaitForEndOfFrame();
		
		SingletonMonoBehaviour<SceneManager>.Instance.LoadLevel("MainScene", true, 1.0f);
	}
	#endregion

    #region Weapon Randomization Code
    /// <summary>
    /// Weighted roll over mWeaponChance. With weights 1, 3 and 11 (a total of 15), a roll of 0
    /// picks index 0, rolls 1 to 3 pick index 1 and rolls 4 to 14 pick index 2. A roll past every
    /// weight falls back to the last index.
    /// </summary>
    int SelectWeapon()
    {
        int selection = UnityEngine.Random.Range(0, mWeaponLevelTotal);
        for (int i = 0; i < mWeaponChance.size; ++i)
        {
            if (selection < mWeaponChance[i])
            {
                return i;
            }
            selection -= mWeaponChance[i];
        }

        return mWeaponChance.size - 1;
    }

    void UpdateWeaponChance()
    {
        int motherfuckingIndex = 0;
        float currentAdd = 0.0f;
        for (int i = 0; i < mWeapons.size; ++i)
        {
            float upgradeFactor = (0.9f + mWeapons[i].UpgradeLevel * 0.1f);
            float conditionFactor = WeaponConditionFactor(mWeapons[i].Condition);

            // A weapon's strength is HuntDamage × (0.9 + 0.1 × upgrade level) × its condition
            // factor.
            float tempAdd = mWeapons[i].Item.Attributes.HuntDamage.Value * upgradeFactor * conditionFactor;
            // Because the test is >=, a tie goes to the later weapon.
            if (tempAdd >= currentAdd)
            {
                currentAdd = tempAdd;
                motherfuckingIndex = i;
            }
        }

        // The bonus weight moves only when a different weapon becomes the strongest.
        if (motherfuckingIndex == mBestWeaponIndex) return;

        if (mBestWeaponIndex >= 0)
        {
            mWeaponChance[mBestWeaponIndex] -= mBestWeaponBonus;
        }

        mWeaponChance[motherfuckingIndex] += mBestWeaponBonus;
        mBestWeaponIndex = motherfuckingIndex;
    }

    #endregion

    #region Condition Formulas
    /// <summary>
    /// Returns a damage multiplier from condition. From 81 to 100 the factor is 1.0; from 51 to 80
    /// a third of the missing condition is lost, so 60 gives 0.867; at 50 and below half is lost,
    /// so 20 gives 0.6 and 0 gives 0.5.
    /// </summary>
    float WeaponConditionFactor(int nCondition)
    {
        float conditionFactor = 0.0f;
        if (nCondition >= 81)
        {
            conditionFactor = 100.0f;
        }
        else if (nCondition >= 51)
        {
            conditionFactor = 100.0f - ((100.0f - nCondition) / 3.0f);
        }
        else
        {
            conditionFactor = 100.0f - ((100.0f - nCondition) / 2.0f);
        }

        return conditionFactor / 100.0f;
    }

    void CalcCritical()
    {
        // The int roll runs from 0 to 99, so a chance of 25 gives a critical hit on 25 of the 100
        // possible values.
        int diceRoll = UnityEngine.Random.Range(0, 100);
        if (diceRoll < mCriticalChance)
        {
            mIsCriticalHit = true;
        }
        else
        {
            mIsCriticalHit = false;
        }
    }

    #endregion

    private int HealthPackQuantity()
    {
        // If the item doesn't exist, there are no health packs
        if (mHealthPacks == null) return 0;

        return mHealthPacks.Qty;
    }
}
