/*
 * Keeps key/value pairs in a dictionary that is static per closed generic type, so every subclass
 * instance with the same Tkey and Tvalue reads and writes one shared set of entries. SerializeFrom
 * clears that set after the base marks the prefs dirty, and subclasses then refill it with
 * AddToDict. SerializeTo writes each entry under its key's ToString text.
 */
using System;
using System.Collections.Generic;

public abstract class BaseDictResponse<Tkey, Tvalue> : BaseResponse
{
	#region interface

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		BaseDictResponse<Tkey, Tvalue>.mDict.Clear();
	}

	public override WebServiceResponseModel SerializeTo()
	{
		WebServiceResponseModel mainResponse = base.SerializeTo();
		
		foreach(Tkey key in BaseDictResponse<Tkey, Tvalue>.mDict.Keys)
		{
			string strKey = key.ToString();
			Tvalue val = BaseDictResponse<Tkey, Tvalue>.mDict[key];
			
			// Only BaseResponse values and values whose runtime type is exactly string are
			// written. Sub-responses whose SerializeTo returns null, as the rift and reward models
			// do, are left out.
			if (val is BaseResponse)
			{
				BaseResponse response = val as BaseResponse;
				WebServiceResponseModel subResponse = response.SerializeTo();
				
				if (subResponse != null)
				{
					mainResponse.SetSubResponse(strKey, subResponse);
				}
			}
			else if (val.GetType() == typeof(string))
			{
				mainResponse.SetString(strKey, val as string);
			}
		}

		return mainResponse;
	}
	
	/// <summary>
	/// Adds or overwrites, so a repeated key keeps the last value given.
	/// </summary>
	protected void AddToDict(Tkey key, Tvalue value)
	{
		if (BaseDictResponse<Tkey, Tvalue>.mDict.ContainsKey(key))
		{
			BaseDictResponse<Tkey, Tvalue>.mDict[key] = value;
		}
		else
		{
			BaseDictResponse<Tkey, Tvalue>.mDict.Add(key, value);
		}
	}

	public virtual Tvalue this[Tkey key]
	{
		get
		{
			// A missing key yields default(Tvalue) instead of throwing, which is null for
			// reference types.
			return BaseDictResponse<Tkey, Tvalue>.mDict.ContainsKey(key) ? BaseDictResponse<Tkey, Tvalue>.mDict[key] : default(Tvalue);
		}
	}

	public virtual bool ContainsKey(Tkey key)
	{
		return BaseDictResponse<Tkey, Tvalue>.mDict.ContainsKey(key);
	}

	public virtual int Size
	{
		get
		{
			return BaseDictResponse<Tkey, Tvalue>.mDict.Count;
		}
	}

	public virtual Dictionary<Tkey, Tvalue>.ValueCollection Values
	{
		get
		{
			return BaseDictResponse<Tkey, Tvalue>.mDict.Values;
		}
	}

	#endregion

	#region protected

	protected BaseDictResponse() 
	{
	}

	protected static Dictionary<Tkey, Tvalue> mDict = new Dictionary<Tkey, Tvalue>();

	#endregion
}
