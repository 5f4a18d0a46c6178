using UnityEngine;

public class DDChatCell : MonoBehaviour
{
	// The reference to the background texture that changes with each item
	public UISlicedSprite Background;
	// The name text of the player
	public UILabel PlayerName;
    // The title of the player
    public UILabel PlayerTitle;
    // Title icon of the player
    public UITexture titleIcon;
	// The name of the player's haven guild
	public UILabel Guild;
	// The message that the player posted
	public UILabel Message;
	// The date stamp of when the message was posted
	public UILabel Timestamp;
	// The dynamic image of the player's avatar
	public UITexture Avatar;
	// The default icon indicating the avatar
	public UISprite Icon;
	// The frame that wraps around the avatar
	public UISprite Frame;
	// Reference to the model of the message
	private ChatMessageModel mChatMessage;
    /// <summary>
    /// The title whose rank image is currently loaded, kept so the image can be unloaded when the
    /// cell is reused or disabled.
    /// </summary>
    private TitleModel mTitle;

    private UIAnchor nameAnchor;
    private float nameOffset;
    private UIAnchor titleAnchor;
    private float titleOffset;
    private UIAnchor havenAnchor;
    private float havenOffset;
    private float messageOffset;
	
    /// <summary>
    /// Records each label's original anchor x offset, so SetData can switch between the layout with
    /// a title icon and the one without.
    /// </summary>
    private void Awake()
    {
        nameAnchor = PlayerName.GetComponent<UIAnchor>();
        if (nameAnchor != null)
        {
            nameOffset = nameAnchor.absoluteOffset.x;
        }
        titleAnchor = PlayerTitle.GetComponent<UIAnchor>();
        if (titleAnchor != null)
        {
            titleOffset = titleAnchor.absoluteOffset.x;
        }
        havenAnchor = Guild.GetComponent<UIAnchor>();
        if (havenAnchor != null)
        {
            havenOffset = havenAnchor.absoluteOffset.x;
        }
        // Without a title icon, the name, title and guild all use the message's x offset.
        UIAnchor messageAnchor = Message.GetComponent<UIAnchor>();
        if (messageAnchor != null)
        {
            messageOffset = messageAnchor.absoluteOffset.x;
        }
    }

    private void OnDisable()
    {
        // unload the title icon texture
        if (mTitle != null && mTitle.RankImage != string.Empty)
        {
            // Releases the icon when the cell is disabled, so the loaded file is not held while
            // the cell is hidden.
            SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile(mTitle.RankImage, false);
            mTitle = null;
        }
    }

