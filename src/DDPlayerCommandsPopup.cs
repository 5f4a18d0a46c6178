/*
 * Popup of actions on another player. Show reaches the instance through the static panel set in
 * Awake, swaps in the new player and opens the panel on top. PreNavigate holds navigation,
 * subscribes SetPlayerInfo and requests fresh player data; SetPlayerInfo fills the labels, loads
 * the avatar and rank icon, then releases navigation. OnNavigate shows the overlay, subscribes to
 * PlayerManager result events, writes costs from game parameters and fetches friends to choose
 * between the add and remove buttons. OnDismiss undoes those subscriptions and hides the overlay.
 * Button handlers forward mPlayer to PlayerManager, and the result events open popups, load the
 * battle scene, switch to the profile or queue a heal skill growl.
 */
using UnityEngine;
using System;
using System.Collections;

public class DDPlayerCommandsPopup : MonoBehaviour {
  /// <summary>
  /// Static and set in Awake; Show depends on it, so Awake must have run before any Show call, and
  /// the last instance to wake is the one used.
  /// </summary>
  private static UIPanel panel;
  private PlayerModel mPlayer;
  private TitleModel mTitle;

  // fields
  [SerializeField] private UILabel nameLabel;
  [SerializeField] private UILabel titleLabel;
  [SerializeField] private UILabel havenLabel;
  [SerializeField] private UILabel levelLabel;
  [SerializeField] private UILabel healthLabel;

  // rank and avatar for mPlayer
  [SerializeField] private UITexture titleIcon;
  [SerializeField] private UITexture avatarTexture;

  // button container
  [SerializeField] private UIGrid commandGrid;

  // buttons
  public GameObject battleButton;
  public GameObject blockButton;
  public GameObject friendButton;
  public GameObject removeButton;
  public GameObject havenButton;
  public GameObject healButton;
  public GameObject hireButton;
  public UILabel hireCost;
  public GameObject profileButton;
  public GameObject whisperButton;

  public DDProfile profileScreen;

  // screen object to switch to from here
  public DDMapInput mapInput;

  // navigation properties
  public NavigationProperties navProps;

  // navigation methods
  void Awake() {
    panel = GetComponent<UIPanel>();
    // The popup starts hidden and appears only through navigation.
    NGUITools.SetActive(gameObject, false);
  }

  public static DDPlayerCommandsPopup Show(PlayerModel player) {
    // display command for nearby players
    DDPlayerCommandsPopup instance = panel.GetComponent<DDPlayerCommandsPopup>();
    // Clearing first releases the previous player's avatar and handlers before the new player is
    // stored.
    instance.ClearPlayer();
    instance.mPlayer = player;
    NavigationPanel.Navigate(panel, NavigationButton.NavigationType.ShowPanelOnTop);
    return instance;
  }

  void PreNavigate() {
    SingletonMonoBehaviour<PlayerManager>.Instance.GrowlReady("Commands", false);
    // Navigation is held until SetPlayerInfo sets ReadyToNavigate back to true once the data
    // arrives.
    navProps.ReadyToNavigate = false;
    BaseModelResponse<PlayerModel>.Get(mPlayer.Id).OnUpdatePlayer += SetPlayerInfo;
    SingletonMonoBehaviour<PlayerManager>.Instance.GetOtherPlayerInfo(mPlayer.Id, true);
  }

