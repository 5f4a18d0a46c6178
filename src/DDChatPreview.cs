/*
 * Keeps a small preview of the global chat on screen. Once a session exists it asks ChatManager
 * for a "global_chat" preview, then asks again every two minutes, and ChatManager answers through
 * the OnUpdatePreview event. Each answer sets the new-message count and passes the latest message
 * to ChatUpdate. ChatUpdate fills the name and text labels and loads the sender's avatar by one of
 * two paths, chosen by PlayerModel.UseS3AvatarSystem. The message whose avatar is held is kept in
 * mChatMessage so it can be released when replaced and again in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class DDChatPreview : MonoBehaviour
{
    [SerializeField] private UILabel PlayerName;
    [SerializeField] private UILabel Message;
    [SerializeField] private UITexture Avatar;
    [SerializeField] private UILabel NewMessages;
    
    /// <summary>
    /// Message whose avatar is currently held; it stays null until the first preview with a message
    /// arrives.
    /// </summary>
    private ChatMessageModel mChatMessage;
    private float mTimer;
    private bool mStarted = false;
    /// <summary>
    /// Seconds between refresh requests; mTimer counts up to this value.
    /// </summary>
    private float mTimeToRefresh = 120.0f;

    void OnDestroy()
    {
        // Releases the avatar through the same path ChatUpdate used to get it, and unhooks the
        // headshot handler so a late texture is not applied after destruction.
        if(mChatMessage != null)
        {
            if (PlayerModel.UseS3AvatarSystem())
            {
                mChatMessage.Player.OnUpdateAvatarHeadshot -= UpdateAvatarHeadshot;
                mChatMessage.Player.ReleaseAvatarHeadshot();
            }
            else
            {
                SingletonMonoBehaviour<ChatManager>.Instance.ReleaseChatAvatarTexture(mChatMessage.ChatAvatar, UpdatePreviewAvatarTexture);
            }
        }
    }

	void OnEnable () 
	{
	    SingletonMonoBehaviour<ChatManager>.Instance.OnUpdatePreview += OnUpdatePreview;
        // With a session already running the preview starts at once; otherwise InitPreview waits
        // for OnStartSession and ignores the session it is given.
        if (SingletonMonoBehaviour<SessionManager>.Instance.CurrentSession != null) InitPreview(null);
        else SingletonMonoBehaviour<SessionManager>.Instance.OnStartSession += InitPreview; 
	}

    private System.Collections.IEnumerator LoopPreview()
    {
        while (SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer == null)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    private void InitPreview(SessionModel session)
    {
        SingletonMonoBehaviour<ChatManager>.Instance.UpdateChatPreview("global_chat");
        // Update does nothing until this flag is set.
        mStarted = true;
    }
	
	void OnDisable()
	{
	    SingletonMonoBehaviour<ChatManager>.Instance.OnUpdatePreview -= OnUpdatePreview;
	    SingletonMonoBehaviour<SessionManager>.Instance.OnStartSession -= InitPreview; 
	}

    private void OnUpdatePreview(ChatPreviewModel preview)
    {
        NewMessages.text = preview.NewCount + " NEW MESSAGES";
        ChatUpdate(preview.MessagePreview);
    }

	void Update () 
	{
        if (!mStarted) return;
	    if (Time.deltaTime < 0f) return;
        mTimer += Time.deltaTime;
        // Surplus time past the threshold is dropped: with 0.05 s frames mTimer reaches 120.0, a
        // request goes out, and the timer restarts from 0 with nothing carried over.
        if (mTimer >= mTimeToRefresh)
        {
            mTimer = 0f;
            SingletonMonoBehaviour<ChatManager>.Instance.UpdateChatPreview("global_chat");
        }
    }
	
	private void ChatUpdate(ChatMessageModel message)
	{
        if (message != null)
        {
            Message.text = message.Text;
	        if (PlayerModel.UseS3AvatarSystem())
	        {
                // The previous sender's headshot is released and its handler removed before the
                // new one is hooked. Only one headshot is held at a time, and a late callback from
                // the old player cannot overwrite the new avatar.
                if(mChatMessage != null)
                {
                    mChatMessage.Player.OnUpdateAvatarHeadshot -= UpdateAvatarHeadshot;
                    mChatMessage.Player.ReleaseAvatarHeadshot();
                }

	            mChatMessage = message;
	            mChatMessage.Player.OnUpdateAvatarHeadshot += UpdateAvatarHeadshot;
                mChatMessage.Player.GetAvatarHeadshot();
	        }
            else
	        {
                if(mChatMessage != null)
                {
                    SingletonMonoBehaviour<ChatManager>.Instance.ReleaseChatAvatarTexture(mChatMessage.ChatAvatar, UpdatePreviewAvatarTexture);
                }

                mChatMessage = message;
                SingletonMonoBehaviour<ChatManager>.Instance.GetChatAvatarTexture(mChatMessage.ChatAvatar, UpdatePreviewAvatarTexture);
            }
		  
			// NGUI reads a leading [RRGGBB] tag as the text colour; messages without a style
			// dictionary get the fixed fallback tag.
			if(message.StyleDict != null)
			{
				PlayerName.text = "[" + message.StyleDict.Colour + "]" + message.Player.Name;
			}
			else
			{
				PlayerName.text = "[F8F6A2]" + message.Player.Name;
			}
		}
	}

    private void UpdateAvatarHeadshot(PlayerModel player, Texture2D texture)
    {
        Avatar.material = null;
        Avatar.mainTexture = texture;
        Avatar.uvRect = DynamicTextureCombiner.UNIT_UVRECT;
    }

    private void UpdatePreviewAvatarTexture(Texture2D texture)
    {
        Avatar.material = null;
        Avatar.mainTexture = texture;
        Avatar.uvRect = DynamicTextureCombiner.UNIT_UVRECT;
    }
}
