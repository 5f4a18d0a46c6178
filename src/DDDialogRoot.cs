using UnityEngine;
using System.Collections;

public class DDDialogRoot : MonoBehaviour {
	public UILabel NameLabel;
	public UILabel DialogLabel;
	public UITexture leftCharTexture;
	public UITexture rightCharTexture;
	public UIFont regularFont;
	public UIFont italicFont;
	
	private DDCharAnim AnimLeft;
	private DDCharAnim AnimRight;
	
	public int index = -1;
	private DialogueModel mDialogue;
	private string mCurrentChar = string.Empty;
	private Texture2D mPlayerAvatarTexture;
	/// <summary>
	/// The portrait the player avatar should fill; UpdatePlayerAvatar draws into it when the avatar
	/// arrives later.
	/// </summary>
	private UITexture mPlayerDialogueTexture;
	private Vector3 scaledCharacterOffset;
	private bool mCharChanged;
	/// <summary>
	/// Each non-player line adds its image name, so an image used on several lines is listed, and
	/// unloaded, once per line.
	/// </summary>
	private BetterList<string> mLoadedTextures = new BetterList<string>();	// Character Portraits
	
	// Use this for initialization
	void Start () {
		SingletonMonoBehaviour<MissionManager>.Instance.OnScript +=PlayDialogue;
		ClearContent();
		
		AnimLeft = leftCharTexture.GetComponent<DDCharAnim>();
		AnimRight = rightCharTexture.GetComponent<DDCharAnim>();
	}
	
	/// <summary>
	/// Unloads textures that this UI uses in memory.
	/// </summary>
	private void UnloadTextures() {
		for (int i = 0; i < mLoadedTextures.size; ++i) {
			SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile(mLoadedTextures[i], false, null);
		}
		mLoadedTextures.Clear();
		
		// Release the player avatar
		if (mPlayerAvatarTexture != null) {
			// Gives back the avatar the player model holds and stops listening for it, so the next
			// player line requests it again.
			SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.ReleaseAvatarFull();
			SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.OnUpdateAvatarFull -= UpdatePlayerAvatar;
			mPlayerAvatarTexture = null;
		}

		mPlayerDialogueTexture = null;
	}
	
	private void UpdatePlayerAvatar(PlayerModel player, Texture2D texture) {
		mPlayerAvatarTexture = texture;
		SetPlayerDialogueTexture();
	}
	
	private void SetPlayerDialogueTexture() {
		// Null unless the current line is a player line, so an avatar that arrives late is kept
		// but not drawn.
		if(mPlayerDialogueTexture != null) {
			mPlayerDialogueTexture.material = null;
			mPlayerDialogueTexture.mainTexture = mPlayerAvatarTexture;
			mPlayerDialogueTexture.MakePixelPerfect();
		}
	}
	
	/* =======================
	 * 			Events
	 * ======================= 
	 */
	
	private void OnDestroy() {
		SingletonMonoBehaviour<MissionManager>.Instance.OnScript -= PlayDialogue;
		UnloadTextures();
	}
	
	private void PreNavigate() {
		ClearContent();
	}
	
	void OnDismiss() {
		AnimLeft.ResetPosition();
		AnimRight.ResetPosition();
		UnloadTextures();
		// Lets MissionManager continue its script once the dialogue panel is gone.
		SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("System", true);
	}
	
	private IEnumerator DelayedReady() {
		yield return new WaitForSeconds(1.0f);
		SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("System", true);
	}
	
	private void OnNavigate() {
		mCurrentChar = string.Empty;
		// The empty name makes the first line count as a change of speaker.
		index = -1;
		OnNext();
	}
	
	public void PlayDialogue(ScriptOperationModel scriptOperation) {
		if (scriptOperation.Operation == ScriptOperationModel.ScriptOperation.Dialogue && scriptOperation.Dialogue != null) {
			mDialogue = scriptOperation.Dialogue;
			NavigationPanel.Navigate(GetComponent<UIPanel>(), NavigationButton.NavigationType.ShowPanelOnTop, true);
		}
	}
	
