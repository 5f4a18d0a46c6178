/*
 * Reads a buff from a service response by looking up its item by id in the game data's item
 * dictionary and storing when it expires.
 */
using UnityEngine;
using System;

public class BuffModel : BaseResponse
{
	public override void SerializeFrom (WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom (response, timestamp);

		mItem = SingletonMonoBehaviour<GameDataManager>.Instance.ItemDict [response.GetString ("item_id")];
		mExpiration = response.GetDateTime ("active_until");
	}
	
	public override WebServiceResponseModel SerializeTo ()
	{
		// Returns null, since no response is built from a buff.
		return null;
	}
	
	/*
	 * Getters.
	 */
	
	public ItemModel Item
	{
		get{ return mItem; }
	}
	public DateTime Expiration
	{
		get{ return mExpiration; }
	}
	public bool IsActive
	{
		// Compared against DateTime.Now on every read, so a buff stops being active without any
		// new response arriving.
		get{ return DateTime.Now < mExpiration; }
	}
	
	/*
	 * Private Variables.
	 */
	
	private ItemModel mItem;
	private DateTime mExpiration;
}