  void OnNavigate() {
    // The overlay counter goes up here and down in OnDismiss, so the two must stay paired.
    DDOverlay.DisplayOverlay();
    // These handlers are attached only while the popup is shown; OnDismiss removes each of them,
    // plus the OnOtherPlayerInfo handler that ProfileClick may add.
    SingletonMonoBehaviour<PlayerManager>.Instance.OnEvaluateOpponent += OnEvaluateOpponent;
    SingletonMonoBehaviour<PlayerManager>.Instance.OnHealPlayer += OnHealPlayer;
    SingletonMonoBehaviour<PlayerManager>.Instance.OnAddFriend += OnAddFriend;
    SingletonMonoBehaviour<PlayerManager>.Instance.OnRemoveFriend += OnRemoveFriend;
    SingletonMonoBehaviour<PlayerManager>.Instance.OnInviteToHaven += OnInviteToHaven;
    SingletonMonoBehaviour<PlayerManager>.Instance.OnHireAlly += OnHireAlly;
    SingletonMonoBehaviour<PlayerManager>.Instance.OnGetFriends += OnGetFriends;

    Transform temp;
    // display the proper stamina cost
    temp = battleButton.transform.FindChild("Sub Text");
    // Each cost comes from a GameParameterDict entry and is shown as the number plus a unit, e.g.
    // "5 Stamina".
    temp.GetComponent<UILabel>().text = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["DUEL_STAMINA_COST"].IntValue.ToString()
        + " Stamina";
    // display the proper stamina cost
    temp = healButton.transform.FindChild("Sub Text");
    temp.GetComponent<UILabel>().text = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["HEAL_OTHER_STAMINA_COST"].IntValue.ToString()
        + " Stamina";
    // display the proper token cost
    temp = whisperButton.transform.FindChild("Sub Text");
    temp.GetComponent<UILabel>().text = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["CHAT_TOKEN_COST_PRIVATE"].IntValue.ToString()
        + " Token";

    // The result comes back through OnGetFriends, which picks between the add and remove friend
    // buttons.
    SingletonMonoBehaviour<PlayerManager>.Instance.GetFriends(PlayerManager.FriendsFilter.None, string.Empty, 0, 10, false);

    // Repositioning waits until end of frame so the grid lays out the button activations made
    // after Show, such as those in DDPlayerCell.OnClickArrow.
    StartCoroutine(DelayedReposition());
  }

  void OnDismiss() {
    SingletonMonoBehaviour<PlayerManager>.Instance.GrowlReady("Commands", true);
    // The rank image is unloaded only under the same non-empty condition used to load it.
    if (mTitle != null && mTitle.RankImage != string.Empty) {
      SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile(mTitle.RankImage);
      mTitle = null;
    }
    DDOverlay.HideOverlay();
    SingletonMonoBehaviour<PlayerManager>.Instance.OnEvaluateOpponent -= OnEvaluateOpponent;
    SingletonMonoBehaviour<PlayerManager>.Instance.OnHealPlayer -= OnHealPlayer;
    SingletonMonoBehaviour<PlayerManager>.Instance.OnAddFriend -= OnAddFriend;
    SingletonMonoBehaviour<PlayerManager>.Instance.OnRemoveFriend -= OnRemoveFriend;
    SingletonMonoBehaviour<PlayerManager>.Instance.OnInviteToHaven -= OnInviteToHaven;
    SingletonMonoBehaviour<PlayerManager>.Instance.OnHireAlly -= OnHireAlly;
    SingletonMonoBehaviour<PlayerManager>.Instance.OnGetFriends -= OnGetFriends;
    SingletonMonoBehaviour<PlayerManager>.Instance.OnOtherPlayerInfo -= OnOtherPlayerInfo;
    if (mapInput != null) {
      mapInput.ResetScale();
    }

    ClearPlayer();
  }

  void OnDestroy() {
    ClearPlayer();
  }

  void ClearPlayer() {
    // Does nothing without a player. Otherwise it releases the full avatar, detaches both
    // handlers, and hides the avatar until UpdateAvatarTexture enables it again.
    if (mPlayer != null) {
      mPlayer.ReleaseAvatarFull();
      mPlayer.OnUpdateAvatarFull -= UpdateAvatarTexture;
      mPlayer.OnUpdatePlayer -= SetPlayerInfo;
      mPlayer = null;
      avatarTexture.enabled = false;
    }
  }

  IEnumerator DelayedReposition() {
    yield return new WaitForEndOfFrame();
    commandGrid.Reposition();
  }

