using System;
using System.Collections.Generic;
using UnityEngine;

public class DDChatPanRoot : MonoBehaviour
{
	// Title of chat that shows up at the top of the chat
	public UILabel _channelTitle, _charCount, _tokenCost, _chatInput, _postButton, _pleaseBeRespectful, _helpButton;
	// Label that displays over the select channels button at the bottom of the screen
	public UILabel _channelNameGlowing, _selectChannel;
	// Label that displays the number of tokens the player has
	public UILabel _tokenCount, _chatTokens, _purchaseMore, _hideButton;
	// Button for when the player wants to change what chat they are on
	public GameObject _selectChannelButton;
	// Non rooted panel that displays a popover with the list of available chat channels
	public DDPopover _channelPopover;
	// Inputs the message into the field
	public UIInput _chatInputField;
	// Grid that displays all of the loaded chat items
	public DDChatScroller _chatScroller;

	// Flag indicating that a post to chat is currently occuring
	private bool mPosting;
	// The text string that is entered into the posting field
	private string mInputText = string.Empty;
	// flag indicating that the input has at least one character
	private bool mIsTextEntered;
	// flag ignoring the first newline when entering chat
	private bool mIgnoreNextEnter;
	// maximum number of characters allowed in the input box
	private int mMaxCharCount = 140;
	// keeps track of the currently active chat channel
	private string mCurrentChannel = "global_chat";

    /// <summary>
    /// ReadyToNavigate stays false from PreNavigate until the first chat update arrives.
    /// </summary>
    public NavigationProperties navProps;

	/// <summary>
	/// Function called before any other functions in-game
	/// </summary>
	private void Awake()
	{
		// Turn off the channel popover on loaded chat
		NGUITools.SetActive(_channelPopover.gameObject, false);
	}

    private void PreNavigate()
    {
        // Navigation is held until HandleChatManagerInstanceOnUpdateChat sets the flag back to
        // true.
        navProps.ReadyToNavigate = false;
        NGUITools.SetActive(_channelPopover.gameObject, false);

        // subscribes the chat handling for when the chat manager has loaded and confirmed results
        SingletonMonoBehaviour<ChatManager>.Instance.OnUpdateChat += HandleChatManagerInstanceOnUpdateChat;
        // subscribes to the update results when a new post is entered
        SingletonMonoBehaviour<ChatManager>.Instance.OnPostToChat += ChatResponse;
        // a failed post ends the wait for its response too
        WebServiceManager.Instance.AddResponseHandler(PostResponse, "Chat", "Post");
        // subscribes to the update token function
        SingletonMonoBehaviour<ChatManager>.Instance.OnBuyChatTokens += UpdateTokens;
        // subscribes to close channel entering function
        SingletonMonoBehaviour<ChatManager>.Instance.OnListChannels += ListChannelsResponse;


        // Updates the maximum number of characters per message
        mMaxCharCount = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["CHAT_MAX_LENGTH"].IntValue;

        // Turn off the posting flag
        mPosting = false;
        // Refresh the Chat channel
        UpdateChat();

        // Growls for "Chat" are switched off while this panel is open. OnDismiss switches them
        // back on.
        SingletonMonoBehaviour<PlayerManager>.Instance.GrowlReady("Chat", false);
    }

    /// <summary>
    /// Function called when the object is turned off
    /// </summary>
    private void OnDismiss()
    {
        // Every handler added in PreNavigate must be removed here. ChatManager is a singleton, so
        // a leftover handler would keep firing on a dismissed panel and stack up on the next
        // visit.
        mPosting = false;

        // unsubscribes from the update chat log function in the manager
        SingletonMonoBehaviour<ChatManager>.Instance.OnUpdateChat -= HandleChatManagerInstanceOnUpdateChat;
        // unsubscribes from the post chat log function in the manager
        SingletonMonoBehaviour<ChatManager>.Instance.OnPostToChat -= ChatResponse;
        WebServiceManager.Instance.RemoveResponseHandler(PostResponse, "Chat", "Post");
        // unsubscribes to the update token function
        SingletonMonoBehaviour<ChatManager>.Instance.OnBuyChatTokens -= UpdateTokens;
        // unsubscribes to close channel entering function
        SingletonMonoBehaviour<ChatManager>.Instance.OnListChannels -= ListChannelsResponse;
        
        SingletonMonoBehaviour<PlayerManager>.Instance.GrowlReady("Chat", true);
    }
    
