/*
 * Fills a list cell for one player: name and level, title and rank icon, haven location, and
 * colour-coded health. It subscribes to the player's headshot event before requesting the
 * headshot. Rebinding or destroying the cell releases the previous player's headshot and removes
 * the handler. Tapping the arrow opens the shared commands popup with a chosen subset of buttons.
 */
using UnityEngine;

public class DDPlayerCell : MonoBehaviour {
  [SerializeField] private UILabel topLabel;
  [SerializeField] private UILabel titleLabel;
  [SerializeField] private UITexture titleIcon;
  [SerializeField] private UILabel middleLabel;
  [SerializeField] private UILabel bottomLabel;
  [SerializeField] private UITexture avatarImage;
  public UIDragPanelContents panelContents;
  private PlayerModel mPlayer;
  private TitleModel mTitle;

  public AudioSource clickSound;

  // methods
  public void UpdatePlayerCell(PlayerModel playerModel) {
    // The old player's headshot is released and its handler removed, so the old model no longer
    // writes into this cell.
    if (mPlayer != null) {
      mPlayer.ReleaseAvatarHeadshot();
      mPlayer.OnUpdateAvatarHeadshot -= UpdateAvatarTexture;
      mPlayer = null;
    }

    mPlayer = playerModel;
    if (mPlayer.Title != null) {
      mTitle = mPlayer.Title;

      titleLabel.text = mTitle.Name;

      if (mTitle.RankImage != string.Empty) {
        // The rank icon loads asynchronously into titleIcon through OnLoadIconTexture, and an
        // empty rank image hides the icon instead.
        SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile(mTitle.RankImage, string.Empty, string.Empty, OnLoadIconTexture, titleIcon, false);
      } else {
        NGUITools.SetActive(titleIcon.gameObject, false);
      }
    } else {
      titleLabel.text = string.Empty;
      mTitle = null;
    }

    topLabel.text = playerModel.Name + " [" + playerModel.Level.ToString() + "] ";

    if (playerModel.Haven != null && playerModel.Haven.Location != null) {
      middleLabel.text = playerModel.Haven.Location.Name;
    } else {
      middleLabel.text = string.Empty;
    }

    // Red when health is below max and green when full, e.g. 40 of 50 gives "Health:
    // [ff2f2f]40/50".
    bottomLabel.text = "Health: "
        + (playerModel.Health < playerModel.HealthMax ? "[ff2f2f]" : "[75ff45]")
        + playerModel.Health.ToString() + "/" + playerModel.HealthMax.ToString();

    // The handler is attached before the request so that a headshot delivered from
    // GetAvatarHeadshot reaches UpdateAvatarTexture.
    playerModel.OnUpdateAvatarHeadshot += UpdateAvatarTexture;
    playerModel.GetAvatarHeadshot();
  }

  void OnDestroy() {
    // The rank image is unloaded under the same non-empty condition used to load it.
    if (mTitle != null && mTitle.RankImage != string.Empty) {
      SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile(mTitle.RankImage);
      mTitle = null;
    }

    if (mPlayer != null) {
      mPlayer.ReleaseAvatarHeadshot();
      mPlayer.OnUpdateAvatarHeadshot -= UpdateAvatarTexture;
      mPlayer = null;
    }
  }

  private void UpdateAvatarTexture(PlayerModel player, Texture2D texture) {
    avatarImage.material = null;
    avatarImage.mainTexture = texture;
    avatarImage.uvRect = DynamicTextureCombiner.UNIT_UVRECT;
  }

  // Cell Interaction
  void OnClickArrow(GameObject sender) {
    DDPlayerCommandsPopup commandsPopup = DDPlayerCommandsPopup.Show(mPlayer);
    // Every button is hidden first, then only the ones wanted here are enabled; Battle and Friend
    // stay hidden.
    commandsPopup.SetAllActive(false);

    commandsPopup.SetActive(commandsPopup.blockButton, true);
    // Haven is offered only when the current player has a haven and it differs from this player's.
    commandsPopup.SetActive(commandsPopup.havenButton, mPlayer.Haven != SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven
        && SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven != null);
    commandsPopup.SetActive(commandsPopup.healButton, true);
    commandsPopup.SetActive(commandsPopup.hireButton, true);
    commandsPopup.SetActive(commandsPopup.profileButton, true);
    commandsPopup.SetActive(commandsPopup.whisperButton, true);

    clickSound.Play();
  }

  void OnLoadIconTexture(Texture2D response, object storedData, bool final) {
    if (response == null) {
      return;
    }

    UITexture tex = storedData as UITexture;
    tex.material = null;
    tex.mainTexture = response;
  }
}