  private void SetPlayerInfo(PlayerModel player) {
    // The delivered model replaces the stored one, and the avatar handler is attached before
    // GetAvatarFull so the image reaches UpdateAvatarTexture.
    ClearPlayer();
    mPlayer = player;
    mPlayer.OnUpdateAvatarFull += UpdateAvatarTexture;
    mPlayer.GetAvatarFull();

    nameLabel.text = player.Name;
    if (player.Title != null) {
      mTitle = player.Title;

      titleLabel.text = mTitle.Name;

      // An empty rank image hides the icon; otherwise it loads asynchronously through
      // OnLoadIconTexture.
      if (mTitle.RankImage != string.Empty) {
        SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile(mTitle.RankImage, string.Empty, string.Empty, OnLoadIconTexture, titleIcon, false);
      } else {
        NGUITools.SetActive(titleIcon.gameObject, false);
      }
    } else {
      mTitle = null;
      titleLabel.text = string.Empty;
    }

    // Blank when the player has no haven or the haven has no location.
    havenLabel.text = player.Haven == null || player.Haven.Location == null ? string.Empty : player.Haven.Location.Name;
    levelLabel.text = "Level " + player.Level.ToString();
    int health = player.Health;
    int maxHealth = player.HealthMax;
    // Health shows only when max is positive, and it is green only when exactly full, e.g. 50/50
    // green, 49/50 red, max 0 blank.
    if (maxHealth > 0) {
      healthLabel.text = "Health: " + (health == maxHealth ? "[75ff45]" : "[ff2f2f]")
                         + health.ToString() + "/" + maxHealth.ToString();
    } else {
      healthLabel.text = string.Empty;
    }
    // A negative cost means the player cannot be hired; zero still shows "$0".
    if (player.HiringCost >= 0) {
      hireCost.text = "$" + player.HiringCost.ToString();
    } else {
      hireCost.text = "Unable to Hire";
    }
    // Navigation is released only after every label has been filled.
    navProps.ReadyToNavigate = true;
  }

  private void UpdateAvatarTexture(PlayerModel player, Texture2D texture) {
    avatarTexture.enabled = true;
    avatarTexture.material = null;
    avatarTexture.mainTexture = texture;
    avatarTexture.MakePixelPerfect();
    // The fixed 262x550 scale overrides the size that MakePixelPerfect just set.
    avatarTexture.transform.localScale = new Vector3(262, 550, 1);
  }

  void OnLoadIconTexture(Texture2D response, object storedData, bool final) {
    if (response == null) {
      return;
    }

    UITexture tex = storedData as UITexture;
    tex.material = null;
    tex.mainTexture = response;
  }

  // button methods
  public void SetActive(GameObject button, bool active) {
    NGUITools.SetActive(button, active);
  }

  public void SetAllActive(bool active) {
    // Touches every direct child of the grid, so callers enable specific buttons afterwards.
    for (int i = 0; i < commandGrid.transform.childCount; ++i) {
      Transform child = commandGrid.transform.GetChild(i);
      NGUITools.SetActive(child.gameObject, active);
    }
  }

  void BattleClick(GameObject sender) {
    SingletonMonoBehaviour<PlayerManager>.Instance.EvaluateOpponent(mPlayer);
  }

  void BlockClick(GameObject sender) {
    GenericPopup.Show("Block", "Not implemented.");
  }

  void FriendClick(GameObject sender) {
    SingletonMonoBehaviour<PlayerManager>.Instance.AddFriend(mPlayer);
  }

  void RemoveClick(GameObject sender) {
    SingletonMonoBehaviour<PlayerManager>.Instance.RemoveFriend(mPlayer);
  }

  void HavenClick(GameObject sender) {
    SingletonMonoBehaviour<PlayerManager>.Instance.InviteToHaven(mPlayer);
  }

  void HealClick(GameObject sender) {
    SingletonMonoBehaviour<PlayerManager>.Instance.HealPlayer(mPlayer);
  }

  void HireClick(GameObject sender) {
    // Hiring asks for confirmation first; HireAlly runs only from ConfirmedHireAlly.
    GenericPopup.Confirm("Hire Ally", SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["ui_Hire_Ally_Confirmation"], ConfirmedHireAlly);
  }

  void ConfirmedHireAlly(GenericPopup sender) {
    SingletonMonoBehaviour<PlayerManager>.Instance.HireAlly(mPlayer);
  }

  void ProfileClick(GameObject sender) {
    // The handler is attached only on demand, and the repeated info request's result then goes to
    // OnOtherPlayerInfo.
    SingletonMonoBehaviour<PlayerManager>.Instance.OnOtherPlayerInfo += OnOtherPlayerInfo;
    SingletonMonoBehaviour<PlayerManager>.Instance.GetOtherPlayerInfo(mPlayer.Id, true);
  }

  void WhisperClick(GameObject sender) {
    GenericPopup.Show("Whisper", "Not implemented.");
  }

  // player manager delegate methods
  void OnEvaluateOpponent(BattleModel battle) {
    // Any evaluated-opponent result loads the battle scene.
    SingletonMonoBehaviour<SceneManager>.Instance.LoadLevel("BattleScene");
  }