	/*
	 * PlayIndex
	 * Play a line in the Dialogue
	 */
	private void PlayIndex() {
		// Cleared first so a pending avatar can only land on a portrait chosen for a player line
		// below.
		mPlayerDialogueTexture = null;
		
		if (index < mDialogue.NumLines) {
			// Names compare in lower case, so a change of case alone is not a new speaker.
			if(mCurrentChar == mDialogue[index].Character.ToLower()) {
				mCharChanged = false;
			}
			else {
				mCharChanged = true;
				mCurrentChar = mDialogue[index].Character.ToLower();
			}
			
			// Special Case Narrator
			if(mDialogue[index].Character.ToLower() == "narrator") {
				NameLabel.text = string.Empty;
				DialogLabel.font = italicFont;
				AnimLeft.ResetPosition();
				AnimRight.ResetPosition();
			}
			else {
				// Special Case Player
				if(mDialogue[index].Character.ToLower() == "player") {
					NameLabel.text = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Name;
					
					// Get Full Player Avatar
					if (mPlayerAvatarTexture == null) {
						// Requested only when no avatar is held yet; UpdatePlayerAvatar shows it
						// on arrival.
						SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.OnUpdateAvatarFull += UpdatePlayerAvatar;
						SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.GetAvatarFull();
					}
					
					if(mDialogue[index].Position == DialogueLineModel.DialoguePosition.Left) {
						mPlayerDialogueTexture = leftCharTexture;
						AnimLeft.AdjustSize(true);
					}
					else {
						mPlayerDialogueTexture = rightCharTexture;
						AnimRight.AdjustSize(true);
					}
					
					// In the case where we already have the avatar, set it right away
					if (mPlayerAvatarTexture != null) {
						SetPlayerDialogueTexture();
					}
				}
				else {
					NameLabel.text = mDialogue[index].HasDisplayName ? mDialogue[index].DisplayName : mDialogue[index].Character;
					
					if(mDialogue[index].Position == DialogueLineModel.DialoguePosition.Left) {
						// The target UITexture goes along as stored data, and
						// OnLoadCharacterTexture puts the loaded texture into it.
						SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile(mDialogue[index].Image, string.Empty, "Textures/Dialogue", OnLoadCharacterTexture, leftCharTexture, false);
						AnimLeft.AdjustSize(false);
					}
					else {
						SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile(mDialogue[index].Image, string.Empty, "Textures/Dialogue", OnLoadCharacterTexture, rightCharTexture, false);
						AnimRight.AdjustSize(false);
					}
					mLoadedTextures.Add(mDialogue[index].Image);
				}
				
				// Character positioning
				if(mDialogue[index].Position == DialogueLineModel.DialoguePosition.Left) {
					// Running animations
					if(mCharChanged) {
						AnimLeft.OnHide();
					}
					AnimLeft.OnShow();
					AnimRight.OnHide();
				}
				else {
					// Running animations
					if(mCharChanged) {
						AnimRight.OnHide();
					}
					AnimLeft.OnHide();
					AnimRight.OnShow();
				}
			}
			
			// Character Text
			DialogLabel.text = mDialogue[index].Text;
		}
	}
	
	
	private void OnLoadCharacterTexture(Texture2D response, object storedData, bool final) {
		if(response != null) {
			// storedData is the UITexture passed from PlayIndex; a null response leaves the
			// portrait unchanged.
			UITexture tex = (UITexture)storedData;
			tex.material = null;
			tex.mainTexture = response;
			tex.MakePixelPerfect();
		}
	}
	
	/*
	 * OnNext
	 * Go to next line in dialogue
	 */
	private void OnNext() {
		// Example: with three lines, index 2 becomes 3, past the end, so the panel is dismissed
		// and both portraits hide.
		index++;
		ClearContent();
		
		if (index < mDialogue.NumLines) {
			PlayIndex();
		}
		else {
			NavigationPanel.Navigate(GetComponent<UIPanel>(), NavigationButton.NavigationType.DismissPanel, true);
			AnimLeft.OnHide();
			AnimRight.OnHide();
		}
	}
	
	private void OnBack() {
		index--;
		
		if (index >= 0) {
			PlayIndex();
		}
		else {
			NavigationPanel.Navigate(GetComponent<UIPanel>(), NavigationButton.NavigationType.DismissPanel, true);
			AnimLeft.OnHide();
			AnimRight.OnHide();
		}
	}
	
	private void ClearContent() {
		NameLabel.text = string.Empty;
		DialogLabel.text = string.Empty;
		// Puts back the regular font that narrator lines swap for italics.
		DialogLabel.font = regularFont;
	}
}
