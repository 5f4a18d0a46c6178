/*
 * Reads one news message from a service response: release and discard times, priority, type, icon
 * and text, plus an optional details block whose fields depend on the kind of message. The
 * enclosing list sets Index afterwards from the message's key, and Timestamp follows the release
 * time.
 */
using UnityEngine;
using System;

public class NewsMessageModel : BaseResponse
{
	public override void SerializeFrom (WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom (response, timestamp);
		
		SerializeFrom (response, "release_at", ref mReleaseAt);
		SerializeFrom (response, "discard_at", ref mDiscardAt);
		SerializeFrom (response, "priority", ref mPriority);
		SerializeFrom (response, "message_type_id", ref mMessageTypeId);
		SerializeFrom (response, "icon", ref mIcon);
		SerializeFrom (response, "text", ref mText);
		
		// Timestamp reports when the message is released, not the response timestamp passed in.
		mTimestamp = mReleaseAt;
		
		// Details are optional; when absent, every details field keeps its default, 0 for ints and
		// null for strings.
		WebServiceResponseModel details = response.GetSubResponse ("details");
		if (details != null) {
			// The attacker_id key is stored as the details player id.
			SerializeFrom (details, "attacker_id", ref mDetailsPlayerId);
			SerializeFrom (details, "haven_id", ref mHavenId);
			SerializeFrom (details, "haven_name", ref mHavenName);
			SerializeFrom (details, "webview", ref mDetailsWebview);
			SerializeFrom (details, "adder_id", ref mAdderId);
			SerializeFrom (details, "banner_img", ref mBannerImage);
			SerializeFrom (details, "panel", ref mPanelTransition);
			SerializeFrom (details, "healer_id", ref mHealerId);
			SerializeFrom (details, "healer_name", ref mHealerName);
			// The heal amount is kept as the string the response holds, not as a number.
			SerializeFrom (details, "amount", ref mHealAmount);
			SerializeFrom (details, "package", ref mPackageId);
		}
	}
	
	public override WebServiceResponseModel SerializeTo ()
	{
		// No response is built from a news message, so null is returned.
		return null;
	}

	/*
	 * Getters.
	 */
	
	public DateTime Timestamp
	{
		get{ return mTimestamp; }
	}
	public DateTime ReleaseAt
	{
		get{ return mReleaseAt; }
	}
	public DateTime DiscardAt
	{
		get{ return mDiscardAt; }
	}
	public string Index
	{
		get{ return mIndex; }
		// Pads with leading zeros to at least three characters, so "7" becomes "007" and "42"
		// becomes "042", while "1234" stays unchanged.
		set
		{
			mIndex = value;
			while(mIndex.Length < 3)
			{
				mIndex = "0" + mIndex;
			}
		}
	}
	public int Priority
	{
		get{ return mPriority; }
	}
	public string MessageTypeId
	{
		get{ return mMessageTypeId; }
	}
	public string Icon
	{
		get{ return mIcon; }
	}
	public string Text
	{
		get{ return mText; }
	}

	// Details.
	public int DetailsPlayerId
	{
		get{ return mDetailsPlayerId; }
	}
	public int HavenId
	{
		get{ return mHavenId; }
	}
	public string HavenName
	{
		get{ return mHavenName; }
	}
	public string WebView
	{
		get{ return mDetailsWebview; }
	}
	public int AdderId
	{
		get { return mAdderId; }
	}
	public int HealerId
	{
		get{ return mHealerId; }
	}
	public string HealerName
	{
		get{ return mHealerName; }
	}
	public string HealAmount
	{
		get{ return mHealAmount; }
	}
	public string BannerImage
	{
		get { return mBannerImage; }
	}
	public string PackageId
	{
		get { return mPackageId; }
	}
	public string PanelTransition
	{
		get { return mPanelTransition; }
	}

	/*
	 * Private Variables.
	 */
	
	private DateTime mTimestamp;
	private DateTime mReleaseAt;
	private DateTime mDiscardAt;
	private string mIndex;
	private int mPriority;
	private string mMessageTypeId;
	private string mIcon;
	private string mText;
	
	// Details.
	private string mDetailsMessage;
	private string mDetailsWebview;
	private int mDetailsPlayerId;
	private string mDetailsPlayerName;
	private int mDetailsCash;
	private int mDetailsAethyr;
	private DateTime mDetailsRetaliateUntil;
	private string mDetailsSkillId;
	private int mDetailsLevel;
	private int mHavenId;
	private string mHavenName;
	private int mAdderId;
	private string mBannerImage;
	private string mPanelTransition;
	private int mHealerId;
	private string mHealerName;
	private string mHealAmount;
	private string mPackageId;
}
