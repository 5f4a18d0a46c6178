/*
 * Builds the level-up panel for the current player's level. It shows the Health, Energy and
 * Stamina gains between this level's and the previous level's "life" levelling entries, and hides
 * any row whose gain is zero. It then rebuilds a scrolling grid of icons for the non-hidden items
 * unlocked at exactly this level, and each icon texture loads asynchronously into its UITexture
 * through OnLoadNewItem. Grid layout and arrow visibility wait for a coroutine at end of frame.
 * PreNavigate and OnDismiss switch the "LevelUp" mission-script readiness off and back on, and
 * OnDestroy unloads the loaded icon textures.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DDLevelUpRoot : MonoBehaviour {
  [SerializeField] private UILabel _title;
  [SerializeField] private UILabel _healthLabel;
  [SerializeField] private UILabel _healthBonus;
  [SerializeField] private UILabel _energyLabel;
  [SerializeField] private UILabel _energyBonus;
  [SerializeField] private UILabel _staminaLabel;
  [SerializeField] private UILabel _staminaBonus;
  [SerializeField] private UILabel _gemLabel;
  [SerializeField] private UILabel _gemBonus;

  [SerializeField] private UISprite _healthIcon;
  [SerializeField] private UISprite _energyIcon;
  [SerializeField] private UISprite _staminaIcon;
  [SerializeField] private UISprite _gemIcon;

  [SerializeField] private GameObject leftArrow;
  [SerializeField] private GameObject rightArrow; 

  [SerializeField] private GameObject ItemIconPrefab;

  public BetterList<RiftRewardModel> _rewardsList = new BetterList<RiftRewardModel>();
  /// <summary>
  /// Clones created by the last OnNavigate, kept so the next navigation can destroy them before
  /// rebuilding; its size also decides whether the arrows show.
  /// </summary>
  BetterList<GameObject> mGridChildren = new BetterList<GameObject>();

  [SerializeField] private UIPanel _scrollPanel;
  [SerializeField] private UIGrid _scrollGrid;

  // navigation
  void PreNavigate() {
    // Readiness stays false while the panel is up and is restored to true in OnDismiss.
    SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("LevelUp", false);
  }

  void OnNavigate() {
    int playerLevel = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Level;

    _title.text = playerLevel.ToString();

    // Each gain is the table value at playerLevel minus the value at playerLevel - 1, e.g. Health
    // 120 at level 5 and 110 at level 4 gives "+ 10"; both entries must exist.
    int healthBonus = SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict["life"][playerLevel].Health
      - SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict["life"][playerLevel - 1].Health;
    CheckDiff(healthBonus, _healthBonus, _healthLabel, _healthIcon);

    int energyBonus = SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict["life"][playerLevel].Energy
      - SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict["life"][playerLevel - 1].Energy;
    CheckDiff(energyBonus, _energyBonus, _energyLabel, _energyIcon);

    int staminaBonus = SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict["life"][playerLevel].Stamina
      - SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict["life"][playerLevel - 1].Stamina;
    CheckDiff(staminaBonus, _staminaBonus, _staminaLabel, _staminaIcon);

    const int GEM_COST = 10;
    // The gem gain is not looked up but fixed at 10, so its row always shows "+ 10".
    CheckDiff(GEM_COST, _gemBonus, _gemLabel, _gemIcon);

    // Reset carousel items
    for (int i = 0; i < mGridChildren.size; ++i) {
      // Old icons are destroyed first so that showing the panel again does not stack a second set
      // onto the grid.
      NGUITools.DestroyImmediate(mGridChildren[i]);
    }
    mGridChildren.Clear();

    // Add all current level items to carousel
    int count = 0;
    BetterList<ItemModel> itemModelsToAdd = new BetterList<ItemModel>();
    foreach (ItemModel itemModel in SingletonMonoBehaviour<GameDataManager>.Instance.ItemDict.Values) {
      // Only an exact level match counts, so items from earlier levels are left out.
      if (itemModel.Level == playerLevel && !itemModel.Hidden) {
        itemModelsToAdd.Add(itemModel);
      }
    }
    foreach (ItemModel itemModel in itemModelsToAdd) {
      GameObject clone;
      clone = NGUITools.AddChild(_scrollGrid.gameObject, ItemIconPrefab);
      mGridChildren.Add(clone);
      count++;
      // Clones are named by their 1-based order of creation: "1", "2", and so on.
      clone.name = count.ToString();

      if (clone != null) {
        UITexture tex = clone.GetComponentInChildren<UITexture>();
        // The texture is passed as stored data so OnLoadNewItem knows where to put the loaded
        // image; the 80x80 scale is set at once, before the load finishes.
        SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile(itemModel.Image, "Textures/Market/Placeholder/itm_placeholder", "Textures/Market", OnLoadNewItem, tex, false);
        tex.transform.localScale = new Vector3(80, 80, 1);
      }
    }

    // Positioning waits for Reset so the grid lays out the children added in this frame.
    StartCoroutine(Reset());
  }

  void OnDestroy() {
    UITexture[] textures = _scrollGrid.gameObject.GetComponentsInChildren<UITexture>();
    for (int i = 0; i < textures.Length; ++i) {
      if (textures[i].mainTexture != null) {
        // Unloading is done by texture name, and only for textures whose mainTexture has been
        // assigned.
        SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile(textures[i].mainTexture.name);
      }
    }
  }

  private void OnLoadNewItem(Texture2D responce, object storedData, bool final) {
    // A null response leaves the texture as it was.
    if (responce != null) {
      UITexture tex = (UITexture)storedData;
      tex.material = null;
      tex.mainTexture = responce;
    }
  }

  IEnumerator Reset() {
    yield return new WaitForEndOfFrame();
    _scrollGrid.Reposition();

    Debug.Log(this + " Enable : Reset - Items.size = " + mGridChildren.size.ToString());
    // The arrows show only when there are more than two icons, e.g. 2 items keep them hidden and 3
    // show them.
    if (mGridChildren.size > 2) {
      leftArrow.active = true;
      rightArrow.active = true;
    } else {
      leftArrow.active = false;
      rightArrow.active = false;
    }
  }

  private void OnOkay() {
    NavigationPanel.Navigate(gameObject.GetComponent<UIPanel>(), NavigationButton.NavigationType.DismissPanel);
  }

  private void OnMarket() {
  }

  private void OnDismiss() {
    SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("LevelUp", true);

    // After the readiness flag is restored, a review is requested only for players at level 4 or
    // above.
    if (SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Level >= 4) {
      SingletonMonoBehaviour<PlayerManager>.Instance.AskForReview();
    }
  }

  void CheckDiff(int dif, UILabel bonus, UILabel title, UISprite icon) {
    // A zero gain hides the label, the bonus text and the icon; any other value is written as "+ "
    // and the number, so -3 would show as "+ -3".
    if (dif == 0) {
      NGUITools.SetActive(title.gameObject, false);
      NGUITools.SetActive(bonus.gameObject, false);
      NGUITools.SetActive(icon.gameObject, false);
    } else {
      bonus.text = "+ " + dif;
    }
  }
}
