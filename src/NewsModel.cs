/*
 * Builds the news list from a response in which each key names one message, reading every
 * sub-response into a NewsMessageModel and giving it that key, zero-padded, as its Index.
 */
using UnityEngine;
using System.Collections;
using System;

public class NewsModel : BaseResponse
{
	public override void SerializeFrom (WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom (response, timestamp);
		
		// The list is recreated on each read, so messages from an earlier response are dropped.
		mMessages = new BetterList<NewsMessageModel> ();
		ArrayList keys = response.Keys;
		for (int i = 0; i < keys.Count; i++) {
			NewsMessageModel message = new NewsMessageModel ();
			message.SerializeFrom (response.GetSubResponse (keys [i] as string), timestamp);
			message.Index = keys [i] as string;
			mMessages.Add (message);
		}
	}
	
	public override WebServiceResponseModel SerializeTo ()
	{
		return null;
	}
	
	/*
	 * Getters.
	 */
	
	public BetterList<NewsMessageModel> Messages
	{
		get { return mMessages; }
	}

	/*
	 * Private Variables.
	 */

	private BetterList<NewsMessageModel> mMessages;
}