    /// <summary>
    /// Function called after all Awake functions have been called
    /// </summary>
    private void Start()
    {
        // Display the remaining number of charges remaining
        UpdateTokens();
        // mCurrentChannel starts as global_chat, so the global cost is shown first. ToggleSelect
        // updates it when the channel changes.
        _tokenCost.text = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["CHAT_TOKEN_COST_GLOBAL"].IntValue.ToString()+" Token";
    }
    
    /// <summary>
    /// Function called once per frame
    /// </summary>
    private void Update()
    {
        // Checks to see if a new input has been registered, such as a newline
        if( _chatInputField.text != mInputText )
        {
            // Store the new input
            mInputText = _chatInputField.text;
            // Calculates the remaining number of characters
            int remainingChars = mMaxCharCount - mInputText.Length;
            // Updates the display of that number
            _charCount.text = remainingChars.ToString()+" Characters";

            // Checks to see if any characters have been entered
            if (remainingChars < mMaxCharCount)
            {
                // Reached when at least one character is present. For example, with a
                // 140-character limit and 3 typed, 137 remain and the button reads "Post".
                _postButton.text = "Post";
                mIsTextEntered = true;
            }
            else
            {
                _postButton.text = "Refresh";
                mIsTextEntered = false;
            }
        }

        // Checks to see if 'Return' has been pressed
        if (Input.GetKeyUp(KeyCode.Return))
        {
            // Checks to see if we are ignoring the first return associated with the input selection state
            if (!mIgnoreNextEnter && !_chatInputField.selected)
            {
                // Select the input field
                _chatInputField.selected = true;
            }
            // Any Return release clears the flag. It is set after posting, so the Return that
            // submitted does not select the field again.
            mIgnoreNextEnter = false;
        }

        // The token cost is shown only while there is text to post.
        if (mIsTextEntered)
        {
            NGUITools.SetActive(_tokenCost.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(_tokenCost.gameObject, false);
        }
    }
    
    /// <summary>
    /// Callback function that switches which channel your typing chat in and
    /// updates the input box cell to display the appropriate style and token
    /// count to display.
    /// </summary>
    private void ToggleSelect(GameObject sender)
    {
        // If this isn't the select channel button the one beneath the currently 
		// active, make the switch to the new channel
        if( sender != _selectChannelButton )
        {
			// Grab the name of the new channel
			string newChannel = sender.transform.gameObject.GetComponentInChildren<UILabel>().text;

			// If the new channel is different from the current name, then switch the channel
            if( !_channelNameGlowing.text.Equals(newChannel) )
            {
				// Update the channel name
                _channelNameGlowing.text = newChannel;
				
				// Switch the title based on the chatCode
				foreach (string channelCode in SingletonMonoBehaviour<ChatManager>.Instance.ChannelList.Keys)
				{
					// The channel code is found by substring match on the display name. If the
					// label appears in several names, the first one enumerated wins.
					string channelName = SingletonMonoBehaviour<ChatManager>.Instance.ChannelList[channelCode];
					if (channelName.Contains(newChannel))
					{
						_channelTitle.text = channelName;
						mCurrentChannel = channelCode;
						break;
					}
				}

                // Updates the token cost for the selected channel
				switch (newChannel)
				{
				// The cost is chosen by exact display label. Any label other than these three is
				// charged the custom cost.
				case "Haven Chat":
					_tokenCost.text = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["CHAT_TOKEN_COST_HAVEN"].IntValue.ToString()+" Token";
					break;
				case "Global Chat":
					_tokenCost.text = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["CHAT_TOKEN_COST_GLOBAL"].IntValue.ToString()+" Token";
						break;
				case "Private Chat":
					_tokenCost.text = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["CHAT_TOKEN_COST_PRIVATE"].IntValue.ToString()+" Token";
						break;
				default:
					_tokenCost.text = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["CHAT_TOKEN_COST_CUSTOM"].IntValue.ToString()+" Token";
					break;
				}
				
				// Re-update the chat information to reset the entire view
				UpdateChat();
            }
        }
		
		// Toggle the popover active state
		TogglePopover();
    }
    
    /// <summary>
    /// Function that helps toggle the popover 'Select Game' button state between
    /// being active or inactive.
    /// </summary>
    private void TogglePopover ()
    {
		// Check to see if the popover is currently active
		if( !NGUITools.GetActive(_channelPopover.gameObject) )
		{
			// Activate this object
            NGUITools.SetActive(_channelPopover.gameObject, true);

            // The channel list is filled only when the popover opens.
            _channelPopover.Populate();
        }
        // Deactivate the object
        else
        {
			NGUITools.SetActive(_channelPopover.gameObject, false);
        }
    }
    
	/// <summary>
	/// Callback after the channel list has been received, which hides the channel popover
	/// </summary>
	private void ListChannelsResponse()
	{
		// UpdateChat requests the channel list, so the popover closes when that list arrives,
		// including after switching channels.
		NGUITools.SetActive(_channelPopover.gameObject, false);
	}
    
    /// <summary>
    /// Delegate function to OnSubmit from the UI Input, where GameObject is used
    /// as the sender.
    /// 
    /// This function will be called when the Return is pressed, and we have
    /// some accepted input entered into the text field.
    /// </summary>
    private void OnSubmit( GameObject sender )
    {
        // NGUI may deliver OnSubmit with either parameter type. Both overloads forward to the same
        // handler.
        Debug.Log(this + " OnSubmit : type = GameObject");
		OnSubmit();
    }
    
    /// <summary>
    /// Another Delegate function to OnSubmit from the UI Input, but this time
    /// where a string is passed as the sender value.
    /// </summary>
    private void OnSubmit( string sender )
    {
        Debug.Log(this + " OnSubmit : type = string");
		OnSubmit();
    }
	
	/// <summary>
	/// Since the previous two delegates will only be called once, we need to
	/// add in this shared implementation for the processing of what happens on
	/// submitting.
	/// </summary>
	private void OnSubmit()
	{
		Debug.Log(this + " OnSubmit : type = none");
        string message = NGUITools.StripSymbols(_chatInputField.text);

		// A post is already waiting for its server response
		if( mPosting )
		{
			return;
		}

		// Checks to see if there are characters in the input string
		if( !string.IsNullOrEmpty(message) )
		{
			// Getting request dictionary ready for the server request
			SingletonMonoBehaviour<ChatManager>.Instance.PostToChat(mCurrentChannel, message);

			// The Return that triggered this post must not select the input again.
			mPosting = true;
			mIgnoreNextEnter = true;
		}
		// If not, refresh the chat logs
		else
		{
            // Empty input acts as a refresh, which matches the "Refresh" label shown in Update.
            UpdateChat();
		}
	}
	
    /// <summary>
    /// Function that is called when a post to the chat server has completed.
    /// </summary>
	private void ChatResponse()
	{
		// After a post completes, the input is cleared, the list is reloaded, and then the token
		// count is redrawn once the cost has been charged.
		_chatInputField.text = string.Empty;
        _chatInputField.selected = false;

		HandleChatManagerInstanceOnUpdateChat();

		mPosting = false;
		
		UpdateTokens();
	}

	private void PostResponse(bool success, WebServiceResponseModel response, DateTime timestamp)
	{
		mPosting = false;
	}

	/// <summary>
	/// Requests a refresh of the messages in the current chat channel
	/// </summary>
	private void UpdateChat()
	{
		// Resets the anchors on the grid
        if (_chatScroller.gameObject.active)
        {
            // The scroller is reset only while it is active.
            _chatScroller.ResetPos();
		}

		// Call function that will trigger the refresh
		SingletonMonoBehaviour<ChatManager>.Instance.UpdateChat(mCurrentChannel);

		// Update the balance of the player tokens
		UpdateTokens();
        
        // Update the channel information
        SingletonMonoBehaviour<ChatManager>.Instance.ListChannels();
	}
    
    /// <summary>
    /// Handler for when the chat manager completes a chat request and returns chat messages in a betterlist
    /// </summary>
    private void HandleChatManagerInstanceOnUpdateChat()
    {
        // A null list is logged but still passed to ChatUpdate.
        BetterList<ChatMessageModel> chatMessages = SingletonMonoBehaviour<ChatManager>.Instance.GetChatMessages(mCurrentChannel);

        if (chatMessages == null)
        {
            Debug.Log("Chat Message List: null");
        }

        // Update the chat module
        _chatScroller.ChatUpdate(chatMessages);
		
		// store the current Chat res
		if (mCurrentChannel == "global_chat" && chatMessages != null && chatMessages.size > 0)
		{
			// Only global chat is recorded, and only its element 0 is stored.
			SingletonMonoBehaviour<PlayerManager>.Instance.LastChatViewed = chatMessages[0];
        }

        // Releases the navigation hold set in PreNavigate.
        navProps.ReadyToNavigate = true;
    }

	/// <summary>
	/// Updates the view of the remaining chat tokens
	/// </summary>
	private void UpdateTokens()
	{
		// Update the remaining number to the current player's token count
		_tokenCount.text = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.ChatTokens.ToString();
	}
}
