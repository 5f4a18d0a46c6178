/*
 * Base for response models: subclasses override SerializeFrom to copy fields out of a
 * WebServiceResponseModel and SerializeTo to build one, using the typed static helpers below. Each
 * SerializeFrom override calls the base first, which marks the object as differing from
 * PlayerPrefs. SerializeFromPrefs loads a stored JSON string, runs that same override, then clears
 * the mark.
 */
using System;
using UnityEngine;

/// <summary>
/// Base class for data that is retrieved from the web server via HTTP requests
/// </summary>
public abstract class BaseResponse
{
	#region interface

	public virtual void SerializeFrom(WebServiceResponseModel response, DateTime timestamp) 
	{
		// Freshly loaded data is treated as not yet saved locally, so the flag is raised on every
		// load.
		mDirtyPrefs = true;
	}

	public virtual WebServiceResponseModel SerializeTo()
	{
		return new WebServiceResponseModel();
	}

	/// <summary>
	/// Does nothing when the key is absent, leaving both the fields and DirtyPrefs unchanged.
	/// </summary>
	public virtual void SerializeFromPrefs(string key, DateTime timestamp)
	{
		if (PlayerPrefs.HasKey(key))
		{
			string data = PlayerPrefs.GetString(key);
			WebServiceResponseModel response = new WebServiceResponseModel(data);
			SerializeFrom(response, timestamp);

			// Must come after SerializeFrom, because the override chain reaches the base method
			// that has just set the flag back to true.
			mDirtyPrefs = false;
		}
	}

	public bool DirtyPrefs
	{
		get
		{
			return mDirtyPrefs;
		}
		set
		{
			mDirtyPrefs = value;
		}
	}

	/// <summary>
	/// Returns false and leaves str untouched when response is null or lacks the field, so callers
	/// preset their defaults before calling. The other SerializeFrom overloads follow the same
	/// rule.
	/// </summary>
	protected static bool SerializeFrom(WebServiceResponseModel response, string field, ref string str)
	{
		if (response != null && response.HasKey(field))
        {
			str = response.GetString(field);
			return true;
		}

		return false;
	}

	/// <summary>
	/// A null response is ignored instead of throwing, and the other SerializeTo overloads behave
	/// the same way.
	/// </summary>
	protected static void SerializeTo(ref WebServiceResponseModel response, string field, string str)
	{
		if (response != null)
		{
			response.SetString(field, str);
		}
	}

	protected static bool SerializeFrom(WebServiceResponseModel response, string field, ref int num)
	{
		if (response != null && response.HasKey(field))
        {
			num = response.GetInt(field);
			return true;
		}

		return false;
	}

	protected static void SerializeTo(ref WebServiceResponseModel response, string field, int num)
	{
		if (response != null)
		{
			response.SetInt(field, num);
		}
	}

	protected static bool SerializeFrom(WebServiceResponseModel response, string field, ref decimal num)
	{
		if (response != null && response.HasKey(field))
        {
			num = response.GetDecimal(field);
			return true;
		}

		return false;
	}

	protected static void SerializeTo(ref WebServiceResponseModel response, string field, decimal num)
	{
		if (response != null)
		{
			response.SetDecimal(field, num);
		}
	}

	protected static bool SerializeFrom(WebServiceResponseModel response, string field, ref float num)
	{
		if (response != null && response.HasKey(field))
        {
			// The value is read as a decimal and then narrowed, so 0.35 becomes the nearest float
			// to 0.35.
			num = Convert.ToSingle(response.GetDecimal(field));
			return true;
		}

		return false;
	}

	protected static void SerializeTo(ref WebServiceResponseModel response, string field, float num)
	{
		if (response != null)
		{
			response.SetDecimal(field, Convert.ToDecimal(num));
		}
	}

	protected static bool SerializeFrom(WebServiceResponseModel response, string field, ref bool b)
	{
		if (response != null && response.HasKey(field))
        {
			b = response.GetBool(field);
			return true;
		}

		return false;
	}

	protected static void SerializeTo(ref WebServiceResponseModel response, string field, bool b)
	{
		if (response != null)
		{
			response.SetBool(field, b);
		}
	}

	protected static bool SerializeFrom(WebServiceResponseModel response, string field, ref DateTime dt)
	{
		if (response != null && response.HasKey(field))
		{
			// Returns true whenever the key exists, even if the text does not parse; in that case
			// dt becomes DateTime.MinValue.
			dt = response.GetDateTime(field);
			return true;
		}
		
		return false;
	}

	protected static void SerializeTo(ref WebServiceResponseModel response, string field, DateTime dt)
	{
		if (response != null)
		{
			response.SetDateTime(field, dt);
		}
	}

	#endregion

	#region protected

	protected BaseResponse()
	{
	}

	#endregion

	#region member

	/// <summary>
	/// When true the base response is dirty and does not match with the local prefs
	/// </summary>
	bool mDirtyPrefs;

	#endregion
}