  void OnHealPlayer(HealModel heal) {
    string name = heal.Target.Name;
    string level = heal.Target.Level.ToString();
    string currentHealth = heal.Target.Health.ToString();
    string maxHealth = heal.Target.HealthMax.ToString();
    string healthGain = heal.Heal.ToString();
    string aethyrEarned = heal.Aethyr.ToString();

    string defaultColor = "[ffffff]";
    string nameColor = "[00eeff]";
    string gainColor = "[00ff00]";

    // Colour tags wrap each highlighted value, and defaultColor switches back to white after each
    // one.
    GenericPopup.Show("Heal", "Great work! \nYou healed " + nameColor + name + defaultColor + " [" + level + "] for " + gainColor + healthGain + defaultColor + " Health.\n" + nameColor + name + defaultColor + " has " + gainColor + currentHealth + defaultColor + "/" + gainColor + maxHealth + defaultColor + " Health.\nFor this heal, you were awarded " + nameColor + aethyrEarned + defaultColor + " aethyr");

    // build the skill growl
    PlayerModel mCurrentPlayer = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer;
    SkillGrowlModel temp = new SkillGrowlModel();
    temp.type = GrowlModel.GrowlType.Skill;
    temp.Title = "Heal Skill";
    temp.Text = "Skill +";
    temp.Increase = heal.SkillXP;
    // set the level
    int lvl = mCurrentPlayer.Skills["heal"].Level;
    temp.Level = lvl;
    // set the progress
    int xp = mCurrentPlayer.Skills["heal"].XP;
    // Progress is measured within the current level's band, e.g. level 3 needing 100 XP, level 4
    // needing 250 and 160 XP give Progress 60 of 150; an entry for lvl + 1 must exist.
    int maxXP = SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict["heal"][lvl + 1].XPRequired;
    int minXP = SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict["heal"][lvl].XPRequired;
    temp.Progress = xp - minXP;
    temp.ProgressMax = maxXP - minXP;
    // set the prev level
    int prevxp = xp - heal.SkillXP;
    int prevlvl = lvl - heal.SkillUp;
    temp.PrevLevel = prevlvl;
    // set the prev progress
    if (prevxp < SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict["heal"][lvl].XPRequired) {
      temp.LevelUp = true;
    }
    // The previous bar uses the band of the previous level, prevlvl to prevlvl + 1.
    int prevmaxXP = SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict["heal"][prevlvl + 1].XPRequired;
    int prevminXP = SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict["heal"][prevlvl].XPRequired;
    temp.PrevProgress = prevxp - prevminXP;
    temp.PrevProgressMax = prevmaxXP - prevminXP;

    SingletonMonoBehaviour<PlayerManager>.Instance.GrowlQueue.Add(temp);
  }

  void OnAddFriend(PlayerModel friend) {
    GenericPopup.Show("Added Friend", friend.Name);
    // After a successful add, the Friend button gives way to Remove.
    NGUITools.SetActive(friendButton, false);
    NGUITools.SetActive(removeButton, true);
  }

  void OnInviteToHaven() {
    GenericPopup.Show("Invited Friend to Haven", mPlayer.Name);
  }

  void OnHireAlly() {
    GenericPopup.Show("Hired Ally", mPlayer.Name);
  }

  void OnOtherPlayerInfo(PlayerModel target) {
    profileScreen.SetPlayer(target);
    // This popup is dismissed before switching to the profile panel.
    NavigationPanel.Navigate(panel, NavigationButton.NavigationType.DismissPanel);
    NavigationPanel.Navigate(profileScreen.GetComponent<UIPanel>(), NavigationButton.NavigationType.SwitchToPanel);
  }

  void OnRemoveFriend() {
    GenericPopup.Show("Removed Friend", mPlayer.Name);
    NGUITools.SetActive(friendButton, true);
    NGUITools.SetActive(removeButton, false);
  }

  void OnGetFriends(BetterList<PlayerModel> friends, int count) {
    // determine if the player is already a friend
    bool friendFound = false;
    // Matches by Id; an empty list leaves friendFound false, so the Friend button is shown.
    foreach (PlayerModel temp in friends) {
      if (mPlayer.Id == temp.Id) {
        friendFound = true;
        break;
      }
    }
    if (friendFound) {
      NGUITools.SetActive(friendButton, false);
      NGUITools.SetActive(removeButton, true);
    } else {
      NGUITools.SetActive(friendButton, true);
      NGUITools.SetActive(removeButton, false);
    }
  }
}
