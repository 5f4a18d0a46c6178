/*
 * Holds one message type read from a service response: its id, importance, icon and whether it
 * sends a notification. SerializeFrom and SerializeTo use the same four keys, so a key added to
 * one belongs in the other as well.
 */
using UnityEngine;
using System;

public class MessageTypeModel : BaseModelResponse<MessageTypeModel>
{
	public override void SerializeFrom (WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom (response, timestamp);

		SerializeFrom (response, "message_type_id", ref mMessageTypeId);
		SerializeFrom (response, "importance", ref mImportance);
		SerializeFrom (response, "icon", ref mIcon);
		SerializeFrom (response, "send_notification", ref mSendNotification);
	}
	
	public override WebServiceResponseModel SerializeTo ()
	{
		// Starts from the base class's response so its fields are kept, then adds this type's four
		// keys on top.
		WebServiceResponseModel response = base.SerializeTo ();

		SerializeTo (ref response, "message_type_id", mMessageTypeId);
		SerializeTo (ref response, "importance", mImportance);
		SerializeTo (ref response, "icon", mIcon);
		SerializeTo (ref response, "send_notification", mSendNotification);
		
		return response;
	}
	
	/*
	 * Getters.
	 */
	
	public string MessageTypeId
	{
		get { return mMessageTypeId; }
	}
	public int Importance
	{
		get { return mImportance; }
	}
	public string Icon
	{
		get { return mIcon; }
	}
	public bool HasIcon
	{
		// Only null counts as no icon; an empty string still reports true.
		get { return mIcon != null; }
	}
	public bool SendNotification
	{
		get { return mSendNotification; }
	}
	
	/*
	 * Private Variables.
	 */
	
	private string mMessageTypeId;
	private int mImportance;
	private string mIcon;
	private bool mSendNotification;
}
