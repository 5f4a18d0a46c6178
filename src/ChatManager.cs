/*
 * Caches chat state from the game server: messages grouped by channel, the list of channel names,
 * a preview of new messages, and blocked users. Public methods send "Chat" and "Market" web calls.
 * The handlers registered in Init parse each successful reply into these caches and then raise the
 * matching event; failed replies are ignored. Fetching and posting both replace every channel's
 * messages with those in the reply. Chat avatar headshots are built once per distinct avatar
 * through DynamicTextureCombiner and shared by a reference count. GetChatAvatarTexture adds a
 * listener, ReleaseChatAvatarTexture removes it, and ClearUnusedChatAvatars frees entries whose
 * count has reached zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChatManager : SingletonMonoBehaviour<ChatManager> 
{
	/// <summary>
	/// Keyed by each message's Channel value as it arrives in a reply.
	/// </summary>
	private Dictionary<String, BetterList<ChatMessageModel>> mChatChannelMessages;
	private BetterList<PlayerModel> mBlockedUsers;
	/// <summary>
	/// Channel keys from the server mapped to their string values, rebuilt on each ListChannels
	/// reply.
	/// </summary>
	private Dictionary<string, string> mChannelList;
    private ChatPreviewModel mChatPreview;

    // Chat Avatar Handling
    private class ChatAvatarInfo
    {
        /// <summary>
        /// One shared headshot per avatar. referenceCount counts GetChatAvatarTexture calls that
        /// have not yet been matched by a release.
        /// </summary>
        public Texture2D avatarTexture;
        public int referenceCount;

        public event UpdateChatAvatarDelegate UpdateChatAvatar;

        /// <summary>
        /// Called by the combiner with each result and ignores isFinal, so it may run more than
        /// once. The previous texture is destroyed before it is replaced, so only the latest one is
        /// held, and then every listener is notified.
        /// </summary>
        public void OnCombineHeadshot(Texture2D combinedTexture, bool isFinal)
        {
            if(avatarTexture != null)
            {
                UnityEngine.Object.DestroyImmediate(avatarTexture);
                avatarTexture = null;
            }
            avatarTexture = combinedTexture;
            TriggerUpdate();
        }

        /// <summary>
        /// Does nothing until a texture has arrived, so a listener that subscribes early is
        /// notified later from OnCombineHeadshot.
        /// </summary>
        public void TriggerUpdate()
        {
            if(avatarTexture != null && UpdateChatAvatar != null)
            {
                UpdateChatAvatar(avatarTexture);
            }
        }
    }

    /// <summary>
    /// Uses AvatarImageModel's own comparer, so two instances that compare equal share one entry
    /// and one combine.
    /// </summary>
    private Dictionary<AvatarImageModel, ChatAvatarInfo> mChatAvatars = new Dictionary<AvatarImageModel, ChatAvatarInfo>(new AvatarImageModel.EqualityComparer());

    public delegate void UpdateChatDelegate();
    public event UpdateChatDelegate OnUpdateChat;

	public delegate void PostToChatDelegate();
	public event PostToChatDelegate OnPostToChat;

    public delegate void BuyChatTokensDelegate();
    public event BuyChatTokensDelegate OnBuyChatTokens;

    public delegate void ListChannelsDelegate();
    public event ListChannelsDelegate OnListChannels;

    public delegate void UpdatePreviewDelegate(ChatPreviewModel preview);
    public event UpdatePreviewDelegate OnUpdatePreview;

    public delegate void UpdateChatAvatarDelegate(Texture2D chatAvatarTexture);

    protected override void Init()
    {
        mChatChannelMessages = new Dictionary<string, BetterList<ChatMessageModel>>();
        mBlockedUsers = new BetterList<PlayerModel>();
        mChannelList = new Dictionary<string, string>();
        mChatPreview = new ChatPreviewModel();

        WebServiceManager.Instance.AddResponseHandler(UpdateChatHandler, "Chat", "GetPosts");
        WebServiceManager.Instance.AddResponseHandler(PostToChatHandler, "Chat", "Post");
        WebServiceManager.Instance.AddResponseHandler(BuyChatTokensHandler, "Market", "BuyChatTokens");
        WebServiceManager.Instance.AddResponseHandler(ListChannelsHandler, "Chat", "ListChannels");

        WebServiceManager.Instance.AddResponseHandler(UpdateChatPreviewHandler, "Chat", "PreviewChannel");
    }

    /// <summary>
    /// Unity calls this on both pause and resume. A resume outside the loading and login scenes,
    /// and outside the tutorial, requests a fresh preview of "global_chat".
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        // if app has resumed we can grab a preview message
        if(!paused &&
            SingletonMonoBehaviour<SceneManager>.Instance.CurrentLevel != "LoadingScene" &&
            SceneManager.Instance.CurrentLevel != "LoginScene" &&
            !TutorialManager.Instance.InTutorial)
        {
            UpdateChatPreview("global_chat");
        }
    }

    //PUBLIC FUNCTIONS
    /// <summary>
    /// if not available, returns null
    /// </summary>
    public BetterList<ChatMessageModel> GetChatMessages(string channelName)
    {
        if (mChatChannelMessages.ContainsKey(channelName))
        {
            return mChatChannelMessages[channelName];
        }
        else 
        {
            return null;
        }
    }

    public ChatPreviewModel GetPreviewMessage()
    {
        return mChatPreview;
    }

    public BetterList<PlayerModel> BlockedUsers
    {
        get
        {
            return mBlockedUsers;
        }
    }

    public Dictionary<string, string> ChannelList
    {
        get
        {
            return mChannelList;
        }
    }

    /// <summary>
    /// Each list is emptied before the dictionary is cleared, so a list a caller got earlier from
    /// GetChatMessages is emptied as well.
    /// </summary>
    private void ClearChat()
    {
		foreach (BetterList<ChatMessageModel> channelMessages in mChatChannelMessages.Values)
		{
			channelMessages.Clear();
		}
		mChatChannelMessages.Clear();
	}

    /// <summary>
    /// The first request for an avatar starts combining its clothing textures over the base images.
    /// It uses the headshot rectangle chosen by ModelId and a scale of 0.25. Later requests reuse
    /// the entry. The callback is then subscribed and called at once if a texture already exists;
    /// otherwise it fires when the combine finishes.
    /// </summary>
    public void GetChatAvatarTexture(AvatarImageModel chatAvatar, UpdateChatAvatarDelegate callback)
    {
        if(!mChatAvatars.ContainsKey(chatAvatar))
        {
            ChatAvatarInfo info = new ChatAvatarInfo();

            string baseFront = string.Empty;
            string baseBack = string.Empty;
            PlayerModel.SetBaseImages(chatAvatar.ModelId, ref baseFront, ref baseBack);

            string[] textures;
            chatAvatar.WornClothing.OrderedTextureNames(baseFront, out textures, true);
            // "A", "B" and "C" select HEADSHOT_UVRECT entries 0, 1 and 2. Any other id also uses
            // entry 2.
            if(chatAvatar.ModelId == "A")
            {
                DynamicTextureCombiner.Instance.CombineTextures(textures, baseBack, info.OnCombineHeadshot, PlayerModel.HEADSHOT_UVRECT[0], 0.25f);
            }
            else if(chatAvatar.ModelId == "B")
            {
                DynamicTextureCombiner.Instance.CombineTextures(textures, baseBack, info.OnCombineHeadshot, PlayerModel.HEADSHOT_UVRECT[1], 0.25f);
            }
            else if(chatAvatar.ModelId == "C")
            {
                DynamicTextureCombiner.Instance.CombineTextures(textures, baseBack, info.OnCombineHeadshot, PlayerModel.HEADSHOT_UVRECT[2], 0.25f);
            }
            else
            {
                DynamicTextureCombiner.Instance.CombineTextures(textures, baseBack, info.OnCombineHeadshot, PlayerModel.HEADSHOT_UVRECT[2], 0.25f);
            }

            // The entry is stored right after the combine starts, so a second request that arrives
            // before the result reuses it instead of combining again.
            mChatAvatars.Add(chatAvatar, info);
        }

        ChatAvatarInfo chatAvatarInfo = mChatAvatars[chatAvatar];
        chatAvatarInfo.UpdateChatAvatar += callback;
        chatAvatarInfo.referenceCount++;
        chatAvatarInfo.TriggerUpdate();
    }

    /// <summary>
    /// Only unsubscribes the callback and lowers the count; nothing is freed until
    /// ClearUnusedChatAvatars runs. An avatar with no entry is ignored.
    /// </summary>
    public void ReleaseChatAvatarTexture(AvatarImageModel chatAvatar, UpdateChatAvatarDelegate callback)
    {
        if(mChatAvatars.ContainsKey(chatAvatar))
        {
            ChatAvatarInfo chatAvatarInfo = mChatAvatars[chatAvatar];
            chatAvatarInfo.UpdateChatAvatar -= callback;
            chatAvatarInfo.referenceCount--;
        }
    }

    /// <summary>
    /// For each entry whose count is zero, the texture is destroyed and any pending combine is
    /// cancelled so OnCombineHeadshot cannot store a new one. The entry is then removed. Keys are
    /// gathered first and removed afterwards because the dictionary cannot change while its keys
    /// are being enumerated.
    /// </summary>
    public void ClearUnusedChatAvatars()
    {
        BetterList<AvatarImageModel> removeList = new BetterList<AvatarImageModel>();
        foreach(AvatarImageModel model in mChatAvatars.Keys)
        {
            ChatAvatarInfo chatAvatarInfo = mChatAvatars[model];
            if(chatAvatarInfo.referenceCount == 0)
            {
                if(chatAvatarInfo.avatarTexture != null)
                {
                    UnityEngine.Object.DestroyImmediate(chatAvatarInfo.avatarTexture);
                }
                DynamicTextureCombiner.Instance.CancelCombine(chatAvatarInfo.OnCombineHeadshot);
                removeList.Add(model);
            }
        }

        for(int i = 0; i < removeList.size; ++i)
        {
            mChatAvatars.Remove(removeList[i]);
        }
    }

    //INTERNAL FUNCTIONS
	private void SerializePreview(WebServiceResponseModel response, DateTime timestamp)
	{
		mChatPreview.SerializeFrom(response, timestamp);
	}

    /// <summary>
    /// Each reply entry becomes a new message appended to its channel's list. A channel's list is
    /// created when its first message arrives, and order within a channel follows the reply.
    /// </summary>
    private void SerializeChat(WebServiceResponseModel response, DateTime timestamp)
	{
        BetterList<WebServiceResponseModel> chat = response.GetArray<WebServiceResponseModel>("chat");
		for(int i = 0; i < chat.size; ++i)
		{
			ChatMessageModel message = new ChatMessageModel();
			message.SerializeFrom(chat[i], timestamp);

			if (!mChatChannelMessages.ContainsKey(message.Channel))
			{
				mChatChannelMessages.Add(message.Channel, new BetterList<ChatMessageModel>());
			}

			mChatChannelMessages[message.Channel].Add(message);
        }
	}

    /// <summary>
    /// Every key of the "channels" object becomes a key here with its string value; the earlier
    /// contents are cleared first.
    /// </summary>
    private void SerializeChannels(WebServiceResponseModel response, DateTime timestamp)
	{
        WebServiceResponseModel channelResponse = response.GetSubResponse("channels");

		mChannelList.Clear();
		for (int i = 0; i < channelResponse.Keys.Count; i++)
		{
			mChannelList.Add((string)channelResponse.Keys[i], channelResponse.GetString((string)channelResponse.Keys[i]));
		}
	}

	//WEB SERVICE CALLS
	public void UpdateChat(string channel)
	{
        WebServiceManager.Instance.CallWebService("Chat", "GetPosts", "channel", channel);
    }

    /// <summary>
    /// Asks for messages since a point in time. It uses PlayerManager's LastChatViewed when that is
    /// set. Otherwise it uses seconds and microseconds saved in PlayerPrefs, where missing keys
    /// read as 0, and it sends 0 and 0 if the saved seconds are negative.
    /// </summary>
    public void UpdateChatPreview(string channel)
    {
        if (PlayerManager.Instance.LastChatViewed == null)
        {
            int sec = 0;
            int micro = 0;
            if (PlayerPrefs.GetInt("ChatSeconds") >= 0)
            {
                sec = PlayerPrefs.GetInt("ChatSeconds");
                micro = PlayerPrefs.GetInt("ChatMicros");
            }
            WebServiceManager.Instance.CallWebService("Chat", "PreviewChannel", false, "channel", channel, "since_s", sec.ToString(), "since_u", micro.ToString());
        }
        else
        {
            WebServiceManager.Instance.CallWebService("Chat", "PreviewChannel", false, "channel", channel, "since_s", PlayerManager.Instance.LastChatViewed.Seconds.ToString(), "since_u", PlayerManager.Instance.LastChatViewed.Micros.ToString());
        }
    }

	public void PostToChat(string channel, string message)
	{
        WebServiceManager.Instance.CallWebService("Chat", "Post", "channel", channel, "message", message);
	}

    public void BuyChatTokens(int packageId)
    {
        WebServiceManager.Instance.CallWebService("Market", "BuyChatTokens", "package_id", packageId.ToString());
    }

    public void ListChannels()
    {
        WebServiceManager.Instance.CallWebService("Chat", "ListChannels");
    }



    // Handler Functions
    public void UpdateChatHandler(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        if(success)
        {
            // The whole cache is replaced, so channels that are not in this reply lose their
            // messages.
            ClearChat();
            SerializeChat(response, timestamp);

            if(OnUpdateChat != null)
            {
                OnUpdateChat();
            }
        }
    }

    public void PostToChatHandler(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        if(success)
        {
            // The post reply is parsed the same way as a fetch and also replaces the whole cache.
            ClearChat();
            SerializeChat(response, timestamp);

            if(OnPostToChat != null)
            {
                OnPostToChat();
            }
        }
    }

    public void BuyChatTokensHandler(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        if(success)
        {
            if(OnBuyChatTokens != null)
            {
                OnBuyChatTokens();
            }
        }
    }

    public void ListChannelsHandler(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        if(success)
        {
            SerializeChannels(response, timestamp);

            if(OnListChannels != null)
            {
                OnListChannels();
            }
        }
    }

    public void UpdateChatPreviewHandler(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        if(success)
        {
            SerializePreview(response, timestamp);

            // Listeners are told only when the reply actually carried a message preview.
            if(mChatPreview.MessagePreview != null && OnUpdatePreview != null)
            {
                OnUpdatePreview(mChatPreview);
            }
        }
    }

}
