/*
 * Reads one chat message from a flat response, building the sender and avatar image only when
 * their keys appear, and the style only when a nested style object exists. The sender and avatar
 * readers both take the same flat response. SerializeTo returns null.
 */
using System;
using UnityEngine;

public class ChatMessageModel : BaseResponse
{
    #region fields

    private string mChannelName;
    private PlayerModel mPlayer;
    private AvatarImageModel mChatAvatar;
    private DateTime mTimestamp;
    private string mText;
    private int mSeconds;
    private int mMicros;
    private ChatStyleModel mStyleDict;
    private string mHavenName;

    #endregion

    #region constructors

    public ChatMessageModel()
    {
    }

    #endregion

    #region methods

    public override void SerializeFrom(WebServiceResponseModel response, System.DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        BaseResponse.SerializeFrom(response, "channel_name", ref mChannelName);

		// A new PlayerModel is made for each message rather than fetched by id, and it is filled
		// through its chat-specific reader.
		if (response.HasKey("user_id")) {
            mPlayer = new PlayerModel();
            mPlayer.SerializeFromChatMessage(response, timestamp);
        }

        // This is the message's own timestamp key, distinct from the timestamp argument passed to
        // the base reader.
        BaseResponse.SerializeFrom(response, "timestamp", ref mTimestamp);
        BaseResponse.SerializeFrom(response, "message", ref mText);

        if (response.HasKey("model_id"))
        {
            mChatAvatar = new AvatarImageModel();
            mChatAvatar.SerializeFrom(response, timestamp);
        }

        // Seconds and micros are kept as two separate integers.
        BaseResponse.SerializeFrom(response, "index_seconds", ref mSeconds);
        BaseResponse.SerializeFrom(response, "index_micros", ref mMicros);

        BaseResponse.SerializeFrom(response, "haven_name", ref mHavenName);

        WebServiceResponseModel styleResponse = response.GetSubResponse("style");

        // Without a style object, StyleDict stays null.
        if (styleResponse != null)
        {
            mStyleDict = new ChatStyleModel();
            mStyleDict.SerializeFrom(styleResponse, timestamp);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return null;
    }

    #endregion

    #region properties

    public string Channel { get { return mChannelName; } }
    public PlayerModel Player { get { return mPlayer; } }

    public DateTime Timestamp { get { return mTimestamp; } }

    /// <summary>
    /// Every backslash is stripped on each read, so a\b is returned as ab.
    /// </summary>
    public string Text { get { return mText.Replace("\\", string.Empty); } }

    public AvatarImageModel ChatAvatar { get { return mChatAvatar; } }

    public int Seconds { get { return mSeconds; } }

    public int Micros { get { return mMicros; } }

    public ChatStyleModel StyleDict { get { return mStyleDict; } }

    public string HavenName { get { return mHavenName; } }

    #endregion

}
