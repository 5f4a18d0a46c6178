/*
 * Parses one dialogue line: the character, an optional display name, the text, a mood and the side
 * of the screen. It also builds an image file name from the character and the mood.
 */
using UnityEngine;
using System;

public class DialogueLineModel : BaseResponse
{
	public enum DialoguePosition
	{
		Left = 0,
		Right
	}
	
	private string mCharacter;
	private string mDisplayName;
	private string mText;
	private DialoguePosition mPosition;
	/// <summary>
	/// Starts as neutral, and Image combines it with mCharacter.
	/// </summary>
	private string mMood = "neutral";
	
	public DialogueLineModel() {}
	
	public override void SerializeFrom( WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);
		
		SerializeFrom(response, "character", ref mCharacter);
		SerializeFrom(response, "display_name", ref mDisplayName);
		SerializeFrom(response, "text", ref mText);
		SerializeFrom(response, "mood", ref mMood);
		
		string position = string.Empty;
		// Only the exact lowercase string left maps to Left; any other value, including Left with
		// a capital, maps to Right. With no position key, a new instance stays at Left, the enum
		// default.
		if (SerializeFrom (response, "position", ref position)) 
		{
			if (position == "left") 
			{
				mPosition = DialoguePosition.Left;
			}
			else
			{
				mPosition = DialoguePosition.Right;
			}
		}
	}
	
	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}

	#region Accessors
	
	public string Character
	{
		get { return mCharacter; }
	}
	
	public string DisplayName
	{
		get { return mDisplayName ; }
	}
	
	public string Text
	{
		get { return mText; }
	}
	
	public DialoguePosition Position
	{
		get { return mPosition; }
	}
	
	public string Mood
	{
		get { return mMood; }
	}

	public string Image
	{
		// For example, character hero with mood happy gives hero-happy.png.
		get { return mCharacter + "-" + mMood + ".png"; }
	}

	public bool HasDisplayName
	{
		// True once display_name has been stored as a non-null string.
		get { return (mDisplayName != null); }
	}

	#endregion
}