    // Arranges the data structures to display the results in the cell
    public void SetData(ChatMessageModel chatMessage, int index)
    {
        // unload the title icon texture
        if (mTitle != null && mTitle.RankImage != string.Empty)
        {
            // Cells are reused for other messages, so the previous title's image is unloaded
            // before a new one is loaded.
            SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile(mTitle.RankImage, false);
            mTitle = null;
        }


        if (chatMessage.Player.Title != null)
        {
            mTitle = chatMessage.Player.Title;
            PlayerTitle.text = mTitle.Name;
            if (mTitle.RankImage != string.Empty)
            {
                // The load is asynchronous. titleIcon is passed as the stored data that
                // OnLoadIconTexture draws into.
                SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile(mTitle.RankImage, string.Empty, string.Empty, OnLoadIconTexture, titleIcon, false);
            }                
        }
        else
        {
            mTitle = null;
            PlayerTitle.text = string.Empty;
        }

        // Checks to see if there is a style object and displays that, otherwise uses an alternating color palette
        if (chatMessage.StyleDict != null)
        {
            Background.GetComponent<UISlicedSprite>().color = UnityHelper.HexToColor(chatMessage.StyleDict.Background);
            // The style's colour is inserted as an NGUI colour tag in front of the name.
            PlayerName.text = "["+chatMessage.StyleDict.Colour+"]" + chatMessage.Player.Name;
		}
		else
		{
			// Without a style, rows alternate by index: even rows get the 0.16 grey and odd rows
			// the 0.25 grey.
			Background.GetComponent<UISlicedSprite>().color = (index%2 == 0) ? new Color(0.16f, 0.16f, 0.16f) : new Color(0.25f, 0.25f, 0.25f);
			PlayerName.text = "[F8F6A2]" + chatMessage.Player.Name;
        }
		
		Message.text = chatMessage.Text;
		// Uses 12-hour hours and "t", the first letter of the AM/PM designator, so the time part
		// reads like 03:05:09P.
		Timestamp.text = chatMessage.Timestamp.ToString("MM-dd   hh:mm:sst");

		if (chatMessage.HavenName != null){
			Guild.text = chatMessage.HavenName;
		}else{
			Guild.text = string.Empty;
		}

        PlayerName.enabled = true;
        Guild.enabled = true;
        Message.enabled = true;
        Timestamp.enabled = true;

		// Update or request the player's headshot
		if (PlayerModel.UseS3AvatarSystem())
		{
			// Unhooks the previous message's player first, so their headshot cannot overwrite this
			// cell later, and releases that headshot.
			if (mChatMessage != null)
			{
				mChatMessage.Player.OnUpdateAvatarHeadshot -= UpdateAvatarHeadshot;
				mChatMessage.Player.ReleaseAvatarHeadshot();
			}
            mChatMessage = chatMessage;
			mChatMessage.Player.OnUpdateAvatarHeadshot += UpdateAvatarHeadshot;
			mChatMessage.Player.GetAvatarHeadshot();
		}
		else
		{
			if (mChatMessage != null)
			{
				// Releases the previous message's avatar with the same callback it was requested
				// with.
				SingletonMonoBehaviour<ChatManager>.Instance.ReleaseChatAvatarTexture(mChatMessage.ChatAvatar, UpdateAvatarTexture);
			}
			mChatMessage = chatMessage;
			SingletonMonoBehaviour<ChatManager>.Instance.GetChatAvatarTexture(mChatMessage.ChatAvatar, UpdateAvatarTexture);
		}

        // A title counts here only if it has a rank image. This must agree with the load condition
        // above.
        bool hasTitle = chatMessage.Player.Title != null && chatMessage.Player.Title.RankImage != string.Empty;
        // Requires a UIAnchor on PlayerName, PlayerTitle and Guild. Awake only reads the offsets
        // when an anchor is present.
        nameAnchor.absoluteOffset.x = hasTitle ? nameOffset : messageOffset;
        titleAnchor.absoluteOffset.x = hasTitle ? titleOffset : messageOffset;
        havenAnchor.absoluteOffset.x = hasTitle ? havenOffset : messageOffset;
        
        NGUITools.SetActive(titleIcon.gameObject, hasTitle);
	}

	/// <summary>
	/// Handler for the instance update of the player's avatar texture
	/// </summary>
	/// <param name="player">The player.</param>
	/// <param name="texture">Texture.</param>
	private void UpdateAvatarHeadshot(PlayerModel player, Texture2D texture)
	{
		Avatar.material = null;
		Avatar.mainTexture = texture;
		Avatar.uvRect = DynamicTextureCombiner.UNIT_UVRECT;
	}

	/// <summary>
	/// Handler for the instance callback to update the image on the player's avatar frame
	/// </summary>
	private void UpdateAvatarTexture(Texture2D texture)
	{
		Avatar.material = null;
		Avatar.mainTexture = texture;
		Avatar.uvRect = DynamicTextureCombiner.UNIT_UVRECT;
	}

	/// <summary>
	/// Callback to display the appropriate commands of the player that was tapped in the chat grid
	/// </summary>
	/// <param name="sender">Sender.</param>
	private void OnCellClick(GameObject sender)
	{
		// Tapping your own message opens no popup.
		if (mChatMessage.Player.Id != SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Id)
		{
			// Create the popup player commands
			DDPlayerCommandsPopup playerPopup = DDPlayerCommandsPopup.Show(mChatMessage.Player);
			// All commands are hidden first, and then only the ones listed below are turned on.
			playerPopup.SetAllActive(false);

			// Toggle the appropriate visibility of commands
			playerPopup.SetActive(playerPopup.blockButton, true);
			// The haven command is considered only when the current player has a haven, and it is
			// shown only when the other player's haven differs.
			if (SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven != null)
				playerPopup.SetActive(playerPopup.havenButton, mChatMessage.Player.Haven != SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven);
			playerPopup.SetActive(playerPopup.healButton, true);
			playerPopup.SetActive(playerPopup.hireButton, true);
			playerPopup.SetActive(playerPopup.profileButton, true);
			playerPopup.SetActive(playerPopup.whisperButton, true);
		}
	}

    private void OnLoadIconTexture(Texture2D response, object storedData, bool final)
    {
        // A null response leaves the current icon in place.
        if (response == null)
        {
            return;
        }
        // storedData must be the UITexture that was passed to LoadFile.
        UITexture texture = storedData as UITexture; 
        texture.material = null;
        texture.mainTexture = response;
    }
}
